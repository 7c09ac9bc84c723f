/*
 * Opens the drum page on a fresh folder for each test and drives tracks, parts, MIDI import and
 * export, playback and looper sync through clicks and commands on the UI thread. Results are
 * checked in the editor's view model and in RHYTHM.RC0, which the helpers parse as a 12-byte
 * header followed by fixed-size track slots, each holding a name and a note stream. Since files
 * are written and MIDI sent asynchronously, each check after an action polls with Until. Sent MIDI
 * is read from a shared list that tests clear under its lock before acting.
 */
using System.Diagnostics;
using System.Text;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Graphics;
using NAudio.Midi;
using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.RCDrummer.Views;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Windows.Devices.Midi;

namespace RC600_Editor.Tests;

/// <summary>The drum editor on a stand-in looper folder, driven through the drum page and its commands.</summary>
public class DrumEditorTests
{
    /// <summary>
    /// Byte length of one track slot; the header's Int32 at offset 8 holds the track count times
    /// this, and the file keeps 50 slots.
    /// </summary>
    private const int Slot = 40184;
    private IServiceProvider _services;
    private string _roland;
    private RcRhythmEditor _editor;

    private string Rhythm => Path.Combine(_roland, "DATA", "RHYTHM.RC0");

    /// <summary>Connects a stand-in folder and opens the drum page in the shell; returns the page's editor once loaded.</summary>
    private RcRhythmEditor Open()
    {
        var window = StartTests.Start();
        _services = window.Handler!.MauiContext!.Services;
        // Each test gets its own folder under the temp directory, so no test sees another's rhythm
        // file.
        _roland = Rc600Device.Rc600Folder.Create(Path.Combine(Path.GetTempPath(), "rc600-drum-" + Guid.NewGuid().ToString("N")));
        Assert.True(HostPlatform.RunOnUi(() => _services.GetRequiredService<IHardwareConnectionService>().ConnectAsync(_roland)));
        var vm = _services.GetRequiredService<MainViewModel>();
        // The editor present after connecting is kept so the wait can tell when the page has put a
        // new, loaded editor in its place.
        var connected = vm.RhythmEditor;
        HostPlatform.RunOnUi(() => ((AppShell)window.Page).ShowViewAsync(
            new DrumPadPage(_services.GetRequiredService<IDialogService>()) { BindingContext = vm }));
        Until(() => vm.RhythmEditor != connected && vm.RhythmEditor?.IsLoaded == true);
        return _editor = vm.RhythmEditor;
    }

    /// <summary>
    /// Polls every 20 ms; on timeout the failure message carries the current screen dump.
    /// </summary>
    private static void Until(Func<bool> condition, int ms = 5000)
    {
        var watch = Stopwatch.StartNew();
        // A file the program is still writing reads short: that is "not yet".
        bool Done() { try { return condition(); } catch (Exception e) when (e is IOException or ArgumentOutOfRangeException) { return false; } }
        while (!Done())
        {
            Assert.True(watch.ElapsedMilliseconds < ms, HostPlatform.Show());
            Thread.Sleep(20);
        }
    }

    private void Run(Action action) => HostPlatform.RunOnUi(() => { action(); return Task.CompletedTask; });

    private static string[] Names(byte[] file) =>
        Enumerable.Range(0, (file.Length - 12) / Slot).Select(i => Encoding.ASCII.GetString(file, 12 + i * Slot, 12).TrimEnd('\0', ' ')).ToArray();

    /// <summary>(note, tick) of a slot's note stream.</summary>
    private static List<(int Note, long Tick)> Notes(byte[] file, int slot)
    {
        var notes = new List<(int, long)>();
        long tick = 0;
        // Entries start 186 bytes into the slot and are 4 bytes each: the note number in the first
        // byte and, at +2, the ticks to the next entry; two zero bytes end the stream. An entry's
        // tick is the sum of the gaps before it.
        for (var o = 12 + slot * Slot + 186; file[o] != 0 || file[o + 1] != 0; o += 4)
        {
            notes.Add((file[o], tick));
            tick += BitConverter.ToUInt16(file, o + 2);
        }
        return notes;
    }

