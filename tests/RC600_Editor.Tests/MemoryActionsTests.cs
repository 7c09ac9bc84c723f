/*
 * These tests drive the running program through HostPlatform's text commands (click, drag, enter)
 * and check both the screen text it shows and the memory files, WAV folders and EDITOR.RCE on
 * disk. xUnit builds a new instance for each test, so InitializeAsync gives every test its own
 * ConnectedFolder. Before connecting, it copies memory 1's first track-1 WAV into memory 2's
 * track-1 folder, then opens the memory page. WithLooper mounts a tmpfs drive, lays a looper
 * folder out on it and has the connection service look for it. It then hands the looper's ROLAND
 * path to the test and unmounts the drive afterwards.
 */
using System.Diagnostics;
using System.Xml.Linq;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>
/// Reorder, copy and paste, factory reset and delete WAVs and sync with the looper, from the
/// memory page's menu and the system page, each on a fresh stand-in folder whose memories 1 and 2 have WAVs.
/// </summary>
public class MemoryActionsTests : IAsyncLifetime
{
    private readonly ConnectedFolder _folder = new();

    public async Task InitializeAsync()
    {
        // The callback gets the DATA folder, so ".." reaches the ROLAND folder that holds WAVE.
        // The copy runs before the connection, so the program loads memory 2 with a WAV already
        // present.
        await _folder.ConnectAsync(data => CopyTo(Directory.GetFiles(Path.Combine(data, "..", "WAVE", "001_1"))[0], Path.Combine(data, "..", "WAVE", "002_1")));
        var viewModel = _folder.Services.GetRequiredService<MainViewModel>();
        viewModel.NavigateCommand.Execute("MemoryPage");
        // Until polls for up to its default of 20 seconds and fails the test if the page name
        // never appears in the shown text.
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("MemoryPage"));
    }

    public Task DisposeAsync() => Task.CompletedTask;

    /// <summary>
    /// Dialog texts and menu items are looked up through the localization resources, so the tests
    /// match whatever strings the current resources hold.
    /// </summary>
    private static string Text(string key) => LocalizationResourceManager.Instance.GetString(key);

    /// <summary>
    /// CreateDirectory makes the target folder when it is missing and returns it, and the final
    /// true overwrites a file of the same name.
    /// </summary>
    private static void CopyTo(string file, string folder) =>
        File.Copy(file, Path.Combine(Directory.CreateDirectory(folder).FullName, Path.GetFileName(file)), true);

    /// <summary>
    /// Joins a file name onto the connected folder's DATA path. The tests use it to read memory and
    /// editor files back after an action.
    /// </summary>
    private string Data(string file) => Path.Combine(_folder.Data, file);

    /// <summary>The WAVs of a memory's track folder in the given ROLAND folder.</summary>
    private string[] Wavs(int memory, int track, string roland = null) =>
        Directory.GetFiles(Path.Combine(roland ?? _folder.Roland, "WAVE", $"{memory:000}_{track}"), "*.WAV");

    /// <summary>The memory's name as the file holds it: a character code a child of NAME.</summary>
    private static string Name(string file) =>
        string.Concat(XElement.Parse(ConnectedFolder.Fragment(File.ReadAllText(file), "<NAME>", "</NAME>")).Elements().Select(e => (char)int.Parse(e.Value))).Trim();

    /// <summary>The mem tag of the memory's A file, which holds its id.</summary>
    private string Mem(int memory) => ConnectedFolder.Fragment(File.ReadAllText(Data($"MEMORY{memory:000}A.RC0")), "<mem ", ">");

    /// <summary>
    /// RunOnUi takes a Task-returning function, so this wraps a plain action to change view-model
    /// state on the UI thread.
    /// </summary>
    private static void Run(Action action) => HostPlatform.RunOnUi(() => { action(); return Task.CompletedTask; });

    /// <summary>Chooses the item of the memory list's menu, as the host's user does.</summary>
    private static void Menu(string key) => HostPlatform.Execute($"click {Text(key)}");

    /// <summary>Waits for the dialog that shows the message and clicks its button.</summary>
    private static void Answer(string message, string button)
    {
        // The dialog gets up to 5 seconds to show. Its button is then clicked by its visible text.
        ConnectedFolder.Until(() => HostPlatform.Show().Contains(message), 5);
        HostPlatform.Execute($"click {button}");
    }

    /// <summary>Runs the job with a stand-in looper on a drive of its own, as the program finds one.</summary>
    private void WithLooper(Action<string> job, params (int Memory, int Track)[] wavs)
    {
        // A Guid in "N" format (32 hex digits) gives every call its own mount folder, so looper
        // drives never collide.
        var mount = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rc600-looper-" + Guid.NewGuid().ToString("N"))).FullName;
        // WaitForExit makes sure the tmpfs is mounted before the looper layout is written onto it.
        // Running mount needs the rights to mount.
        Process.Start("mount", $"-t tmpfs -o size=64m tmpfs {mount}")!.WaitForExit();
        try
        {
            // Create returns the ROLAND path of the looper layout. The wavs pairs name the memory
            // and track folders that get a WAV, for example (2, 3) in the sync test.
            var looper = Rc600Device.Rc600Folder.Create(mount, "RC-600", wavs);
            // The check runs after the layout exists, so the connection service sees the new drive
            // before the job starts syncing.
            HostPlatform.RunOnUi(() => _folder.Connection.CheckForHardwareLooperAsync());
            job(looper);
        }
        finally
        {
            // This sits in finally so the tmpfs is unmounted even when the job's assertions throw.
            Process.Start("umount", mount)!.WaitForExit();
        }
    }

    [Fact]
    public void ADropAsksBeforeALargeMoveThenRenumbersFilesWavsAndNotes_AShiftMovesOneWithoutAsking()
    {
        var first = _folder.Select(1);
        var wav = File.ReadAllBytes(Wavs(1, 1)[0]);
        Run(() => first.Track1Note = "moves along");

        // Dropping memory 1 onto 3 touches three positions. The count formatted into the question
        // is therefore 3.
        HostPlatform.Execute("drag MEMORY001 onto MEMORY003");
        Answer(string.Format(Text("REORDER_MEMORIES_TEXT1"), 3), "No");
        // Answering No leaves the order alone, and none of the later dialogs appear.
        Assert.Same(first, _folder.Memory(1));
        Assert.DoesNotContain(Text("REORDER_MEMORIES_TITLE3"), HostPlatform.Show());

        HostPlatform.Execute("drag MEMORY001 onto MEMORY003");
        // After Yes, two further dialogs follow, and each must be acknowledged before the move
        // completes.
        Answer(string.Format(Text("REORDER_MEMORIES_TEXT1"), 3), "Yes");
        Answer(Text("REORDER_MEMORIES_TEXT2"), "OK");
        Answer(string.Format(Text("REORDER_MEMORIES_TEXT3"), 3), "OK");
        Assert.DoesNotContain("--- over it ---", HostPlatform.Show());
        Assert.Same(first, _folder.Memory(3));
        // The moved memory takes position 3. Its file name, its memory name and its zero-based id
        // 2 all follow it.
        Assert.Equal(("MEMORY003", "MEMORY03", 2), (Path.GetFileName(first.FileName)[..9], first.MemoryName, first.MemoryId));
        // The memories between shift up by one. The old memory 2 now sits at position 1 with id 0
        // and keeps its own name.
        Assert.Equal(("<mem id=\"0\">", "MEMORY002"), (Mem(1), Name(Data("MEMORY001A.RC0"))));
        Assert.Equal(("<mem id=\"2\">", "MEMORY001"), (Mem(3), Name(Data("MEMORY003A.RC0"))));
        Assert.Equal(wav, File.ReadAllBytes(Wavs(3, 1).Single()));
        // Position 1 now holds the old memory 2, whose WAV InitializeAsync copied from memory 1,
        // so the bytes match too.
        Assert.Equal(wav, File.ReadAllBytes(Wavs(1, 1).Single()));
        // Position 2 now holds the old memory 3, which had no WAV.
        Assert.Empty(Wavs(2, 1));
        // The track note set before the drop moves to the MEMORY03 section of the editor file
        // along with its memory.
        Assert.Contains("moves along", ConnectedFolder.Fragment(File.ReadAllText(Data("EDITOR.RCE")), "<MEMORY03>", "</MEMORY03>"));

        // Shift up asks nothing, so no Answer follows. It moves the memory at position 3 (first)
        // to 2 and pushes the old memory 3 back down.
        Menu("MEMORYEDITOR_MENU_SHIFT_UP");
        // The wait needs both the collection order and the zero-based id to be updated.
        ConnectedFolder.Until(() => _folder.Memory(2) == first && first.MemoryId == 1);
        Assert.Equal("MEMORY001", Name(Data("MEMORY002A.RC0")));
        Assert.Equal(wav, File.ReadAllBytes(Wavs(2, 1).Single()));
        Assert.Empty(Wavs(3, 1));
    }

    [Fact]
    public void CopyPutsTheTickedMemoriesOnTheClipboardAndPasteReplacesMemoriesAndWavsFromTheSelectedOn()
    {
        // The selected memory's row is ticked; memory 2's row is ticked by its box.
        HostPlatform.Execute("click MEMORY001");
        HostPlatform.Execute("click selectedCheckBox 2");
        // The copy covers both the selected row and the ticked row. The clipboard then holds their
        // A file paths, joined by a newline.
        Menu("MEMORYEDITOR_MENU_COPY_LOCATION");
        // RunOnUi passes back the task's result, so the clipboard text is read on the UI thread.
        Assert.Equal(Data("MEMORY001A.RC0") + "\n" + Data("MEMORY002A.RC0"), HostPlatform.RunOnUi(() => Clipboard.Default.GetTextAsync()));

        _folder.Select(5);
        // The paste starts at the selected memory 5, so the two copied memories land on 5 and 6.
        Menu("MEMORYEDITOR_MENU_PASTE_LOCATION");
        Answer("Insert these 2 memory locations starting at MEMORY05", "yes");
        // The WAVs are copied after the memory files.
        ConnectedFolder.Until(() => Name(Data("MEMORY006A.RC0")) == "MEMORY002" && Wavs(6, 1).Length == 1
            && File.ReadAllBytes(Wavs(6, 1)[0]).SequenceEqual(File.ReadAllBytes(Wavs(2, 1)[0])));
        // Position 5 takes memory 1's name. Position 6 took memory 2's name and its id becomes the
        // zero-based 5.
        Assert.Equal("MEMORY001", Name(Data("MEMORY005A.RC0")));
        Assert.Equal("<mem id=\"5\">", Mem(6));
        // Memory 1's track-2 WAV is copied into the track-2 folder of position 5.
        Assert.Equal(File.ReadAllBytes(Wavs(1, 2)[0]), File.ReadAllBytes(Wavs(5, 2).Single()));
    }

    [Fact]
    public void FactoryResetWritesTheFactoryMemoryAndDeleteRemovesTheWavsAfterAsking()
    {
        _folder.Select(1);
        Menu("MEMORYEDITOR_MENU_FACTORY_RESET");
        // The reset leaves no WAVs in either track folder of memory 1.
        ConnectedFolder.Until(() => Wavs(1, 1).Length == 0 && Wavs(1, 2).Length == 0);
        // The factory memory under the memory's own count and reset name.
        var reset = File.ReadAllText(Data("MEMORY001A.RC0"));
        // The factory memory is the embedded resource whose name ends in ".600MEMORY.RC0". Single
        // fails the test if none or several match.
        var factory = new StreamReader(typeof(RcFile).Assembly.GetManifestResourceStream(typeof(RcFile).Assembly.GetManifestResourceNames().Single(n => n.EndsWith(".600MEMORY.RC0")))!).ReadToEnd();
        Assert.Equal("Memory01", Name(Data("MEMORY001A.RC0")));
        // The expected text is the factory memory with the reset file's NAME block swapped in and
        // its count raised from 0001 to 0002. Any other difference fails.
        Assert.Equal(factory.Replace(ConnectedFolder.Fragment(factory, "<NAME>", "</NAME>"), ConnectedFolder.Fragment(reset, "<NAME>", "</NAME>"))
            .Replace("<count>0001</count>", "<count>0002</count>"), reset);

        _folder.Select(2);
        // Memory 2 has the WAV that InitializeAsync copied. Deleting it needs a Yes to the
        // confirmation.
        Menu("MEMORYEDITOR_MENU_DELETE_ALL_WAVS");
        Answer(Text("MEMORYEDITOR_MENU_DELETE_ALL_WAVS_DIALOG"), "Yes");
        ConnectedFolder.Until(() => Wavs(2, 1).Length == 0);
    }

    [Fact]
    public void AnEditedMemoryIsSavedAndPushed_ItsNoteShowsItsText_ViewingAMemoryChangesNoValue()
    {
        WithLooper(looper =>
        {
            var first = _folder.Select(1);
            HostPlatform.Execute("enter memoryNotes a song note");
            HostPlatform.Execute("enter memoryName NEW NAME");
            // Typing the note and name makes the memory dirty. The wait below ends once the save
            // has cleared that state.
            HostPlatform.Execute("click saveButton");
            ConnectedFolder.Until(() => !first.IsDirty);
            // A value's change reaches the values that follow it a second later.
            Thread.Sleep(1500);
            Menu("MEMORYEDITOR_MENU_SYNC_PUSH");
            // The push is complete once the looper's DATA copy of the memory file reads the same
            // as the local file.
            ConnectedFolder.Until(() => File.ReadAllText(Path.Combine(looper, "DATA", Path.GetFileName(first.FileName))) == File.ReadAllText(first.FileName));
            Assert.Contains("Entry #noteEditor Text=\"a song note\"", HostPlatform.Show());

            // Memory 3 has no edits, so browsing its groups and sections, and clicking the
            // task-mode box twice, must leave it clean.
            var third = _folder.Select(3);
            foreach (var line in new[] { "enter sectionGroupPicker Loop", "enter sectionPicker Track 3", "enter sectionGroupPicker Mixer", "enter sectionGroupPicker Memory", "click taskModeCheck", "click taskModeCheck" })
                HostPlatform.Execute(line);
            Assert.False(third.IsDirty);
            // The save button stays disabled because nothing changed.
            Assert.Contains("Button #saveButton Text=\"Save\" [disabled]", HostPlatform.Show());
        });
    }

    [Fact]
    public void SyncPushesAndPullsMemoriesAndTheSystemFileWithTheLooper_NotAMemoryWithUnsavedChanges()
    {
        // The looper's memory 2 has a WAV on track 3 alone, its memory 1 none.
        WithLooper(looper =>
        {
            // Builds paths into the looper's DATA folder.
            string Looper(string file) => Path.Combine(looper, "DATA", file);

            // A marker text in the looper's memory 3 shows whether a push overwrote it.
            File.WriteAllText(Looper("MEMORY003A.RC0"), "the looper's");
            var third = _folder.Select(3);
            Run(() => ConnectedFolder.Value(third, "TRACK1", "D").Value = 50);
            Menu("MEMORYEDITOR_MENU_SYNC_PUSH");
            // Memory 3 has an unsaved change, so the push is refused and the looper's file keeps
            // the marker.
            Answer("Please save first, then sync", "ok");
            Assert.Equal("the looper's", File.ReadAllText(Looper("MEMORY003A.RC0")));

            // A __TEMPSP.BIN file is placed in the looper's WAVE/TEMP folder. The assertion below
            // checks that a push removes it.
            var temp = Path.Combine(Directory.CreateDirectory(Path.Combine(looper, "WAVE", "TEMP")).FullName, "__TEMPSP.BIN");
            File.WriteAllText(temp, "");
            _folder.Select(1);
            Menu("MEMORYEDITOR_MENU_SYNC_PUSH");
            // The push is awaited through memory 1's track-2 WAV showing up on the looper. Its
            // track-1 WAV and both A and B files are compared after that.
            ConnectedFolder.Until(() => Wavs(1, 2, looper).Length == 1);
            Assert.Equal(File.ReadAllBytes(Wavs(1, 1)[0]), File.ReadAllBytes(Wavs(1, 1, looper).Single()));
            Assert.Equal(File.ReadAllText(Data("MEMORY001B.RC0")), File.ReadAllText(Looper("MEMORY001B.RC0")));
            Assert.Equal(File.ReadAllText(Data("MEMORY001A.RC0")), File.ReadAllText(Looper("MEMORY001A.RC0")));
            Assert.False(File.Exists(temp));

            _folder.Select(2);
            // This pause before the pull matches the one in the pulled-name test, which lets the
            // freshly selected memory finish reading its file.
            Thread.Sleep(1000);
            Menu("MEMORYEDITOR_MENU_SYNC_PULL");
            // The looper's memory 2 has a WAV only on track 3. After the pull the local track-3
            // folder has one and the track-1 WAV copied in InitializeAsync is gone.
            ConnectedFolder.Until(() => Wavs(2, 3).Length == 1);
            Assert.Empty(Wavs(2, 1));
            Assert.Equal(File.ReadAllText(Looper("MEMORY002A.RC0")), File.ReadAllText(Data("MEMORY002A.RC0")));

            _folder.Services.GetRequiredService<MainViewModel>().NavigateCommand.Execute("SystemPage");
            ConnectedFolder.Until(() => HostPlatform.Show().Contains("SystemPage"));
            // The looper's SYSTEM1 gets a marker. After the push, both system files on the looper
            // must match the local ones.
            File.WriteAllText(Looper("SYSTEM1.RC0"), "the looper's");
            HostPlatform.Execute("click syncPushButton");
            ConnectedFolder.Until(() => new[] { "SYSTEM1.RC0", "SYSTEM2.RC0" }.All(f => File.ReadAllText(Looper(f)) == File.ReadAllText(Data(f))));
            // The looper's SYSTEM2 gets a raised count before the pull. The pull is done once the
            // local SYSTEM2 holds that text and the drive's system file is the SYSTEM2 copy.
            var pulled = File.ReadAllText(Data("SYSTEM2.RC0")).Replace("<count>0001</count>", "<count>0003</count>");
            File.WriteAllText(Looper("SYSTEM2.RC0"), pulled);
            HostPlatform.Execute("click syncPullButton");
            ConnectedFolder.Until(() => File.ReadAllText(Data("SYSTEM2.RC0")) == pulled && _folder.Drive.SystemFile.FileName == Data("SYSTEM2.RC0"));
        }, (2, 3));
    }

    [Fact]
    public void APulledMemoryShowsTheLoopersNameAndKeepsItThroughASave()
    {
        WithLooper(looper =>
        {
            // The looper's memory 3 is named LEMORY003.
            foreach (var file in new[] { "MEMORY003A.RC0", "MEMORY003B.RC0" }.Select(f => Path.Combine(looper, "DATA", f)))
                File.WriteAllText(file, File.ReadAllText(file).Replace("<A>77</A>", "<A>76</A>"));
            var third = _folder.Select(3);
            // A memory's first build goes on reading its file on pool threads a moment longer.
            Thread.Sleep(1000);
            Menu("MEMORYEDITOR_MENU_SYNC_PULL");
            ConnectedFolder.Until(() => HostPlatform.Show() is var screen && screen.Contains("Entry #memoryName Text=\"LEMORY003\"") && screen.Contains("Label Text=\"LEMORY003\""));
            // A changed value gives the save something to write, so the pulled name has to survive
            // a real rewrite of the file.
            Run(() => ConnectedFolder.Value(third, "TRACK1", "D").Value = 50);
            HostPlatform.Execute("click saveButton");
            ConnectedFolder.Until(() => !third.IsDirty);
            Assert.Equal("LEMORY003", Name(third.FileName));

            // A pull of a memory the looper lacks stops and logs why.
            File.Delete(Path.Combine(looper, "DATA", "MEMORY003A.RC0"));
            Menu("MEMORYEDITOR_MENU_SYNC_PULL");
            // The log file is named after today's date in yyyyMMdd form, inside the view model's
            // log folder.
            var log = Path.Combine(_folder.Services.GetRequiredService<MainViewModel>().LogFolderPath, $"Log - {DateTime.Now:yyyyMMdd}.log");
            ConnectedFolder.Until(() => File.ReadAllText(log).Contains("Error during sync pull from looper: Could not find file"));
            Assert.Equal("LEMORY003", Name(third.FileName));
        });
    }

    [Fact]
    public void APulledSystemFileShowsItsValuesOnTheSystemPage()
    {
        WithLooper(looper =>
        {
            // The looper's SETUP A, which the page shows as its memory, is 9.
            foreach (var file in new[] { "SYSTEM1.RC0", "SYSTEM2.RC0" }.Select(f => Path.Combine(looper, "DATA", f)))
                File.WriteAllText(file, File.ReadAllText(file).Replace("<A>0</A>", "<A>9</A>"));
            _folder.Services.GetRequiredService<MainViewModel>().NavigateCommand.Execute("SystemPage");
            ConnectedFolder.Until(() => HostPlatform.Show().Contains("SystemPage"));
            HostPlatform.Execute("click syncPullButton");
            // The picker shows 10 for a stored 9, because it counts memories from one.
            ConnectedFolder.Until(() => HostPlatform.Show() is var screen && screen.Contains("SystemPage") && screen.Contains("Picker #comboEditor SelectedItem=\"10\""));
        });
    }
}
