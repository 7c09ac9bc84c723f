using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using RC600_Editor.Classes;

namespace RC600_Editor.RCDrummer.Classes;

/// <summary>
/// One of a rhythm track's ten parts (intro, the variations with their fills, ending): a window
/// of bars on the track's note stream. Notes holds the window's notes, positioned from the part's
/// first tick; the editor works on BeatRows (one row per instrument) and EditNotes, which
/// CommitEdits hands back to Notes.
/// </summary>
public class RcRhythmTrackPart : INotifyPropertyChanged, IPlayHeadReceiver
{
    private bool _isDirty;
    private int _playTempo;
    private int _bars;
    private bool _isPlaying;
    private long _playHeadPosition;
    private int _selectionFromBeat;
    private int _selectionToBeat;
    private RcMidiNote _selectedNote;
    private bool _refreshing;

    public RcRhythmTrackPart(RcRhythmTrack track, string partName, int startBar, int bars)
    {
        Track = track;
        PartName = partName;
        StartBar = startBar;
        _bars = bars;
        PlayCommand = new Command(Play);
        AddNewInstrumentCommand = new Command(AddNewInstrument);
        MetronomeCommand = new Command(ToggleMetronome);
        CropCommand = new Command(async () => await Crop());
        CopyCommand = new Command(Copy);
        PasteCommand = new Command(async () => await Paste());
        QuantizeCommand = new Command(async () => await Quantize());
        ReloadCommand = new Command(async () => await Reload());
    }

    public RcRhythmTrack Track { get; }
    public string PartName { get; }
    /// <summary>The first bar of the part on the track's note stream (0-based).</summary>
    public int StartBar { get; set; }

    /// <summary>
    /// The part's length; a change moves the parts after it on the track's note stream, and they
    /// are written again from their notes.
    /// </summary>
    public int Bars
    {
        get => _bars;
        set
        {
            value = Math.Max(1, value);
            if (value == _bars) return;
            var shift = value - _bars;
            _bars = value;
            if (IsInitialized)
            {
                foreach (var later in Track.TrackParts.Skip(Track.TrackParts.IndexOf(this) + 1))
                {
                    later.StartBar += shift;
                    later.IsDirty = true;
                }
                IsDirty = true;
            }
            OnPropertyChanged();
            OnPropertyChanged(nameof(MaxRenderBars));
        }
    }

    public bool CanChangeBars => !IsPlaying;

    /// <summary>The grid's drawing: the width of a bar, the bars drawn and the first bar shown (1-based).</summary>
    public float BarWidth => 384f;
    public int MaxRenderBars => Bars;
    public int BarWindowFrom { get; set; } = 1;
    public bool FollowPlayHeadEnabled { get; set; }
    public Brush PartBrush => Notes.Count > 0 ? Brush.SteelBlue : Brush.DimGray;

    public RcMidiNote SelectedNote { get => _selectedNote; set { _selectedNote = value; OnPropertyChanged(); } }

    public bool IsPlaying
    {
        get => _isPlaying;
        private set { _isPlaying = value; OnPropertyChanged(); OnPropertyChanged(nameof(CanChangeBars)); }
    }

    /// <summary>The tick being played, told by the synthesizer while the part plays.</summary>
    public int PlayHeadPosition => (int)_playHeadPosition;

    public void OnPlayHeadUpdate(long ticks)
    {
        _playHeadPosition = ticks;
        OnPropertyChanged(nameof(PlayHeadPosition));
    }

    /// <summary>The beats chosen on the grid's header (1-based, 0/0 for none); they set the range in ticks.</summary>
    public int SelectionFromBeat
    {
        get => _selectionFromBeat;
        set { _selectionFromBeat = value; SetRangeFromBeats(); OnPropertyChanged(); }
    }

    public int SelectionToBeat
    {
        get => _selectionToBeat;
        set { _selectionToBeat = value; SetRangeFromBeats(); OnPropertyChanged(); }
    }