    [Fact]
    public void TracksLoadAndAreMadeRenamedMovedCopiedDeletedAndSaved()
    {
        var editor = Open();
        Assert.Equal(["ROCK BEAT", "SHUFFLE", "HALF TIME"], editor.TrackNames);
        Assert.Contains("HALF TIME", HostPlatform.Show());

        // Traced: the new track goes last; after the rename and moving track 3 up the list is ROCK
        // BEAT, FILL IN, new, HALF TIME; pasting track 0 over track 2 gives the four names
        // asserted below.
        HostPlatform.Execute("click NewTrackButton");
        Until(() => editor.Tracks.Count == 4);
        HostPlatform.Execute("click SHUFFLE");
        HostPlatform.Execute("click RenameTrackButton");
        HostPlatform.Execute("enter SHUFFLE FILL IN");
        Until(() => editor.Tracks[1].TrackName == "FILL IN");
        Run(() => editor.ShiftTrackUpCommand.Execute(editor.Tracks[3]));
        Run(() => editor.CopyTrackCommand.Execute(editor.Tracks[0]));
        Run(() => editor.PasteTrackCommand.Execute(editor.Tracks[2]));
        HostPlatform.Execute("click SaveAllButton");
        Until(() => Names(File.ReadAllBytes(Rhythm)).Contains("FILL IN"));

        var file = File.ReadAllBytes(Rhythm);
        // The file keeps its full size; only the header count changes.
        Assert.Equal(12 + 50 * Slot, file.Length);
        Assert.Equal(4 * Slot, BitConverter.ToInt32(file, 8));
        Assert.Equal(["ROCK BEAT", "FILL IN", "ROCK BEAT", "HALF TIME"], Names(file).Take(4));
        Assert.Equal(Notes(file, 0), Notes(file, 2));

        HostPlatform.Execute("click FileInfoButton");
        Assert.Contains("Tracks: 4", HostPlatform.Show());
        HostPlatform.Execute("click Close");

        Run(() => editor.DeleteTrackCommand.Execute(editor.Tracks[0]));
        HostPlatform.Execute("click Yes");
        // The delete is written once confirmed, with no save click, so the wait reads the header
        // count itself.
        Until(() => BitConverter.ToInt32(File.ReadAllBytes(Rhythm), 8) == 3 * Slot, 4000);
        Assert.Equal(["FILL IN", "ROCK BEAT", "HALF TIME"], Names(File.ReadAllBytes(Rhythm)).Take(3));
    }

    [Fact]
    public void APickedRhythmFileLoadsAndSavingOneTrackStopsAtTheDemoGate()
    {
        var editor = Open();
        // The picked file lies beside the looper folder, not inside it.
        var picked = Path.GetFullPath(Path.Combine(_roland, "..", "PICKED.RC0"));
        File.Copy(Rhythm, picked);
        HostPlatform.Picks.Enqueue(picked);
        HostPlatform.Execute("click BrowseButton");
        Until(() => editor.RhythmFileName == picked && editor.IsLoaded);
        var notes = new List<string>();
        ((NotificationService)_services.GetRequiredService<INotificationService>()).NotificationSent += (_, e) => notes.Add(e.Message);
        var before = File.ReadAllBytes(picked);
        Run(() => editor.SelectedTrack.TrackName = "CHANGED");

        HostPlatform.Execute("click SaveTrackButton");

        Assert.Contains("Demo mode: Saving tracks is disabled.", notes);
        // The refused save leaves the file byte for byte as before, though a track name was
        // changed.
        Assert.Equal(before, File.ReadAllBytes(picked));
    }

    [Fact]
    public void ABeatToggledOnTheGridAndTheBarsAreSaved()
    {
        var editor = Open();
        var part = editor.SelectedTrack.SelectedTrackPart;
        Until(() => part.BeatRows.Count == 3);
        // The snare's lane, pressed where the second beat starts (a bar is 384 wide, 96 ticks a beat).
        var lane = HostPlatform.RunOnUi(() => Task.FromResult(Descendants(((AppShell)Application.Current!.Windows[0].Page!).CurrentPage)
            .OfType<DrumTrackView>().First(v => v.NoteValue == 38)));
        var canvas = (IGraphicsView)((Grid)lane.Content).Children[0];
        // A press and release at one point of the lane's canvas toggles a note on at x 96, the
        // second beat.
        Run(() => { canvas.StartInteraction([new PointF(96, 60)]); canvas.EndInteraction([new PointF(96, 60)], true); });
        Run(() => part.Bars = 2);
        HostPlatform.Execute("click SaveAllButton");
        Until(() => Notes(File.ReadAllBytes(Rhythm), 0).Contains((38, 96)));

        var file = File.ReadAllBytes(Rhythm);
        Assert.Equal(2, BitConverter.ToInt16(file, 12 + 22 + 4));
        Assert.Equal(1, BitConverter.ToInt16(file, 12 + 22 + 16 + 2));
        Assert.Equal([(36, 0L), (42, 0L), (38, 96L), (42, 96L), (38, 192L), (42, 192L), (42, 288L)], Notes(file, 0).Take(7));
    }

