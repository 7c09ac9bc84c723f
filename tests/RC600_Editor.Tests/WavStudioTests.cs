/*
 * These tests exercise the WAV studio with tones synthesized through NAudio, driving its page by
 * clicks, entries, drags and queued picker answers, then reading the produced files' samples back.
 * Open starts the app unless a test has already connected a folder, navigates to the studio and
 * waits for its slots. It then answers the folder picker with a fresh temporary folder, which the
 * studio stores as the WavStudioOutputFolder preference. HostPlatform.Picks is consumed by the
 * next picker, so each answer is enqueued before the click that opens one. Import waits until the
 * palette grows by exactly one item.
 */
using MauiHost;
using NAudio.Wave;
using RC600_Editor.Classes;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>The WAV studio's actions through its page, checking the files they write.</summary>
public class WavStudioTests
{
    /// <summary>
    /// Reads from Application.Current's first window, so it follows whichever app start happened
    /// last.
    /// </summary>
    private static MainViewModel ViewModel => Application.Current!.Windows[0].Handler!.MauiContext!.Services.GetRequiredService<MainViewModel>();

    /// <summary>Shows the studio and picks a new output folder through its folder picker.</summary>
    private static WavStudioSession Open(out string folder, bool start = true)
    {
        if (start) StartTests.Start();
        folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rc600-studio-" + Guid.NewGuid().ToString("N"))).FullName;
        ViewModel.NavigateCommand.Execute("WavStudioPage");
        var session = ViewModel.WavStudio.Session;
        ConnectedFolder.Until(() => session.WavSlots != null);
        HostPlatform.Picks.Enqueue(folder);
        HostPlatform.Execute("click browseFolderButton");
        Assert.Equal(folder, Preferences.Default.Get("WavStudioOutputFolder", ""));
        return session;
    }

    /// <summary>A 440 Hz tone, 44.1 kHz stereo float.</summary>
    private static string Tone(string folder, string name, double seconds, float amplitude = 0.5f)
    {
        var path = Path.Combine(folder, name);
        // Interleaved stereo needs two floats per frame; 2 seconds gives 88200 frames and 176400
        // floats.
        var samples = new float[(int)(44100 * seconds) * 2];
        // The integer division i / 2 is the frame index, so the left and right samples of each
        // frame are equal.
        for (var i = 0; i < samples.Length; i++) samples[i] = amplitude * (float)Math.Sin(2 * Math.PI * 440 * (i / 2) / 44100.0);
        using var writer = new WaveFileWriter(path, WaveFormat.CreateIeeeFloatWaveFormat(44100, 2));
        writer.WriteSamples(samples, 0, samples.Length);
        return path;
    }

    private static float[] Samples(string path)
    {
        using var reader = new WaveFileReader(path);
        var samples = new List<float>();
        var block = new float[44100];
        // Converts to floats and reads in blocks of 44100 until Read returns 0, keeping only the
        // part of each block that was filled.
        for (int read; (read = reader.ToSampleProvider().Read(block, 0, block.Length)) > 0;) samples.AddRange(block.Take(read));
        return samples.ToArray();
    }

    private static void Import(WavStudioSession session, string path)
    {
        var count = session.PaletteItems.Count;
        HostPlatform.Picks.Enqueue(path);
        HostPlatform.Execute("click importButton");
        ConnectedFolder.Until(() => session.PaletteItems.Count == count + 1);
    }

    [Fact]
    public async Task ImportTwoWavsPlaceThemGenerateTheLoopAndClearAll()
    {
        var connected = new ConnectedFolder();
        // Connecting without a callback leaves the folder unchanged. start: false keeps this app
        // instance, whose memories the refresh then lists.
        await connected.ConnectAsync();
        var session = Open(out var folder, start: false);

        HostPlatform.Execute("click refreshWavsButton");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("Label Text=\"001_2.WAV\""));
        Assert.Contains("Label Text=\"MEMORY001", HostPlatform.Show());