    public ICommand PlayCommand { get; }
    public ICommand AddNewInstrumentCommand { get; }
    public ICommand MetronomeCommand { get; }
    public ICommand CropCommand { get; }
    public ICommand CopyCommand { get; }
    public ICommand PasteCommand { get; }
    public ICommand QuantizeCommand { get; }
    public ICommand ReloadCommand { get; }
    public ICommand ImportMidiCommand => Track.ImportMidiCommand;
    public ICommand ExportMidiCommand => Track.ExportMidiPartCommand;

    public int Tempo => Track.Tempo;
    public int TimeSignatureBeats => Track.TimeSignatureBeats;
    public int TimeSignatureBar => Track.TimeSignatureBar;
    public int TicksPerBeat => RcRhythmEditor.rhythmFileTicksPerBeat;
    public int TicksPerBar => RcMidiFileGenerator.CalculateTicksPerBar(TimeSignatureBeats, TimeSignatureBar, TicksPerBeat);
    public int TicksPerSlot { get; set; } = 6;
    public GridMode GridMode => new(TimeSignatureBeats, TimeSignatureBar, TicksPerBeat, TicksPerSlot);

    /// <summary>A tempo to play at other than the track's; 0 plays at the track's tempo.</summary>
    public int PlayTempo { get => _playTempo; set { _playTempo = value; OnPropertyChanged(); } }

    public ObservableCollection<RcMidiNote> Notes { get; } = new();
    public ObservableCollection<RcMidiNote> EditNotes { get; } = new();
    public List<RcMidiNote> CopyNotes { get; } = new();
    public ObservableCollection<RcInstrumentRow> BeatRows { get; } = new();

    public bool IsInitialized { get; set; }

    public bool IsDirty
    {
        get => _isDirty;
        set
        {
            _isDirty = value;
            if (value && IsInitialized) Track.IsDirty = true;
            OnPropertyChanged();
        }
    }

    public void MarkDirtyFromUi() => IsDirty = true;

    /// <summary>A range of ticks chosen to play or export instead of the whole part.</summary>
    public bool HasRangeSelection => PlayRangeEnd > PlayRangeStart;
    public int PlayRangeStart { get; set; }
    public int PlayRangeEnd { get; set; }

    /// <summary>The notes inside the chosen range, positioned from its start.</summary>
    public ObservableCollection<RcMidiNote> FetchRange()
    {
        var source = EditNotes.Count > 0 ? EditNotes : Notes;
        var range = new ObservableCollection<RcMidiNote>();
        foreach (var note in source.Where(n => n.PlayPosition >= PlayRangeStart && n.PlayPosition <= PlayRangeEnd))
        {
            var copy = note.Clone();
            copy.PlayPosition -= PlayRangeStart;
            range.Add(copy);
        }
        return range;
    }

    public void DeselectBeats()
    {
        PlayRangeStart = PlayRangeEnd = 0;
        foreach (var note in Notes.Concat(EditNotes).ToList()) note.IsSelected = false;
    }

    /// <summary>The notes played and exported (EditNotes) are merged again from the rows.</summary>
    public void InvalidateMidiCache()
    {
        if (IsInitialized && !_refreshing && BeatRows.Count > 0) RefreshEditNotes();
    }

    /// <summary>EditNotes from the rows (or from Notes while no rows are built), in play order.</summary>
    public Task RefreshEditNotes()
    {
        var notes = BeatRows.Count > 0
            ? BeatRows.SelectMany(r => r.Notes)
            : Notes.Select(n => n.Clone());
        var sorted = notes.OrderBy(n => n.PlayPosition).ThenBy(n => n.Note).ToList();
        EditNotes.Clear();
        foreach (var note in sorted) EditNotes.Add(note);
        // As in the file, a note's duration is the ticks to the next one (the last runs to the
        // part's end); the MIDI made from the notes times them by it.
        _refreshing = true;
        try
        {
            for (var i = 0; i < sorted.Count; i++)
            {
                var next = i + 1 < sorted.Count ? sorted[i + 1].PlayPosition : Math.Max(Bars * TicksPerBar, sorted[i].PlayPosition + 1);
                if (sorted[i].Duration != next - sorted[i].PlayPosition) sorted[i].Duration = (int)(next - sorted[i].PlayPosition);
            }
        }
        finally
        {
            _refreshing = false;
        }
        return Task.CompletedTask;
    }

