using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using RC600_Editor.Classes;

namespace RC600_Editor.RCDrummer.Classes;

/// <summary>
/// One of a rhythm track's ten parts (intro, the variations with their fills, ending): a window
/// of bars on the track's note stream. Notes holds the window's notes, positioned from the part's
/// first tick; the editor works on BeatRows (one row per instrument) and EditNotes, which
/// CommitEdits hands back to Notes.
/// </summary>
public class RcRhythmTrackPart : INotifyPropertyChanged
{
    private bool _isDirty;
    private int _playTempo;

    public RcRhythmTrackPart(RcRhythmTrack track, string partName, int startBar, int bars)
    {
        Track = track;
        PartName = partName;
        StartBar = startBar;
        Bars = bars;
    }

    public RcRhythmTrack Track { get; }
    public string PartName { get; }
    /// <summary>The first bar of the part on the track's note stream (0-based).</summary>
    public int StartBar { get; set; }
    public int Bars { get; set; }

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
        foreach (var note in Notes.Concat(EditNotes)) note.IsSelected = false;
    }

    /// <summary>The MIDI made for playing is built from the notes on every play; nothing is kept.</summary>
    public void InvalidateMidiCache() { }

    /// <summary>EditNotes from the rows (or from Notes while no rows are built), in play order.</summary>
    public Task RefreshEditNotes()
    {
        var notes = BeatRows.Count > 0
            ? BeatRows.SelectMany(r => r.Notes)
            : Notes.Select(n => n.Clone());
        var sorted = notes.OrderBy(n => n.PlayPosition).ThenBy(n => n.Note).ToList();
        EditNotes.Clear();
        foreach (var note in sorted) EditNotes.Add(note);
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
