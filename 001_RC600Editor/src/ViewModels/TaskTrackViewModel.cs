/*
 * Exposes one track's settings from the attached memory as bindable values. The strip's name picks
 * the TRACKn node, and each attach or memory change looks up letters A to P of that node under the
 * mem root, plus its Q input entries. The base's Memory setter repopulates when a different memory
 * is set, and Attach repopulates directly when the same memory is attached again. Renaming the
 * track alone fetches nothing, so TrackName should be set before Attach.
 */
using RC600_Editor.Classes;

namespace RC600_Editor.ViewModels;

/// <summary>
/// View model of one track strip: the TRACKn values of the memory it is attached to (A reverse,
/// B one shot, C pan, D play level, ... P bounce in) and the track's inputs, the Q values in their
/// order (mic 1, mic 2, inst 1 L/R, inst 2 L/R, rhythm).
/// </summary>
public class TaskTrackViewModel : TaskSectionViewModelBase
{
    /// <summary>
    /// Only the digits of this name matter for the lookup. A null name, or one without digits,
    /// yields the bare node name TRACK, and "Track 12" yields TRACK12.
    /// </summary>
    private string _trackName;

    /// <summary>
    /// Each field holds the value last fetched by PopulateValues, and all of them are null while no
    /// memory is attached.
    /// </summary>
    private RcValue _reverseRcValue;
    private RcValue _oneShotRcValue;
    private RcValue _panRcValue;
    private RcValue _playLevelRcValue;
    private RcValue _startModeRcValue;
    private RcValue _stopModeRcValue;
    private RcValue _dubModeRcValue;
    private RcValue _fxRcValue;
    private RcValue _playModeRcValue;
    private RcValue _measuresRcValue;
    private RcValue _loopSyncRcValue;
    private RcValue _loopSyncModeRcValue;
    private RcValue _tempoSyncRcValue;
    private RcValue _tempoSyncModeRcValue;
    private RcValue _tempoSyncSpeedRcValue;
    private RcValue _bounceInRcValue;
    /// <summary>
    /// The seven input fields are filled by position among the track's Q values, not by any key.
    /// Their meaning therefore rests on the order those values have in AllValues.
    /// </summary>
    private RcValue _inputsMic1RcValue;
    private RcValue _inputsMic2RcValue;
    private RcValue _inputsInst1LeftRcValue;
    private RcValue _inputsInst1RightRcValue;
    private RcValue _inputsInst2LeftRcValue;
    private RcValue _inputsInst2RightRcValue;
    private RcValue _inputsRhythmRcValue;

    public string TrackName
    {
        get => _trackName;
        // Setting the name raises PropertyChanged but does not refetch anything. The loaded values
        // keep pointing at the old node until Attach or a memory change runs PopulateValues.
        set => SetProperty(ref _trackName, value);
    }

    /// <summary>The TRACKn node of the strip, from its name ("Track 3" gives TRACK3).</summary>
    private string TrackNode => "TRACK" + new string((_trackName ?? string.Empty).Where(char.IsDigit).ToArray());

    /// <summary>
    /// Attach is the way to load or refresh a strip, whether or not the memory is new.
    /// </summary>
    public void Attach(RcFile rcFile)
    {
        // The Memory setter returns early on an unchanged memory. Re-attaching the same file would
        // otherwise keep values fetched under an earlier track name or before the file changed.
        if (Memory == rcFile) PopulateValues();
        else Memory = rcFile;
    }

