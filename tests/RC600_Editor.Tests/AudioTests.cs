using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using NAudio.Wave;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>The audio manager on a stand-in folder (WAVs on memory 1's tracks 1 and 2), checking what it plays and writes.</summary>
public class AudioTests : IAsyncLifetime
{
    private readonly ConnectedFolder _folder = new();

    public Task InitializeAsync() => _folder.ConnectAsync();

    public Task DisposeAsync() => Task.CompletedTask;

    /// <summary>Opens the audio manager from the home page and selects the memory in its list.</summary>
    private RcFile Open(int number)
    {
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("#audioManagerButton"));
        HostPlatform.Execute("click audioManagerButton");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("#wavContentView"));
        var memory = _folder.Memory(number);
        HostPlatform.Execute($"click {memory}");
        ConnectedFolder.Until(() => memory.IsFullyInitialized);
        return memory;
    }

    /// <summary>Clicks the named button in the track's row: the track's number picks it among the rows' buttons of that name.</summary>
    private static void Click(int track, string name) => HostPlatform.Execute($"click {name} {track}");

    /// <summary>Answers the BPM picker with a suggested row, then the import's closing alert.</summary>
    private static void ChooseBpm(string row)
    {
        ConnectedFolder.Until(() => HostPlatform.Show().Contains(row));
        HostPlatform.Execute($"click {row}");
        HostPlatform.Execute("click ACCEPT");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("Import Complete"));
        Answer("OK");
    }

    private static void Answer(string button)
    {
        ConnectedFolder.Until(() => HostPlatform.Show().Contains($"Text=\"{button}\""));
        HostPlatform.Execute($"click {button}");
    }

    /// <summary>Writes a 16-bit mono tone of that many samples beside the folder; returns its path.</summary>
    private string Tone(string name, int samples)
    {
        var path = Path.Combine(_folder.Roland, "..", name);
        using var writer = new WaveFileWriter(path, new WaveFormat(44100, 16, 1));
        for (var i = 0; i < samples; i++) writer.WriteSample((float)Math.Sin(i / 10.0) / 2);
        return path;
    }

    private static string Track(string xml, string parent, string name) => System.Xml.Linq.XElement.Parse(ConnectedFolder.Node(xml, parent, name)).Value;

    [Fact]
    public void PlayAllAndStopAllThenPlaySelectedPlaysOneTrackToItsEnd()
    {
        var memory = Open(1);
        var (t1, t2) = (memory.WavFiles[0], memory.WavFiles[1]);

        HostPlatform.Execute("click playAllButton");
        ConnectedFolder.Until(() => t1.IsPlaying && t2.IsPlaying);
        Assert.Contains("Text=\"Stop all\"", HostPlatform.Show());
        HostPlatform.Execute("click playAllButton");
        ConnectedFolder.Until(() => !t1.IsPlaying && !t2.IsPlaying);

        // The sound card stand-in takes the one-measure track (2 s) at the device's rate; then it stops by itself.
        HostPlatform.RunOnUi(() => Task.FromResult(t2.IsSelected = true));
        HostPlatform.Execute("click playSelectedButton");
        ConnectedFolder.Until(() => t2.IsPlaying);
        Assert.False(t1.IsPlaying);
        ConnectedFolder.Until(() => !t2.IsPlaying, 5);
        Assert.Null(t2.LastException);
    }

    [Fact]
    public void ImportedWavOfAnotherFormatEndsInTheDevicesFormatAndLoopLengthWithTheMemoryUpdated()
    {
        var memory = Open(2);
        // 2.501 s: a 96 BPM measure (2.5 s = 110250 samples) and a little more.
        var source = Tone("tone.wav", 110294);

        HostPlatform.Picks.Enqueue(source);
        Click(1, "importButton");
        ChooseBpm("96 bpm for 1 measures (4/4)");

        var wav = Path.Combine(_folder.Roland, "WAVE", "002_1", "tone_rc.wav");
        using (var reader = new WaveFileReader(wav))
        {
            Assert.Equal(WaveFormat.CreateIeeeFloatWaveFormat(44100, 2), reader.WaveFormat);
            Assert.Equal(110250, reader.SampleCount);
        }
        Assert.Equal(0, new FileInfo(wav).Length % 512);
        var xml = File.ReadAllText(memory.FileName);
        Assert.Equal(["1", "960", "110250", "1", "110250"], new[] { "S", "U", "V", "W", "X" }.Select(n => Track(xml, "TRACK1", n)));
        Assert.Equal(("960", "110250"), (Track(xml, "MASTER", "A"), Track(xml, "MASTER", "B")));
    }

    [Fact]
    public void AWavOfAnotherTempoThanTheOtherTracksLeavesTheMasterTempo()
    {
        var memory = Open(1);
        // A 96 BPM measure (2.5 s); track 2 keeps its 120 BPM one.
        var source = Tone("slow.wav", 110250);

        HostPlatform.Picks.Enqueue(source);
        Click(1, "importButton");
        Answer("Yes");
        ChooseBpm("96 bpm for 1 measures (4/4)");

        var xml = File.ReadAllText(memory.FileName);
        Assert.Equal("960", Track(xml, "TRACK1", "U"));
        Assert.Equal(("1200", "88200"), (Track(xml, "MASTER", "A"), Track(xml, "MASTER", "B")));
    }

    [Fact]
    public void FilesThatAreNoWavAreRefused()
    {
        var memory = Open(2);
        var xml = File.ReadAllText(memory.FileName);
        var viewModel = _folder.Services.GetRequiredService<MainViewModel>();
        foreach (var name in new[] { "notes.wav", "notes.mp3" })
        {
            var source = Path.Combine(_folder.Roland, "..", name);
            File.WriteAllText(source, "no audio");
            HostPlatform.Picks.Enqueue(source);
            viewModel.NotificationMessage = null;
            Click(3, "importButton");
            // The refusal reaches the user as the program's notification.
            ConnectedFolder.Until(() => viewModel.NotificationMessage?.StartsWith("could not convert") == true);
        }

        Assert.Empty(Directory.GetFiles(Path.Combine(_folder.Roland, "WAVE", "002_3")));
        Assert.Equal(xml, File.ReadAllText(memory.FileName));
    }

    [Fact]
    public void BounceMixesTheTracksIntoATrackDeleteRemovesAWavAndEditOpensOne()
    {
        HostPlatform.RunOnUi(() => Task.FromResult(_folder.Services.GetRequiredService<MainViewModel>().HasAssociatedEditorWav = true));
        // The setting is read as a memory is selected, and the drive opened on memory 1.
        _folder.Select(2);
        var memory = Open(1);
        var (t1, t2, t3) = (memory.WavFiles[0], memory.WavFiles[1], memory.WavFiles[2]);

        Click(3, "bounceButton");
        Answer("Yes");
        ChooseBpm("120 bpm for 1 measures (4/4)");
        float Sample(string path)
        {
            using var reader = new WaveFileReader(path);
            var samples = new float[200];
            reader.ToSampleProvider().Read(samples, 0, 200);
            return samples[198];
        }
        Assert.Equal(Sample(t1.FileLocation) + Sample(t2.FileLocation), Sample(Path.Combine(_folder.Roland, "WAVE", "001_3", "001_3.WAV")), 5);
        Assert.Equal("1", Track(File.ReadAllText(memory.FileName), "TRACK3", "W"));

        Click(1, "deleteButton");
        Answer("Yes");
        ConnectedFolder.Until(() => !t1.Exists);
        Assert.False(File.Exists(Path.Combine(_folder.Roland, "WAVE", "001_1", "001_1.WAV")));

        Click(2, "editButton");
        ConnectedFolder.Until(() => HostPlatform.Opened.Contains(t2.FileLocation));
    }
}
