using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using NAudio.Wave;

namespace RC600_Editor.Classes;

/// <summary>
/// One track's WAV of a memory (WAVE/nnn_t/nnn_t.WAV): where it lies, its format, its level and
/// selection, and its playback through NAudio. A file is opened only while it plays or is prepared
/// to play; Disconnect closes it so that it can be deleted or replaced.
/// </summary>
public class WavFile : INotifyPropertyChanged
{
    private string _fileLocation;
    private bool _exists;
    private bool _isSelected;
    private bool _loopPlayback;
    private int _playLevel = 100;
    private int _playVolume = 100;
    private bool _useTrackPlayLevels;
    private bool _isPlaying;
    private WavInfo _wavInfo;
    private AudioFileReader _reader;
    private WaveOutEvent _output;

    public WavFile() : this(Guid.Empty, string.Empty, 1) { }

    public WavFile(Guid rcFileId, string fileLocation, int trackNumber)
    {
        RcFileId = rcFileId;
        TrackNumber = trackNumber;
        FileLocation = fileLocation;
        Exists = File.Exists(fileLocation);
        ActionCommand = new Command(async () =>
        {
            if (IsPlaying) StopAudio();
            else await PlayAudio();
        }, () => Exists);
    }

    public Guid RcFileId { get; }
    public int TrackNumber { get; set; }
    /// <summary>Zero-based place of the track in its memory's WavFiles.</summary>
    public int Index => TrackNumber - 1;
    public RcFile RcFile { get; set; }
    public Collection<WavFile> WavFiles { get; set; }
    public RcValueSection ValueSection { get; set; }
    public Exception LastException { get; set; }

    /// <summary>Plays the file, or stops it when it plays.</summary>
    public ICommand ActionCommand { get; }

    public string FileLocation
    {
        get => _fileLocation;
        set
        {
            if (_fileLocation == value) return;
            Disconnect();
            _fileLocation = value;
            _wavInfo = null;
            OnPropertyChanged();
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(DirectoryName));
            OnPropertyChanged(nameof(WavInfo));
        }
    }

    public string Name => string.IsNullOrEmpty(_fileLocation) ? string.Empty : Path.GetFileName(_fileLocation);
    public string DirectoryName => string.IsNullOrEmpty(_fileLocation) ? string.Empty : Path.GetDirectoryName(_fileLocation);

    public bool Exists
    {
        get => _exists;
        set { _exists = value; OnPropertyChanged(); ActionCommandChangeCanExecute(); }
    }

    /// <summary>Read from the file on first use, or given by the code that wrote the file.</summary>
    public WavInfo WavInfo
    {
        get
        {
            if (_wavInfo == null && Exists && !string.IsNullOrEmpty(_fileLocation))
                _wavInfo = new WavInfo(_fileLocation);
            return _wavInfo;
        }
        set { _wavInfo = value; OnPropertyChanged(); }
    }

    public bool IsSelected { get => _isSelected; set { _isSelected = value; OnPropertyChanged(); } }
    public bool HasAssociatedEditorWav { get; set; }
    public bool ShowWarning { get; set; }
    public string WarningMessage { get; set; }

    public bool IsPlaying
    {
        get => _isPlaying;
        private set { _isPlaying = value; OnPropertyChanged(); }
    }

    public bool LoopPlayback { get => _loopPlayback; set { _loopPlayback = value; OnPropertyChanged(); } }

    /// <summary>The memory's play level of the track (0-200, 100 plays the file as it is).</summary>
    public int PlayLevel { get => _playLevel; set { _playLevel = value; ApplyVolume(); OnPropertyChanged(); } }

    /// <summary>The player's own volume in percent.</summary>
    public int PlayVolume { get => _playVolume; set { _playVolume = value; ApplyVolume(); OnPropertyChanged(); } }

    /// <summary>When set, the track's play level scales the volume.</summary>
    public bool UseTrackPlayLevels { get => _useTrackPlayLevels; set { _useTrackPlayLevels = value; ApplyVolume(); OnPropertyChanged(); } }

    private float Volume => Math.Clamp((UseTrackPlayLevels ? _playLevel / 100f : 1f) * _playVolume / 100f, 0f, 2f);

    private void ApplyVolume()
    {
        if (_reader != null) _reader.Volume = Volume;
    }

    public void ActionCommandChangeCanExecute() => (ActionCommand as Command)?.ChangeCanExecute();

    /// <summary>Opens the file and the output so that StartSyncPlayback starts at once.</summary>
    public Task PrepareForSyncPlayback() => Task.Run(() =>
    {
        Disconnect();
        _reader = new AudioFileReader(_fileLocation) { Volume = Volume };
        _output = new WaveOutEvent();
        _output.PlaybackStopped += Output_PlaybackStopped;
        _output.Init(_reader);
    });

    public void StartSyncPlayback()
    {
        if (_output == null) return;
        _output.Play();
        IsPlaying = true;
    }

    public async Task PlayAudio()
    {
        try
        {
            if (!Exists || string.IsNullOrEmpty(_fileLocation)) return;
            await PrepareForSyncPlayback();
            StartSyncPlayback();
        }
        catch (Exception ex)
        {
            LastException = ex;
            Disconnect();
        }
    }

    /// <summary>At the end of the file a looped track starts again; otherwise the file is closed.</summary>
    private void Output_PlaybackStopped(object sender, StoppedEventArgs e)
    {
        if (e.Exception != null) LastException = e.Exception;
        if (IsPlaying && LoopPlayback && e.Exception == null && _reader != null && sender == _output)
        {
            _reader.Position = 0;
            _output.Play();
            return;
        }
        if (sender == _output) Disconnect();
    }

    public void StopAudio()
    {
        IsPlaying = false;
        _output?.Stop();
        Disconnect();
    }

    /// <summary>Closes the output and the file.</summary>
    public void Disconnect()
    {
        IsPlaying = false;
        var output = _output;
        var reader = _reader;
        _output = null;
        _reader = null;
        if (output != null)
        {
            output.PlaybackStopped -= Output_PlaybackStopped;
            try { output.Stop(); } catch { }
            output.Dispose();
        }
        reader?.Dispose();
    }

    /// <summary>Stops and closes the file, then deletes it.</summary>
    public void DeleteWav()
    {
        try
        {
            StopAudio();
            if (File.Exists(_fileLocation)) File.Delete(_fileLocation);
            _wavInfo = null;
            IsSelected = false;
            Exists = false;
        }
        catch (Exception ex)
        {
            LastException = ex;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