    [Fact]
    public void PartEditsQuantizeCropCopyPasteAndReload()
    {
        var editor = Open();
        var part = editor.SelectedTrack.SelectedTrackPart;
        Until(() => part.BeatRows.Count == 3);
        var kick = part.BeatRows.First(r => r.InstrumentNote == 36);
        Run(() => kick.Notes.Add(new RcMidiNote(36, 100, 1, 100, 1, 2, 4)));
        Run(() => part.QuantizeCommand.Execute(part));
        Until(() => part.EditNotes.Any(n => n.Note == 36 && n.PlayPosition == 102));

        Run(() => { part.SelectionFromBeat = 2; part.SelectionToBeat = 2; part.CopyCommand.Execute(null); });
        // Beat 2 covers ticks 96 up to 192, so the copy holds the hi-hat at 96 and the quantized
        // kick at 102.
        Assert.Equal([42, 36], RcRhythmEditor.CopiedPartBeatSelection.Select(n => n.Note));
        Run(() => { part.SelectionFromBeat = 4; part.SelectionToBeat = 4; part.PasteCommand.Execute(null); });
        // Pasting on beat 4 moves notes two beats of 96 ticks on: 102 + 192 = 294.
        Until(() => part.EditNotes.Any(n => n.Note == 36 && n.PlayPosition == 294));

        Run(() => { part.SelectionFromBeat = 3; part.SelectionToBeat = 4; part.CropCommand.Execute(null); });
        // Cropping to beats 3 and 4 moves them to the start, so notes begin at 0 and none reaches
        // 192, and the part shrinks to one bar.
        Until(() => part.EditNotes.Min(n => n.PlayPosition) == 0 && !part.EditNotes.Any(n => n.PlayPosition >= 192));
        Assert.Equal(1, part.Bars);

        Run(() => part.ReloadCommand.Execute(null));
        // Reload drops every edit and returns to the six saved notes with no unsaved changes.
        Until(() => part.EditNotes.Count == 6 && !part.IsDirty);
    }

    [Fact]
    public void APartPastedOnAPartWithTheSameNotesHoldsEachNoteOnce()
    {
        var editor = Open();
        var track = editor.SelectedTrack;
        Until(() => track.SelectedTrackPart.BeatRows.Count == 3);
        HostPlatform.Execute("click Copy");
        // Every part of the stand-in's tracks starts at bar 0, so part A holds the intro's notes.
        HostPlatform.Execute("click A");
        Until(() => track.SelectedTrackPart == track.TrackParts[1] && track.SelectedTrackPart.BeatRows.Count == 3);
        HostPlatform.Execute("click Paste");
        HostPlatform.Execute("click SaveAllButton");
        Until(() => !track.IsDirty);

        // Pasting the intro onto part A, which already holds those notes, leaves each of the six
        // once rather than doubled.
        Assert.Equal([(36, 0L), (42, 0L), (42, 96L), (38, 192L), (42, 192L), (42, 288L)], Notes(File.ReadAllBytes(Rhythm), 0));
    }

    [Fact]
    public void AFileThatIsNoMidiFileIsReportedAndTheProgramGoesOn()
    {
        var editor = Open();
        var notes = new List<string>();
        ((NotificationService)_services.GetRequiredService<INotificationService>()).NotificationSent += (_, e) => notes.Add(e.Message);
        var file = Path.GetFullPath(Path.Combine(_roland, "..", "notes.mid"));
        // Plain text under a .mid name, so only the content shows it is not MIDI.
        File.WriteAllText(file, "no MIDI");

        HostPlatform.Picks.Enqueue(file);
        HostPlatform.Execute("click ImportMidiButton");

        Until(() => notes.Any(n => n.StartsWith("Not a MIDI file")));
        Assert.Equal(3, editor.Tracks.Count);
        Assert.Contains("HALF TIME", HostPlatform.Show());
    }

