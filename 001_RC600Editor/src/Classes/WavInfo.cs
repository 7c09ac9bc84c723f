/*
 * Describes one WAV file: its format and length are read once at construction, and its tempo is
 * either read from the .RC0 memory files that sit next to the recording or estimated from the
 * duration. If reading fails, the error is kept in Exception and Duration stays -1. The BpmInfo
 * getter loads the file tempo lazily through GetBpmFromFileName, which relies on GetRcFileNames to
 * find the memory files. Otherwise GetBpmSuggestions fills SuggestedBpms with tempos from 40 to
 * 300 BPM that fit the duration in whole measures, and SetManualBpm adds a user tempo and selects
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Xml.Linq;
using NAudio.Midi;
using NAudio.Wave;
using RC600_Editor.Classes;
using static RC600_Editor.Classes.XmlHelper;

namespace RC600_Editor.Classes;

public class WavInfo
{
    public WavInfo(string fileName)
    {
        FileName = fileName;
        Name = Path.GetFileName(fileName);
        Exists = File.Exists(fileName);
        GetInfo();
    }

    public long BitsPerSample { get; private set; }
    public long BlockAlign { get; private set; }
    /// <summary>
    /// While the value is null and the file exists, every get tries the .RC0 lookup again. Any
    /// assignment, including through SetManualBpm, stops that.
    /// </summary>
    public BpmInfo? BpmInfo { 
        get {
            if (_bpmInfo == null && this.Exists) {
                GetBpmFromFileName();
            }
            return _bpmInfo;
        }
        set {
            _bpmInfo = value;
        }
        
    }
    public long BytesPerSecond { get; private set; }
    public int Channels { get; private set; }
    public string Encoding { get; private set; }
    public Exception Exception { get; set; }
    public bool Exists { get; }
    public string FileName { get; }
    public bool IsIeeeFloat { get; private set; }
    public string Name { get; }

    /// <summary>
    /// The .rc file containing the bpm
    /// </summary>
    public string? RcFileName { get; set; } = null;
    /// <summary>
    /// MEMORYxxxA.RC0 - which may contain the RcFileName
    /// </summary>
    public string? RcFileNameA { get; set; }=null;
    public bool RcFileNameAExists { get; set; }
    /// <summary>
    /// MEMORYxxxB.RC0 - which may contain the RcFileName
    /// </summary>
    public string? RcFileNameB { get; set; }=null;
    public bool RcFileNameBExists { get; set; }
    /// <summary>
    /// Actual Track number in .rc file and searched string
    /// </summary>
    public int RcTrackNumber { get; set; }
    public long SampleRate { get; private set; }
    public long SampleCount { get; private set; }
    public double Duration { get; private set; } = -1;
    public ObservableCollection<BpmInfo> SuggestedBpms { get; set; } = new ObservableCollection<BpmInfo>();
    public int Bps;
    /// <summary>
    /// The file tempo takes priority. Otherwise suggestions are built for 4 beats, which gives only
    /// 4/4 because 4 is below 5; BpmInfo is not set from them.
    /// </summary>
    public void GetBpm() {
        if (BpmInfo != null)
            return;
        GetBpmFromFileName();
        if (BpmInfo==null)
            GetBpmSuggestions();
    }
    /// <summary>
    /// Reads TRACKn: S measures, T partial measures, U tempo in tenths (1205 becomes 120.5), V
    /// measure length, X loop length. Each read depends on the one before: T only when S exists, U
    /// and V only when T exists, X only when V exists. A TRACKn element alone creates a BpmInfo
    /// even if it has no values. Parse errors are not caught here.
    /// </summary>
    public void GetBpmFromFileName() {
        if (!Exists)
            return;

        GetRcFileNames();

        if (string.IsNullOrEmpty(RcFileName))
            return;
        string content = File.ReadAllText(RcFileName);
        // For RcTrackNumber 1, the text between <TRACK1> and </TRACK1> is parsed.
        string startNode = "TRACK" + RcTrackNumber;
        string endNode = "/" + startNode;
        string subSection = GetFragment(content, "<" + startNode + ">", "<" + endNode + ">");
        var trackElement = GetElement(subSection, startNode);
        if (trackElement != null) {
            BpmInfo = new BpmInfo {
                FileName = RcFileName
            }; // this is an RC6 file, cannot be any other.
            string? valueS = trackElement.Element("S")?.Value;
            if (valueS != null) {
                BpmInfo.Measures = double.Parse(valueS);
                string? valueT = trackElement.Element("T")?.Value;
                if (valueT != null) {
                    BpmInfo.PartialMeasures = Int32.Parse(valueT);

                    string? valueU = trackElement.Element("U")?.Value;
                    if (valueU != null) {
                        int rcBpm = Int32.Parse(valueU);
                        BpmInfo.RcBpm = rcBpm;
                        BpmInfo.Bpm = Math.Round(rcBpm / 10.0, 1);
                    }

                    string? valueV = trackElement.Element("V")?.Value;
                    if (valueV != null) {
                        BpmInfo.MeasureLength = double.Parse(valueV);
                        string? valueX = trackElement.Element("X")?.Value;
                        if (valueX != null)
                            BpmInfo.LoopLength = double.Parse(valueX);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Numerators 2 to 7 over 4 and 5 to 15 over 8, 17 in all.
    /// </summary>
    public static readonly IReadOnlyList<TimeSignature> SupportedTimeSignatures = 
        new List<TimeSignature> {
            new TimeSignature(2, 4),
            new TimeSignature(3, 4),
            new TimeSignature(4, 4),
            new TimeSignature(5, 4),
            new TimeSignature(6, 4),
            new TimeSignature(7, 4),
            new TimeSignature(5, 8),
            new TimeSignature(6, 8),
            new TimeSignature(7, 8),
            new TimeSignature(8, 8),
            new TimeSignature(9, 8),
            new TimeSignature(10, 8),
            new TimeSignature(11, 8),
            new TimeSignature(12, 8),
            new TimeSignature(13, 8),
            new TimeSignature(14, 8),
            new TimeSignature(15, 8)

        };

    /// <summary>
    /// Clears, fills and then sorts by Bpm and then Measures. It refills the same collection
    /// instead of replacing it, so bound views keep the instance.
    /// </summary>
    public void GetBpmSuggestions(int beatsInTheBar, int denominator) {
        if (SuggestedBpms == null)
            SuggestedBpms = new ObservableCollection<BpmInfo>();
        SuggestedBpms.Clear();
        if (!Exists || Duration == 0.0)
            return;
        GetBpmSuggestions(new TimeSignature(beatsInTheBar,denominator));
        var orderedSuggestions=SuggestedBpms
            .OrderBy(b => b.Bpm).ThenBy(b => b.Measures).ToList();
        SuggestedBpms.Clear();

        foreach (BpmInfo bpmInfo in orderedSuggestions)
            SuggestedBpms.Add(bpmInfo);
    }

    /// <summary>
    /// Values up to 7 use an x/4 signature and values from 5 use x/8, so 5, 6 and 7 get both, e.g.
    /// 6 gives 6/4 and 6/8, while 8 and above get only x/8.
    /// </summary>
    public void GetBpmSuggestions(int beatsInTheBar = 4) {
        if (SuggestedBpms == null)
            SuggestedBpms = new ObservableCollection<BpmInfo>();
        SuggestedBpms.Clear();
        if (!Exists || Duration == 0.0)
            return;
        // 4/4 etc
        if (beatsInTheBar <= 7)
            GetBpmSuggestions(new TimeSignature(beatsInTheBar, 4));
        // 5/8, 11/8 etc
        if (beatsInTheBar >= 5)
            GetBpmSuggestions(new TimeSignature(beatsInTheBar, 8));
        var orderedSuggestions=SuggestedBpms
            .OrderBy(b => b.Bpm).ThenBy(b => b.Measures).ToList();
        SuggestedBpms.Clear();

        foreach (BpmInfo bpmInfo in orderedSuggestions)
            SuggestedBpms.Add(bpmInfo);
    }

    /// <summary>
    /// Appends without clearing; the int overloads clear first. For an 8 s file in 4/4 at 120 BPM,
    /// measures = 8 × 120 / 240 = 4 and a measure lasts 2 s, so the residual is 0 and the tempo is
    /// kept. Errors are stored in Exception.
    /// </summary>
    public void GetBpmSuggestions(TimeSignature signature) {
        try {
            // Counted in quarter notes: 7/8 gives 3.5 and 6/8 gives 3.
            double beats = signature.Numerator * (4.0 / signature.Denominator);
            HashSet<string> localSignatures = new HashSet<string>();

            // shortest measure = 40 BPM
            // longest measue = 300 BPM
            for (int rcBpm = 400; rcBpm <= 3000; rcBpm++) // = 40.00 BPM to 300.00BPM
            {
                double theBpm = rcBpm / 10.0;
                double probableMeasures = Duration * theBpm / (60.0 * beats);
                double theMeasures = Math.Round(probableMeasures);
                if (theMeasures < 1)
                    continue;

                double lengthInSeconds = beats * 60.0 / theBpm;
                double timeResidual = Math.Abs(Duration - theMeasures * lengthInSeconds);
                double measureResidual = Math.Abs(probableMeasures - theMeasures);
                // A tempo is kept if either check passes: within 0.001 measures, or within 3 ms of
                // the duration.
                if (measureResidual > 0.001 && timeResidual > 0.003)
                    continue;


                // Measure length is floored to whole samples: 2 s at 44,100 Hz gives 88,200. The
                // loop length is that times the whole measures, so it can differ slightly from
                // SampleCount.
                double loopLength = Math.Floor(lengthInSeconds * SampleRate);
                string localKey = $"{rcBpm}:{signature.Denominator}";
                if (!localSignatures.Add(localKey))
                    continue;


                int measuresInt = (int)theMeasures;
                SuggestedBpms.Add(new BpmInfo {
                    BeatsInTheBar = signature.Numerator,
                    BarLength = signature.Denominator,
                    Beats = signature.Numerator * measuresInt,
                    BpmDecimals = 0,
                    RcBpm = rcBpm,
                    Bpm = theBpm,
                    Bps = (theBpm / 60.0) * (signature.Denominator / 4.0),
                    Measures = theMeasures,
                    MeasureLength = loopLength,
                    LoopLength = loopLength * measuresInt
                });
            }

        }
        catch (Exception ex) {
            this.Exception = new Exception("WavInfo GetBpmSuggestions Error:" + FileName + " :" + ex.Message);
        }
    }

    /// <summary>
    /// On failure the fields keep their defaults. Duration stays -1, so every suggestion rounds to
    /// fewer than one measure and is skipped.
    /// </summary>
    public void GetInfo() {
        if (!Exists)
            return;
        try {
            using (WaveFileReader reader = new WaveFileReader(FileName)) {
                var waveFormat = reader.WaveFormat;

                BlockAlign = waveFormat.BlockAlign;
                BitsPerSample = waveFormat.BitsPerSample;
                BytesPerSecond = waveFormat.AverageBytesPerSecond;
                Channels = waveFormat.Channels;
                SampleRate = waveFormat.SampleRate;
                SampleCount = reader.SampleCount;
                Duration = reader.TotalTime.TotalSeconds;
                Encoding = waveFormat.Encoding.ToString();
                IsIeeeFloat = waveFormat.Encoding == WaveFormatEncoding.IeeeFloat;
            }
        }
        catch (Exception ex) {
            this.Exception = new Exception("WavInfo Error:" + FileName + " :" + ex.Message);
        }
    }

    /// <summary>
    /// Finds the memory files for a recording stored at &lt;root&gt;/&lt;wave
    /// folder&gt;/&lt;NNN_T&gt;/file.wav. They live at &lt;root&gt;/DATA/MEMORYNNNA.RC0 and B.RC0,
    /// and T is the track number. Runs only once, because RcFileNameA is then set.
    /// </summary>
    public void GetRcFileNames() {
        if (RcFileNameA != null)
            return;
        RcFileNameA = null;
        RcFileNameB = null;
        string parentPath = null;
        string searchedFilesName = string.Empty;
        string rootFolderName = "DATA";
        // WAV1\001_1 and search for /DATA folder
        string? waveDirPath=Path.GetDirectoryName(FileName);
        // For root\WAVE\017_1\take.wav, the grandparent of the file's folder is root, so the
        // search looks at root\DATA.
        if (waveDirPath != null && Directory.GetParent(waveDirPath) != null &&  Directory.GetParent(waveDirPath)?.Parent!=null ) {
            DirectoryInfo parentDirectory = Directory.GetParent(waveDirPath)?.Parent;
            if (parentDirectory!=null)
                parentPath = parentDirectory.FullName;
            if (parentPath != null)
                searchedFilesName = System.IO.Path.Combine(parentPath, rootFolderName);
        }

        if (Directory.Exists(searchedFilesName)) {
            if (waveDirPath != null) {
                string currentDirectoryName = new DirectoryInfo(waveDirPath).Name;
                // "017_1" gives item "017" and track 1, so the files are MEMORY017A.RC0 and
                // MEMORY017B.RC0. Convert.ToInt32 throws if the fifth character is not a digit,
                // and nothing here catches it.
                if (currentDirectoryName.Length == 5 && currentDirectoryName.Contains("_")) {
                    // we are likely to be inside a wavxxx/yyy_z folder
                    // ex. 017 with tracknu 1
                    string itemNumber = currentDirectoryName.Substring(0, 3);
                    // track number
                    RcTrackNumber = System.Convert.ToInt32(currentDirectoryName.Substring(4, 1));

                    string searchedPrefix = "MEMORY" + itemNumber;
                    RcFileNameA= System.IO.Path.Combine(searchedFilesName, searchedPrefix + "A.RC0");
                    RcFileNameB = System.IO.Path.Combine(searchedFilesName, searchedPrefix + "B.RC0");
                    RcFileNameAExists = System.IO.File.Exists(RcFileNameA);
                    RcFileNameBExists = System.IO.File.Exists(RcFileNameB);
                    // RcFileNameA is already set at this point, so later calls skip the search and
                    // RcFileName stays null. When DATA or the folder pattern is not found, it
                    // stays null instead and the next call searches again.
                    if (!RcFileNameAExists && !RcFileNameBExists)
                        // .RC files are long gone
                        return;
                    // RcFileVersionInfo gets the DATA folder and the MEMORYnnn*.* pattern; a null
                    // SystemFileName leaves RcFileName unset.
                    RcFileVersionInfo rcFileVersionInfo = new RcFileVersionInfo();
                    rcFileVersionInfo.GetFileVersionInfo(searchedFilesName, searchedPrefix + "*.*");
                    if (rcFileVersionInfo.SystemFileName!=null)
                        RcFileName = rcFileVersionInfo.SystemFileName;
                }
            }
        }
    }

    /// <summary>
    /// At 120 BPM in 4/4 a measure is 2 s, so a 7.9 s file gives 3.95, rounded to 4 measures. There
    /// is always at least one measure, even when Duration is -1. RcBpm truncates, so 120.55 becomes
    /// 1205.
    /// </summary>
    public void SetManualBpm(double manualBpm, int beatsInTheBar = 4, int denominator = 4) {
        double beats = beatsInTheBar * (4.0 / denominator);
        double lengthInSeconds = beats * 60.0 / manualBpm;
        double measures = Duration / lengthInSeconds;
        int measuresInt = Math.Max(1, (int)Math.Round(measures));

        double loopLength = Math.Floor(lengthInSeconds * SampleRate);

        double bps = (manualBpm / 60.0) * (denominator / 4.0);

        BpmInfo info = new BpmInfo {
            BeatsInTheBar = beatsInTheBar,
            BarLength = denominator,
            Beats = beatsInTheBar * measuresInt,
            BpmDecimals = 0,
            RcBpm = (int)(manualBpm * 10.0),
            Bpm = manualBpm,
            Bps = bps,
            Measures = measuresInt,
            MeasureLength = loopLength,
            LoopLength = loopLength * measuresInt
        };
        SuggestedBpms.Add(info);
        BpmInfo=info;
    }

    /// <summary>
    /// At 120 BPM, 4 beats and 44,100 Hz: 0.5 × 4 × 44,100 = 88,200.
    /// </summary>
    internal long GetSamplesPerMeasure(double bpm, int beatsPerBar) {
        long samplesPerMeasure = (long)Math.Floor((60.0/bpm) * beatsPerBar * (double)SampleRate);
        return samplesPerMeasure;
    }

    /// <summary>
    /// Once set to a value, the getter stops reading the memory files.
    /// </summary>
    private BpmInfo? _bpmInfo = null;
}
