using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using RC600_Editor.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.RCDrummer.Classes;

/// <summary>
/// One user rhythm of RHYTHM.RC0: a 40 184-byte slot. Bytes 0-11 hold the name, 16-17 the volume,
/// 18-19 the tempo, 20 the beats a bar and 21-22 the beat unit; at 22 + 16 × i stand the ten
/// parts' records (+2 first bar, +4 bar count); from 186 on the notes follow as 4-byte records
/// (note, velocity, ticks to the next note as a little-endian ushort) until an empty record, at
/// 96 ticks a beat. Each part is a window of bars on that one note stream.
/// </summary>
public class RcRhythmTrack : INotifyPropertyChanged
{
    private const int NameOffset = 0;
    private const int VolumeOffset = 16;
    private const int TempoOffset = 18;
    private const int BeatsOffset = 20;
    private const int BeatUnitOffset = 21;
    private const int PartsOffset = 22;
    private const int PartRecordSize = 16;
    private const int PartCount = 10;

    private static readonly string[] PartNames = { "Intro", "A", "Fill A", "B", "Fill B", "C", "Fill C", "D", "Fill D", "Ending" };

    private string _trackName;
    private int _trackNo;
    private bool _isDirty;
    private bool _isInitialized;
    private bool _canSync;
    private bool _showSoundFonts;
    private string _soundFont = "default";
    private RcRhythmTrackPart _selectedTrackPart;
    private List<RcMidiNote> _stream = new();
    private long _streamLength;

    /// <summary>A new track: 120 BPM, 4/4, every part one bar long, no notes.</summary>
    public RcRhythmTrack() : this(NewTrackData()) { }

    public RcRhythmTrack(byte[] trackData) : this(trackData, -1) { }

    /// <summary>The slot's data; <paramref name="trackIndex"/> is its 0-based slot, -1 for none yet.</summary>
    public RcRhythmTrack(byte[] trackData, int trackIndex)
    {
        var data = new byte[RcRhythmEditor.rhythmFileTrackSize];
        Array.Copy(trackData, data, Math.Min(trackData.Length, data.Length));
        TrackData = data;
        OriginalTrackData = (byte[])data.Clone();
        _trackNo = trackIndex + 1;
        _trackName = Encoding.ASCII.GetString(data, NameOffset, RcRhythmEditor.rhythmFileTrackNameSize).Replace("\0", " ").TrimEnd();
        Volume = BitConverter.ToInt16(data, VolumeOffset);
        Tempo = BitConverter.ToInt16(data, TempoOffset);
        TimeSignatureBeats = data[BeatsOffset];
        TimeSignatureBar = BitConverter.ToInt16(data, BeatUnitOffset);
        // A track whose time signature cannot be right is read as 4/4 and written back so.
        if (TimeSignatureBeats <= 0 || TimeSignatureBar <= 0 || (TimeSignatureBar & (TimeSignatureBar - 1)) != 0)
        {
            TimeSignatureBeats = 4;
            TimeSignatureBar = 4;
            SaveRequired = true;
        }
        for (var i = 0; i < PartCount; i++)
        {
            var offset = PartsOffset + i * PartRecordSize;
            TrackParts.Add(new RcRhythmTrackPart(this, PartNames[i],
                BitConverter.ToInt16(data, offset + 2), Math.Max((int)BitConverter.ToInt16(data, offset + 4), 1)));
        }
        Instruments = new ObservableCollection<RcDrumInstrument>(StaticNoteInstruments.Select(i => new RcDrumInstrument(i.Key, i.Value)));
        LoadNotes();
    }