    [Fact]
    public void ATrackAndAPartGoOutAsMidiAndComeBackAsANewTrack()
    {
        var editor = Open();
        var folder = Directory.CreateDirectory(Path.Combine(_roland, "..", "midi")).FullName;
        HostPlatform.Picks.Enqueue(folder);
        HostPlatform.Execute("click ExportMidiButton");
        // The file is named after the track, its space turned into an underscore.
        var exported = Path.Combine(folder, "ROCK_BEAT.mid");
        MidiFile midi = null;
        Until(() => Read(exported, out midi));

        // Format 1 at 96 ticks per quarter note, matching the grid's 96 ticks per beat, with 10
        // tracks.
        Assert.Equal(1, midi.FileFormat);
        Assert.Equal(96, midi.DeltaTicksPerQuarterNote);
        Assert.Equal(10, midi.Tracks);
        // A note-on with velocity 0 acts as a note-off in MIDI, so those are left out.
        var ons = midi.Events[0].OfType<NoteOnEvent>().Where(e => e.Velocity > 0).Select(e => (e.NoteNumber, e.AbsoluteTime)).ToList();
        Assert.Equal([(36, 0L), (42, 0L), (42, 96L), (38, 192L), (42, 192L), (42, 288L)], ons);

        HostPlatform.Picks.Enqueue(folder);
        Run(() => editor.ExportMidiPartCommand.Execute(null));
        Until(() => Read(Path.Combine(folder, "ROCK_BEAT_Intro.mid"), out midi));
        Assert.Equal(1, midi.Tracks);

        HostPlatform.Picks.Enqueue(exported);
        HostPlatform.Execute("click ImportMidiButton");
        // Importing the export adds a fourth track on disk whose first six notes match track 0's.
        Until(() => BitConverter.ToInt32(File.ReadAllBytes(Rhythm), 8) == 4 * Slot, 8000);
        Assert.Equal(Notes(File.ReadAllBytes(Rhythm), 0).Take(6), Notes(File.ReadAllBytes(Rhythm), 3).Take(6));
    }

    [Fact]
    public void TrackAndNotePlayOnTheChosenPortAndTheInternalSynthPlaysAPart()
    {
        var editor = Open();
        Run(() => editor.SelectedRhythmMidiDevice = editor.AvailableMidiDevices.First(d => d.Name == "RC-600"));
        var snare = editor.SelectedTrack.SelectedTrackPart.BeatRows.First(r => r.InstrumentNote == 38);
        lock (MidiOutPort.Sent) MidiOutPort.Sent.Clear();
        Run(() => snare.TapCommand.Execute(null));
        Until(() => Sent().Count == 2);
        // Status 0x99 is a note-on and 0x89 a note-off on MIDI channel 10; a tap sends both for
        // the snare at velocity 96.
        Assert.Equal([[0x99, 38, 96], [0x89, 38, 96]], Sent());

        Run(() => snare.Notes.Add(new RcMidiNote(38, 90, 1, 48, 1, 1, 48)));
        lock (MidiOutPort.Sent) MidiOutPort.Sent.Clear();
        HostPlatform.Execute("click PlayButton");
        Until(() => Sent().Count(m => m[0] == 0x89) >= 7);
        // Playback begins with a control change on channel 10 setting controller 7, channel
        // volume, to 90.
        Assert.Equal([0xB9, 7, 90], Sent()[0]);
        Assert.Equal([36, 42, 38, 42, 38, 42, 42], Sent().Where(m => m[0] == 0x99).Select(m => (int)m[1]).Take(7));

        // A fresh editor comes up with the chosen port, so the choice outlives the editor
        // instance.
        var again = new RcRhythmEditor();
        again.EnsureInitialized();
        Assert.Equal("RC-600", again.SelectedRhythmMidiDevice.Name);

        Run(() => editor.SelectedRhythmMidiDevice = editor.AvailableMidiDevices.First(d => d.IsInternal));
        var part = editor.SelectedTrack.SelectedTrackPart;
        Run(() => part.PlayCommand.Execute(null));
        Until(() => part.IsPlaying && part.PlayHeadPosition > 96);
        // A second press of play stops the part.
        Run(() => part.PlayCommand.Execute(null));
        Until(() => !part.IsPlaying);

        Assert.Contains("--- window 2 ---\nContentPage\n  DrumPadPage", HostPlatform.Execute("click DrumPadWindowButton"));

    }