    /// <summary>One row per instrument that EditNotes (or Notes) plays, holding its notes.</summary>
    public async Task RebuildBeatRowsAsync()
    {
        if (EditNotes.Count == 0) await RefreshEditNotes();
        var wasInitialized = IsInitialized;
        IsInitialized = false;
        BeatRows.Clear();
        foreach (var group in EditNotes.GroupBy(n => n.Note).OrderBy(g => g.Key))
            BeatRows.Add(BuildRow(group.Key, group));
        IsInitialized = wasInitialized;
    }

    /// <summary>Gives the row back the part's stored notes of its instrument.</summary>
    public void ReloadRow(RcInstrumentRow row)
    {
        var wasInitialized = IsInitialized;
        IsInitialized = false;
        row.Notes.Clear();
        foreach (var note in Notes.Where(n => n.Note == row.InstrumentNote)) row.Notes.Add(note.Clone());
        IsInitialized = wasInitialized;
        InvalidateMidiCache();
    }

    public static Task RemoveBeatRow(RcInstrumentRow row)
    {
        var part = row.Part;
        if (part == null) return Task.CompletedTask;
        part.BeatRows.Remove(row);
        part.IsDirty = true;
        return part.RefreshEditNotes();
    }

    public static Task PlayNote(int note, int velocity) => WindowsMidiHelper.PlayNoteAsync(note, velocity);

    /// <summary>Hands the edited notes back to Notes.</summary>
    public void CommitEdits()
    {
        if (BeatRows.Count > 0) RefreshEditNotes();
        if (EditNotes.Count == 0 && BeatRows.Count == 0) return;
        Notes.Clear();
        foreach (var note in EditNotes) Notes.Add(note.Clone());
    }

    /// <summary>Plays the part through the chosen MIDI output until stopped; while it plays, stops it.</summary>
    private async void Play()
    {
        if (IsPlaying)
        {
            Stop();
            return;
        }
        Track.SelectedTrackPart = this;
        IsPlaying = true;
        WindowsMidiHelper.PlayHeadReceiver = this;
        try
        {
            await WindowsMidiHelper.PlayRhythmAsync(Track);
        }
        finally
        {
            IsPlaying = false;
        }
    }

    public void Stop()
    {
        WindowsMidiHelper.StopMidi();
        IsPlaying = false;
    }

    private void SetRangeFromBeats()
    {
        var on = _selectionFromBeat > 0 && _selectionToBeat >= _selectionFromBeat;
        PlayRangeStart = on ? (_selectionFromBeat - 1) * TicksPerBeat : 0;
        PlayRangeEnd = on ? _selectionToBeat * TicksPerBeat - 1 : 0;
        OnPropertyChanged(nameof(HasRangeSelection));
    }

    /// <summary>A row for the first instrument that no row plays yet.</summary>
    private void AddNewInstrument()
    {
        var note = Track.Instruments.Select(i => i.Note).FirstOrDefault(n => n != 0 && BeatRows.All(r => r.InstrumentNote != n));
        if (note == 0) return;
        BeatRows.Add(BuildRow(note, Enumerable.Empty<RcMidiNote>()));
        MarkDirtyFromUi();
    }