        // The first WAV's tempo comes from its length (one 4/4 bar at 120); the second's is asked.
        Import(session, Tone(folder, "a.wav", 2));
        HostPlatform.Picks.Enqueue(Tone(folder, "b.wav", 3));
        HostPlatform.Execute("click importButton");
        // A 3-second file gets a prompt: at 160 bpm a beat lasts 0.375 s, so 8 beats, or 2
        // measures of 4/4, fill 3 s.
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("160 bpm for 2 measures"));
        HostPlatform.Execute("click 160 bpm for 2 measures (4/4)");
        HostPlatform.Execute("click ACCEPT");
        ConnectedFolder.Until(() => session.PaletteItems.Count == 2);
        Assert.Equal(new[] { 120.0, 160.0 }, session.PaletteItems.Select(p => p.Tempo));

        // A tempo of zero is refused.
        HostPlatform.Execute("enter tempoEntry 0");
        // A zero tempo is refused, so the session keeps 120.
        Assert.Equal(120, session.Tempo);
        HostPlatform.Execute("enter barsEntry 2");
        HostPlatform.Execute("enter beatsEntry 1");
        HostPlatform.Execute("drag a.wav onto Beat 1");
        HostPlatform.Execute("drag b.wav onto Beat 5");
        // 2 bars and 1 beat at 4 beats a bar make 9 slots. Beat 5 is index 4, the first beat of
        // bar 2.
        Assert.Equal(new[] { "a.wav", null, null, null, "b.wav", null, null, null, null }, session.WavSlots.Select(s => s.PaletteItem?.Name));

        HostPlatform.Execute("click generateButton");
        ConnectedFolder.Until(() => session.PaletteItems.Any(p => p.IsOutputFile));
        var loop = session.PaletteItems.Single(p => p.IsOutputFile).FileName;
        // The name carries tempo, bars and beats, followed by an 8-digit and a 4-digit group.
        Assert.Matches(@"^ws_120_2_1_\d{8}_\d{4}\.wav$", Path.GetFileName(loop));
        Assert.Equal(folder, Path.GetDirectoryName(loop));
        using (var reader = new WaveFileReader(loop))
            Assert.Equal(9 * 22050, reader.SampleCount);

        HostPlatform.Execute("click clearAllButton");
        Assert.Empty(session.PaletteItems);
        Assert.DoesNotContain(session.WavSlots, s => s.HasPaletteItem);
    }

    [Fact]
    public void AnEmptyFirstSlotIsSilenceInTheLoop()
    {
        var session = Open(out var folder);
        Import(session, Tone(folder, "a.wav", 2));
        HostPlatform.Execute("enter barsEntry 1");
        HostPlatform.Execute("enter beatsEntry 0");
        HostPlatform.Execute("drag a.wav onto Beat 2");

        HostPlatform.Execute("click generateButton");
        ConnectedFolder.Until(() => session.PaletteItems.Any(p => p.IsOutputFile));
        var loop = Samples(session.PaletteItems.Single(p => p.IsOutputFile).FileName);
        // 1 bar and 0 beats give 4 beats of 22050 frames, times 2 channels, making 176400 floats.
        Assert.Equal(4 * 22050 * 2, loop.Length);
        // The empty first slot becomes its full beat of silence, and the tone starts right after
        // it.
        Assert.All(loop.Take(22050 * 2), sample => Assert.Equal(0f, sample));
        Assert.NotEqual(0f, loop.Skip(22050 * 2).Max(Math.Abs));
    }

    [Fact]
    public void PaletteItemIsNormalizedRetunedStretchedAndRemoved()
    {
        var session = Open(out var folder);
        Import(session, Tone(folder, "c.wav", 2, 0.25f));

        HostPlatform.Execute("click normalizeButton");
        ConnectedFolder.Until(() => session.PaletteItems.Count == 2);
        // Normalizing writes c_nrm.wav beside the source. Its peak of 0.25 is raised to 1, checked
        // to 3 decimal places.
        Assert.Equal(1f, Samples(Path.Combine(folder, "c_nrm.wav")).Max(Math.Abs), 3);

        // Back to the source: one semitone up and half the tempo.
        HostPlatform.Execute("click c.wav");
        // Two steps up and one down leave a net shift of one semitone.
        HostPlatform.Execute("click semitoneUpButton");
        HostPlatform.Execute("click semitoneUpButton");
        HostPlatform.Execute("click semitoneDownButton");
        // Halving the 120 bpm source tempo doubles its length, from 2 s to 4 s, which is 176400
        // left-channel samples.
        HostPlatform.Execute("enter targetTempoEntry 60");
        HostPlatform.Execute("click timeStretchButton");
        ConnectedFolder.Until(() => session.PaletteItems.Count == 3);
        var stretched = session.PaletteItems[2].FileName;
        Assert.Matches(@"^c_\d{6}\.wav$", Path.GetFileName(stretched));
        // The even indices are the left channel of the interleaved output.
        var left = Samples(stretched).Where((_, i) => i % 2 == 0).ToArray();
        Assert.Equal(2 * 88200, left.Length);
        // Sign changes over the middle two seconds: twice the frequency a second.
        var crossings = Enumerable.Range(44100, 88200).Count(i => Math.Sign(left[i]) != Math.Sign(left[i + 1]));
        Assert.InRange(crossings / 4.0, 462, 470); // 440 Hz a semitone up: 466.2 Hz

        HostPlatform.Execute("click removePaletteItemButton");
        // The stretched output is the one removed, leaving the source and its normalized copy.
        Assert.Equal(new[] { "c.wav", "c_nrm.wav" }, session.PaletteItems.Select(p => p.Name));
    }

    [Fact]
    public void ImportOfAFileThatIsNoWavAddsNothing()
    {
        var session = Open(out var folder);
        var notes = Path.Combine(folder, "notes.wav");
        // The file carries a .wav name but holds only text, so its conversion fails.
        File.WriteAllText(notes, "no audio here");

        HostPlatform.Picks.Enqueue(notes);
        HostPlatform.Execute("click importButton");

        Assert.Empty(session.PaletteItems);
        // The failure is reported through the view model's notification message, and no palette
        // item is added.
        Assert.Contains("could not convert", ViewModel.NotificationMessage);
    }
}