    [Fact]
    public void ThePartsStopAndAChangeOfTrackEndPlaybackOnThePort()
    {
        var editor = Open();
        Run(() => editor.SelectedRhythmMidiDevice = editor.AvailableMidiDevices.First(d => d.Name == "RC-600"));
        var part = editor.SelectedTrack.SelectedTrackPart;
        int NoteOns() => Sent().Count(m => m[0] == 0x99);
        // Two ways to end playback: the part's play pressed again, and a playing track replaced by
        // selecting another.
        foreach (var (play, stop) in new (Action, Action)[] { (() => part.PlayCommand.Execute(null), () => part.PlayCommand.Execute(null)),
                     (() => editor.PlaySelectedTrackCommand.Execute(null), () => editor.SelectedTrack = editor.Tracks[1]) })
        {
            lock (MidiOutPort.Sent) MidiOutPort.Sent.Clear();
            Run(play);
            Until(() => NoteOns() >= 3);
            Run(stop);
            // The note sounding at the stop still ends with its note-off.
            Thread.Sleep(500);
            var sent = NoteOns();
            Thread.Sleep(1500);
            // After the grace period no further note-on may arrive.
            Assert.Equal(sent, NoteOns());
        }
    }

    [Fact]
    public void RhythmFileIsPushedToAndPulledFromTheLooper()
    {
        var editor = Open();
        var mount = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rc600-looper-" + Guid.NewGuid().ToString("N"))).FullName;
        // A tmpfs mounted here serves as the looper's drive for the hardware check; finally
        // unmounts it whatever the outcome.
        Process.Start("mount", $"-t tmpfs -o size=64m tmpfs {mount}")!.WaitForExit();
        try
        {
            var looper = Path.Combine(Rc600Device.Rc600Folder.Create(mount), "DATA", "RHYTHM.RC0");
            HostPlatform.RunOnUi(() => _services.GetRequiredService<IHardwareConnectionService>().CheckForHardwareLooperAsync());
            // CanSync is set on a pool thread before its change reaches the buttons.
            Until(() => HostPlatform.Show().Contains("#SyncPushButton"));
            // The looper's file starts empty so the push shows in its content alone.
            File.WriteAllBytes(looper, []);

            HostPlatform.Execute("click SyncPushButton");
            HostPlatform.Execute("click Yes");
            Until(() => File.ReadAllBytes(looper).SequenceEqual(File.ReadAllBytes(Rhythm)));

            var pulled = File.ReadAllBytes(Rhythm);
            // The copy differs only in the first slot's 12-byte name, which the editor must show
            // after the pull.
            Encoding.ASCII.GetBytes("FROM LOOPER ").CopyTo(pulled, 12);
            File.WriteAllBytes(looper, pulled);
            HostPlatform.Execute("click SyncPullButton");
            HostPlatform.Execute("click Yes");
            Until(() => editor.TrackNames.FirstOrDefault() == "FROM LOOPER");
            Assert.Equal(pulled, File.ReadAllBytes(Rhythm));
        }
        finally
        {
            Process.Start("umount", mount)!.WaitForExit();
        }
    }

    /// <summary>The MIDI file once it is written whole.</summary>
    private static bool Read(string path, out MidiFile midi)
    {
        // With strict checking off, NAudio is lenient about event details; a file still being
        // written throws and counts as not ready.
        try { midi = new MidiFile(path, false); return true; }
        catch (Exception e) when (e is IOException or FormatException) { midi = null; return false; }
    }

    private static List<byte[]> Sent()
    {
        // A snapshot of the raw bytes taken under the same lock the tests use to clear the list.
        lock (MidiOutPort.Sent) return MidiOutPort.Sent.Select(m => m.RawData).ToList();
    }

    private static IEnumerable<Element> Descendants(Element root) =>
        new[] { root }.Concat(((IVisualTreeElement)root).GetVisualChildren().OfType<Element>().SelectMany(Descendants));
}