    /// <summary>General MIDI percussion names by note; note 0 is the metronome.</summary>
    public static Dictionary<int, string> StaticNoteInstruments { get; } = new()
    {
        [0] = "Metronome", [35] = "Acoustic Bass Drum", [36] = "Bass Drum 1", [37] = "Side Stick", [38] = "Acoustic Snare",
        [39] = "Hand Clap", [40] = "Electric Snare", [41] = "Low Floor Tom", [42] = "Closed Hi-Hat", [43] = "High Floor Tom",
        [44] = "Pedal Hi-Hat", [45] = "Low Tom", [46] = "Open Hi-Hat", [47] = "Low-Mid Tom", [48] = "Hi-Mid Tom",
        [49] = "Crash Cymbal 1", [50] = "High Tom", [51] = "Ride Cymbal 1", [52] = "Chinese Cymbal", [53] = "Ride Bell",
        [54] = "Tambourine", [55] = "Splash Cymbal", [56] = "Cowbell", [57] = "Crash Cymbal 2", [58] = "Vibraslap",
        [59] = "Ride Cymbal 2", [60] = "Hi Bongo", [61] = "Low Bongo", [62] = "Mute Hi Conga", [63] = "Open Hi Conga",
        [64] = "Low Conga", [65] = "High Timbale", [66] = "Low Timbale", [67] = "High Agogo", [68] = "Low Agogo",
        [69] = "Cabasa", [70] = "Maracas", [71] = "Short Whistle", [72] = "Long Whistle", [73] = "Short Guiro",
        [74] = "Long Guiro", [75] = "Claves", [76] = "Hi Wood Block", [77] = "Low Wood Block", [78] = "Mute Cuica",
        [79] = "Open Cuica", [80] = "Mute Triangle", [81] = "Open Triangle",
    };

    public byte[] TrackData { get; set; }
    /// <summary>The data as loaded or last saved.</summary>
    public byte[] OriginalTrackData { get; private set; }
    public ObservableCollection<RcRhythmTrackPart> TrackParts { get; } = new();
    public ObservableCollection<RcDrumInstrument> Instruments { get; }
    public int Volume { get; set; }
    public int Tempo { get; set; }
    public int TimeSignatureBeats { get; set; }
    public int TimeSignatureBar { get; set; }
    /// <summary>Once loaded or made, edits of its parts mark the track dirty.</summary>
    public bool IsInitialized
    {
        get => _isInitialized;
        set { _isInitialized = value; foreach (var part in TrackParts) part.IsInitialized = value; }
    }
    /// <summary>Set when loading had to mend the data, so that the editor writes it back.</summary>
    public bool SaveRequired { get; set; }

    public string TrackName
    {
        get => _trackName;
        set { _trackName = value; IsDirty = true; OnPropertyChanged(); }
    }

    public int TrackNo { get => _trackNo; set { _trackNo = value; OnPropertyChanged(); } }

    public bool IsDirty
    {
        get => _isDirty;
        set { _isDirty = value; OnPropertyChanged(); }
    }

    public bool CanSync { get => _canSync; set { _canSync = value; OnPropertyChanged(); } }
    public bool ShowSoundFonts { get => _showSoundFonts; set { _showSoundFonts = value; OnPropertyChanged(); } }

    /// <summary>The sound font the internal synthesizer plays this track with ("default" is the built-in one).</summary>
    public string SoundFont
    {
        get => _soundFont;
        set
        {
            _soundFont = value;
            OnPropertyChanged();
            _ = WindowsMidiHelper.OnTrackSoundFontChangedAsync(this);
        }
    }

    /// <summary>Sound font names and their files.</summary>
    public Dictionary<string, string> SoundFontLocations { get; set; } = new() { ["default"] = "resources" };

    public RcRhythmTrackPart SelectedTrackPart
    {
        get => _selectedTrackPart;
        set
        {
            _selectedTrackPart = value;
            OnPropertyChanged();
            if (value != null && value.BeatRows.Count == 0) _ = value.RebuildBeatRowsAsync();
        }
    }

    public ICommand NewTrackCommand { get; set; }
    public ICommand ImportMidiCommand { get; set; }
    public ICommand ExportMidiCommand { get; set; }
    public ICommand ExportMidiPartCommand { get; set; }
    public ICommand SaveTrackCommand { get; set; }
    public ICommand DeleteTrackCommand { get; set; }
    public ICommand CopyTrackCommand { get; set; }
    public Command<RcRhythmTrack> PasteTrackCommand { get; set; }
    public ICommand RenameTrackCommand { get; set; }
    public ICommand ShiftTrackUpCommand { get; set; }
    public ICommand ShiftTrackDownCommand { get; set; }
    public Command SyncPullCommand { get; set; }
    public Command SyncPushCommand { get; set; }