    public RcValue ReverseRcValue { get => _reverseRcValue; private set => SetProperty(ref _reverseRcValue, value); }
    public RcValue OneShotRcValue { get => _oneShotRcValue; private set => SetProperty(ref _oneShotRcValue, value); }
    public RcValue PanRcValue { get => _panRcValue; private set => SetProperty(ref _panRcValue, value); }
    public RcValue PlayLevelRcValue { get => _playLevelRcValue; private set => SetProperty(ref _playLevelRcValue, value); }
    public RcValue StartModeRcValue { get => _startModeRcValue; private set => SetProperty(ref _startModeRcValue, value); }
    public RcValue StopModeRcValue { get => _stopModeRcValue; private set => SetProperty(ref _stopModeRcValue, value); }
    public RcValue DubModeRcValue { get => _dubModeRcValue; private set => SetProperty(ref _dubModeRcValue, value); }
    public RcValue FxRcValue { get => _fxRcValue; private set => SetProperty(ref _fxRcValue, value); }
    public RcValue PlayModeRcValue { get => _playModeRcValue; private set => SetProperty(ref _playModeRcValue, value); }
    public RcValue MeasuresRcValue { get => _measuresRcValue; private set => SetProperty(ref _measuresRcValue, value); }
    public RcValue LoopSyncRcValue { get => _loopSyncRcValue; private set => SetProperty(ref _loopSyncRcValue, value); }
    public RcValue LoopSyncModeRcValue { get => _loopSyncModeRcValue; private set => SetProperty(ref _loopSyncModeRcValue, value); }
    /// <summary>
    /// Unlike most values above, the tempo sync values and the inputs have public setters, so a
    /// binding or caller can replace them. The next PopulateValues overwrites such a replacement.
    /// </summary>
    public RcValue TempoSyncRcValue { get => _tempoSyncRcValue; set => SetProperty(ref _tempoSyncRcValue, value); }
    public RcValue TempoSyncModeRcValue { get => _tempoSyncModeRcValue; set => SetProperty(ref _tempoSyncModeRcValue, value); }
    public RcValue TempoSyncSpeedRcValue { get => _tempoSyncSpeedRcValue; set => SetProperty(ref _tempoSyncSpeedRcValue, value); }
    public RcValue BounceInRcValue { get => _bounceInRcValue; private set => SetProperty(ref _bounceInRcValue, value); }
    public RcValue InputsMic1RcValue { get => _inputsMic1RcValue; set => SetProperty(ref _inputsMic1RcValue, value); }
    public RcValue InputsMic2RcValue { get => _inputsMic2RcValue; set => SetProperty(ref _inputsMic2RcValue, value); }
    public RcValue InputsInst1LeftRcValue { get => _inputsInst1LeftRcValue; set => SetProperty(ref _inputsInst1LeftRcValue, value); }
    public RcValue InputsInst1RightRcValue { get => _inputsInst1RightRcValue; set => SetProperty(ref _inputsInst1RightRcValue, value); }
    public RcValue InputsInst2LeftRcValue { get => _inputsInst2LeftRcValue; set => SetProperty(ref _inputsInst2LeftRcValue, value); }
    public RcValue InputsInst2RightRcValue { get => _inputsInst2RightRcValue; set => SetProperty(ref _inputsInst2RightRcValue, value); }
    public RcValue InputsRhythmRcValue { get => _inputsRhythmRcValue; set => SetProperty(ref _inputsRhythmRcValue, value); }

    /// <summary>
    /// The null-conditional Memory?. access makes every value null when no memory is attached.
    /// SetProperty raises PropertyChanged only for values that differ from the previous fetch.
    /// </summary>
    protected override void PopulateValues()
    {
        ReverseRcValue = Memory?.GetRcValue("mem", TrackNode, "A");
        OneShotRcValue = Memory?.GetRcValue("mem", TrackNode, "B");
        PanRcValue = Memory?.GetRcValue("mem", TrackNode, "C");
        PlayLevelRcValue = Memory?.GetRcValue("mem", TrackNode, "D");
        StartModeRcValue = Memory?.GetRcValue("mem", TrackNode, "E");
        StopModeRcValue = Memory?.GetRcValue("mem", TrackNode, "F");
        DubModeRcValue = Memory?.GetRcValue("mem", TrackNode, "G");
        FxRcValue = Memory?.GetRcValue("mem", TrackNode, "H");
        PlayModeRcValue = Memory?.GetRcValue("mem", TrackNode, "I");
        MeasuresRcValue = Memory?.GetRcValue("mem", TrackNode, "J");
        LoopSyncRcValue = Memory?.GetRcValue("mem", TrackNode, "K");
        LoopSyncModeRcValue = Memory?.GetRcValue("mem", TrackNode, "L");
        TempoSyncRcValue = Memory?.GetRcValue("mem", TrackNode, "M");
        TempoSyncModeRcValue = Memory?.GetRcValue("mem", TrackNode, "N");
        TempoSyncSpeedRcValue = Memory?.GetRcValue("mem", TrackNode, "O");
        BounceInRcValue = Memory?.GetRcValue("mem", TrackNode, "P");
        // Example: with seven Q values under TRACK2, index 0 becomes mic 1 and index 6 rhythm.
        // With only five, inst 2 right and rhythm come out null through ElementAtOrDefault.
        var inputs = Memory?.AllValues.Where(v => v.RootNodeName == "mem" && v.ParentNodeName == TrackNode && v.Name == "Q").ToList();
        InputsMic1RcValue = inputs?.ElementAtOrDefault(0);
        InputsMic2RcValue = inputs?.ElementAtOrDefault(1);
        InputsInst1LeftRcValue = inputs?.ElementAtOrDefault(2);
        InputsInst1RightRcValue = inputs?.ElementAtOrDefault(3);
        InputsInst2LeftRcValue = inputs?.ElementAtOrDefault(4);
        InputsInst2RightRcValue = inputs?.ElementAtOrDefault(5);
        InputsRhythmRcValue = inputs?.ElementAtOrDefault(6);
    }
}