    /// <summary>Adds a metronome row that clicks on every beat, or takes it away.</summary>
    private void ToggleMetronome()
    {
        var metronome = BeatRows.FirstOrDefault(r => r.IsMetronome);
        if (metronome != null)
        {
            _ = RemoveBeatRow(metronome);
            return;
        }
        var beats = Bars * TicksPerBar / TicksPerBeat;
        BeatRows.Add(BuildRow(0, Enumerable.Range(0, beats).Select(b =>
            new RcMidiNote(0, 100, TicksPerBeat, (long)b * TicksPerBeat, b * TicksPerBeat / TicksPerBar + 1, b % TimeSignatureBeats + 1, 0))));
        MarkDirtyFromUi();
        InvalidateMidiCache();
    }

    /// <summary>
    /// Keeps the chosen range's notes, moved to the part's start, and the bars they need; without a
    /// range, ends the part after its last note's bar.
    /// </summary>
    public async Task Crop()
    {
        await RefreshEditNotes();
        var from = HasRangeSelection ? PlayRangeStart : 0;
        var to = HasRangeSelection ? PlayRangeEnd : (EditNotes.Count > 0 ? (int)EditNotes.Max(n => n.PlayPosition) : 0);
        var kept = EditNotes.Where(n => n.PlayPosition >= from && n.PlayPosition <= to).Select(n => n.Clone()).ToList();
        foreach (var note in kept) note.PlayPosition -= from;
        EditNotes.Clear();
        foreach (var note in kept) EditNotes.Add(note);
        DeselectBeats();
        _selectionFromBeat = _selectionToBeat = 0;
        Bars = (to - from) / TicksPerBar + 1;
        MarkDirtyFromUi();
        BeatRows.Clear();
        await RebuildBeatRowsAsync();
    }

    /// <summary>The chosen range's notes (or all) become the editor's copied beats.</summary>
    private void Copy()
    {
        RcRhythmEditor.CopiedTrackPart = this;
        RcRhythmEditor.CopiedPartBeatSelection = (HasRangeSelection ? FetchRange() : EditNotes.Count > 0 ? EditNotes : Notes).Select(n => n.Clone()).ToList();
    }

    /// <summary>Adds the copied beats at the chosen range's start (or the part's), each to its instrument's row.</summary>
    public async Task Paste()
    {
        if (RcRhythmEditor.CopiedPartBeatSelection.Count == 0) return;
        var offset = HasRangeSelection ? PlayRangeStart : 0;
        foreach (var copied in RcRhythmEditor.CopiedPartBeatSelection.Where(n => n.PlayPosition + offset < Bars * TicksPerBar))
        {
            var row = BeatRows.FirstOrDefault(r => r.InstrumentNote == copied.Note);
            if (row == null) BeatRows.Add(row = BuildRow(copied.Note, Enumerable.Empty<RcMidiNote>()));
            var note = copied.Clone();
            note.PlayPosition += offset;
            if (row.Notes.Any(n => n.PlayPosition == note.PlayPosition)) continue;
            row.Notes.Add(note);
        }
        MarkDirtyFromUi();
        await RefreshEditNotes();
    }

    /// <summary>Snaps every row's notes to the grid's slots.</summary>
    public async Task Quantize()
    {
        foreach (var row in BeatRows.ToList()) await row.Quantize();
        await RefreshEditNotes();
        await RebuildBeatRowsAsync();
    }

    /// <summary>Drops the edits since the part's notes were last taken in.</summary>
    public async Task Reload()
    {
        BeatRows.Clear();
        EditNotes.Clear();
        await RebuildBeatRowsAsync();
        IsDirty = false;
    }

    public void UpdateCommandsNotifyCanExecute()
    {
        OnPropertyChanged(nameof(HasRangeSelection));
        OnPropertyChanged(nameof(IsDirty));
    }

    private RcInstrumentRow BuildRow(int note, IEnumerable<RcMidiNote> notes)
    {
        var row = new RcInstrumentRow(this) { IsMetronome = note == 0, IsVisible = true };
        row.InstrumentNote = note;
        foreach (var n in notes) row.Notes.Add(n);
        return row;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    public override string ToString() => PartName;
}