    private int TicksPerBar => RcMidiFileGenerator.CalculateTicksPerBar(TimeSignatureBeats, TimeSignatureBar, RcRhythmEditor.rhythmFileTicksPerBeat);

    /// <summary>Reads the note stream from TrackData and gives each part the notes of its bars.</summary>
    public void LoadNotes()
    {
        _stream = new List<RcMidiNote>();
        long position = 0;
        for (var offset = RcRhythmEditor.rhythmFileTrackHeaderSize; offset + 4 <= TrackData.Length; offset += 4)
        {
            if (TrackData[offset] == 0 && TrackData[offset + 1] == 0 && TrackData[offset + 2] == 0 && TrackData[offset + 3] == 0)
                break;
            var delta = BitConverter.ToUInt16(TrackData, offset + 2);
            _stream.Add(new RcMidiNote(TrackData[offset], TrackData[offset + 1], delta, position, 1, 1, 0));
            position += delta;
        }
        _streamLength = position;
        var ticksPerBar = TicksPerBar;
        foreach (var part in TrackParts)
        {
            var initialized = part.IsInitialized;
            part.IsInitialized = false;
            var from = (long)part.StartBar * ticksPerBar;
            var to = from + (long)part.Bars * ticksPerBar;
            part.Notes.Clear();
            part.EditNotes.Clear();
            part.BeatRows.Clear();
            foreach (var note in _stream.Where(n => n.PlayPosition >= from && n.PlayPosition < to))
            {
                var local = note.PlayPosition - from;
                part.Notes.Add(new RcMidiNote(note.Note, note.Velocity, note.Duration, local,
                    (int)(local / ticksPerBar) + 1, (int)(local % ticksPerBar / part.TicksPerBeat) + 1, (int)(local % part.TicksPerBeat)));
            }
            part.IsDirty = false;
            part.IsInitialized = initialized || IsInitialized;
        }
        // The grid shows the selected part's rows again.
        if (SelectedTrackPart != null) _ = SelectedTrackPart.RebuildBeatRowsAsync();
    }

    /// <summary>Hands every part's pending edits back to its notes.</summary>
    public void CommitPartEdits()
    {
        foreach (var part in TrackParts.Where(p => p.IsDirty)) part.CommitEdits();
    }

    /// <summary>
    /// The slot's bytes as they stand now: name, tempo, time signature and part records, and the
    /// note stream with every changed part's bars replaced by its notes.
    /// </summary>
    public byte[] GetNewByteData()
    {
        CommitPartEdits();
        var data = (byte[])TrackData.Clone();
        var name = new byte[RcRhythmEditor.rhythmFileTrackNameSize];
        var nameBytes = Encoding.ASCII.GetBytes(_trackName ?? string.Empty);
        Array.Copy(nameBytes, name, Math.Min(name.Length, nameBytes.Length));
        Array.Copy(name, 0, data, NameOffset, name.Length);
        BitConverter.GetBytes((short)Volume).CopyTo(data, VolumeOffset);
        BitConverter.GetBytes((short)Tempo).CopyTo(data, TempoOffset);
        BitConverter.GetBytes((short)TimeSignatureBar).CopyTo(data, BeatUnitOffset);
        data[BeatsOffset] = (byte)TimeSignatureBeats;

        var ticksPerBar = TicksPerBar;
        var notes = _stream.Select(n => (Position: n.PlayPosition, n.Note, n.Velocity)).ToList();
        var length = _streamLength;
        for (var i = 0; i < TrackParts.Count; i++)
        {
            var part = TrackParts[i];
            var offset = PartsOffset + i * PartRecordSize;
            BitConverter.GetBytes((short)part.StartBar).CopyTo(data, offset + 2);
            BitConverter.GetBytes((short)part.Bars).CopyTo(data, offset + 4);
            var from = (long)part.StartBar * ticksPerBar;
            var to = from + (long)part.Bars * ticksPerBar;
            length = Math.Max(length, to);
            if (!part.IsDirty) continue;
            notes.RemoveAll(n => n.Position >= from && n.Position < to);
            notes.AddRange(part.Notes.Where(n => n.PlayPosition < to - from).Select(n => (from + n.PlayPosition, n.Note, n.Velocity)));
        }
        notes = notes.OrderBy(n => n.Position).ToList();

        var noteBytes = RcRhythmEditor.rhythmFileTrackSize - RcRhythmEditor.rhythmFileTrackHeaderSize;
        if (notes.Count * 4 > noteBytes)
            throw new InvalidOperationException("The notes do not fit the rhythm track.");
        Array.Clear(data, RcRhythmEditor.rhythmFileTrackHeaderSize, noteBytes);
        for (var i = 0; i < notes.Count; i++)
        {
            var next = i + 1 < notes.Count ? notes[i + 1].Position : Math.Max(length, notes[i].Position + 1);
            var record = new RcMidiNote(notes[i].Note, notes[i].Velocity, (int)(next - notes[i].Position), notes[i].Position, 1, 1, 0).ToByteArray();
            Array.Copy(record, 0, data, RcRhythmEditor.rhythmFileTrackHeaderSize + i * 4, 4);
        }
        return data;
    }

    /// <summary>After a save: TrackData is what the file holds now.</summary>
    public void OnSaved()
    {
        OriginalTrackData = (byte[])TrackData.Clone();
        LoadNotes();
        IsDirty = false;
    }

    /// <summary>Raises the changes of the details the editor shows for the selected part.</summary>
    public void UpdateTrackDetails()
    {
        OnPropertyChanged(nameof(Tempo));
        OnPropertyChanged(nameof(TimeSignatureBeats));
        OnPropertyChanged(nameof(TimeSignatureBar));
        OnPropertyChanged(nameof(SelectedTrackPart));
    }

    /// <summary>The selected part (or the first) as a MIDI file in memory, for playing.</summary>
    public MemoryStream ConvertToMidiStream(int tempo) =>
        RcMidiFileGenerator.GeneratePartMidiStream(SelectedTrackPart ?? TrackParts.FirstOrDefault(), tempo);

    /// <summary>Writes the track, all parts, as &lt;name&gt;.mid to a folder the user picks.</summary>
    public async Task GenerateMidiFile()
    {
        var folder = await DialogService.PickFolder();
        if (string.IsNullOrWhiteSpace(folder)) return;
        RcMidiFileGenerator.GenerateMidiFile(TrackParts.ToList(), Path.Combine(folder, SafeName(TrackName) + ".mid"));
    }

    /// <summary>Writes one part as &lt;name&gt;_&lt;part&gt;.mid to the folder.</summary>
    public Task GenerateMidiFile(string folder, int partIndex)
    {
        var part = TrackParts[partIndex];
        RcMidiFileGenerator.GenerateMidiFile(new List<RcRhythmTrackPart> { part },
            Path.Combine(folder, $"{SafeName(TrackName)}_{SafeName(part.PartName)}.mid"));
        return Task.CompletedTask;
    }

    private static string SafeName(string name) =>
        string.Concat((name ?? "track").Trim().Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == ' ' ? '_' : c));

    private static byte[] NewTrackData()
    {
        var data = new byte[RcRhythmEditor.rhythmFileTrackSize];
        BitConverter.GetBytes((short)120).CopyTo(data, TempoOffset);
        BitConverter.GetBytes((short)4).CopyTo(data, BeatUnitOffset);
        data[BeatsOffset] = 4;
        for (var i = 0; i < PartCount; i++)
        {
            var offset = PartsOffset + i * PartRecordSize;
            BitConverter.GetBytes((short)1).CopyTo(data, offset + 4);
            data[offset + 14] = 0xE6;
            data[offset + 15] = 0x01;
        }
        return data;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    public override string ToString() => TrackName;
}
