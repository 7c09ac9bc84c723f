/*
 * ConnectedFolder lays a looper folder out in a unique temp folder with
 * Rc600Device.Rc600Folder.Create and starts the program. It lets a callback edit the DATA files
 * and then connects through IHardwareConnectionService. As an xUnit class fixture it is shared by
 * every test of a class. As IAsyncLifetime it raises memory 7's B count before connecting. Its
 * static helpers (Fragment, Node, Value and Until) cut text out of XML, find values and poll; all
 * three test files use them. ModelTests checks loading, editing and saving on the shared folder.
 * LooperTests and some model tests build their own folders so their changes stay out of the shared
 * one.
 */
using System.Diagnostics;
using System.Xml.Linq;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>
/// A stand-in looper folder, connected from the program's start through its connection service.
/// Memory 7's B copy carries the higher count, so the loader must take B there.
/// </summary>
public class ConnectedFolder : IAsyncLifetime
{
    public string Roland { get; private set; }
    public string Data => Path.Combine(Roland, "DATA");
    public IServiceProvider Services { get; private set; }
    public IHardwareConnectionService Connection => Services.GetRequiredService<IHardwareConnectionService>();
    public RcDrive Drive => Connection.ConnectedDrive;
    public bool Connected { get; private set; }

    /// <summary>Lays out a folder, lets <paramref name="prepare"/> change its files, then connects.</summary>
    public async Task ConnectAsync(Action<string> prepare = null)
    {
        var window = StartTests.Start();
        Services = window.Handler!.MauiContext!.Services;
        // Create returns the ROLAND path inside the new folder. DATA is taken beneath it.
        Roland = Rc600Device.Rc600Folder.Create(Path.Combine(Path.GetTempPath(), "rc600-model-" + Guid.NewGuid().ToString("N")));
        // The callback runs before the connection, so the program reads the edited files as it
        // loads.
        prepare?.Invoke(Data);
        // The result of the connection is kept, for tests that assert it.
        Connected = await Connection.ConnectAsync(Roland);
    }

    /// <summary>
    /// xUnit calls this only for a fixture instance. Tests that build their own folder call
    /// ConnectAsync instead.
    /// </summary>
    public Task InitializeAsync() => ConnectAsync(data =>
    {
        var b = Path.Combine(data, "MEMORY007B.RC0");
        File.WriteAllText(b, File.ReadAllText(b).Replace("<count>0001</count>", "<count>0005</count>"));
    });

    public Task DisposeAsync() => Task.CompletedTask;

    /// <summary>
    /// Memory numbers are one-based and the collection is zero-based, so Memory(1) is index 0.
    /// </summary>
    public RcFile Memory(int number) => Drive.MemoryCollection[number - 1];

    /// <summary>Selects the memory as the memory list does, and waits until its values stand.</summary>
    public RcFile Select(int number)
    {
        var memory = Memory(number);
        // The selection is made on the UI thread. The wait then covers the value building that the
        // selection starts.
        HostPlatform.RunOnUi(() => { Drive.SelectedMemoryLocation = memory; return Task.CompletedTask; });
        Until(() => memory.IsFullyInitialized);
        return memory;
    }

    /// <summary>
    /// First throws when no value has that parent and name.
    /// </summary>
    public static RcValue Value(RcFile file, string parent, string name) =>
        file.AllValues.First(v => v.ParentNodeName == parent && v.Name == name);

    /// <summary>
    /// The child is cut from inside its parent, so TRACK2's D isn't taken for TRACK1's.
    /// </summary>
    public static string Node(string xml, string parent, string name) =>
        Fragment(Fragment(xml, $"<{parent}>", $"</{parent}>"), $"<{name}>", $"</{name}>");

    public static string Fragment(string xml, string start, string end)
    {
        // When start is missing, i is -1. The Substring call then throws
        // ArgumentOutOfRangeException, which Until counts as not yet. Example: for
        // "<a><b>1</b></a>" with "<b>" and "</b>", i is 3, the end tag is at 7, and the length is
        // 7 + 4 - 3 = 8, giving "<b>1</b>".
        var i = xml.IndexOf(start, StringComparison.Ordinal);
        return xml.Substring(i, xml.IndexOf(end, i, StringComparison.Ordinal) + end.Length - i);
    }

    public static void Until(Func<bool> done, int seconds = 20)
    {
        // A file the program is still writing can't be read yet or reads short: that is "not yet".
        bool Done() { try { return done(); } catch (Exception e) when (e is IOException or ArgumentOutOfRangeException) { return false; } }
        var clock = Stopwatch.StartNew();
        while (!Done() && clock.Elapsed.TotalSeconds < seconds) Thread.Sleep(50);
        // A final check turns a timeout into a failed assertion. The listed exceptions still count
        // as false here.
        Assert.True(Done());
    }
}

public class ModelTests : IClassFixture<ConnectedFolder>
{
    private readonly ConnectedFolder _folder;

    public ModelTests(ConnectedFolder folder) => _folder = folder;

    [Fact]
    public void ConnectLoadsMemoriesSystemAndNotes()
    {
        Assert.True(_folder.Connected);
        // The loaded folder yields 99 memories.
        Assert.Equal(99, _folder.Drive.MemoryCollection.Count);
        Assert.NotNull(_folder.Drive.SystemFile);
        Assert.True(File.Exists(Path.Combine(_folder.Data, "EDITOR.RCE")));
        Assert.Equal("RC-600", _folder.Connection.HardwareName);
        var viewModel = _folder.Services.GetRequiredService<MainViewModel>();
        Assert.True(viewModel.IsConnected);
        // The rhythm file's user tracks become the memories' user rhythm patterns.
        Assert.Equal(["ROCK BEAT", "SHUFFLE", "HALF TIME"], viewModel.UserRhythmPatterns);
        // The A/B rule: the copy with the higher count is the one loaded.
        Assert.EndsWith("MEMORY001A.RC0", _folder.Memory(1).FileName);
        // Memory 7's B copy had its count raised to 0005 by InitializeAsync, so B is loaded there.
        Assert.EndsWith("MEMORY007B.RC0", _folder.Memory(7).FileName);
    }

    [Fact]
    public void SelectingAMemoryBuildsItsSectionGroupsAndValues()
    {
        var memory = _folder.Select(1);

        Assert.Contains(memory.SectionGroups, g => g.Name == "Loop");
        var playLevel = ConnectedFolder.Value(memory, "TRACK1", "D");
        // Track 1's D value is 100 on a range of 0 to 200.
        Assert.Equal((100, 0, 200), (playLevel.Value, playLevel.MinValue, playLevel.MaxValue));
        Assert.Equal(2, memory.WavFiles.Count(w => w.Exists));
    }

    [Fact]
    public void ChangeRenameAndSaveRewriteTheFileAndBumpItsCount()
    {
        // Each test on the shared folder changes a memory of its own (3, 4, 5 or 6), so their
        // edits don't meet.
        var memory = _folder.Select(3);
        HostPlatform.RunOnUi(() =>
        {
            ConnectedFolder.Value(memory, "TRACK1", "D").Value = 150;
            // Past the definition's range: the save clamps it.
            ConnectedFolder.Value(memory, "TRACK2", "D").Value = 250;
            // The name is cut to 12 characters: "A NAME TOO LONG" (15) becomes "A NAME TOO L".
            memory.NewName = "A NAME TOO LONG";
            return memory.Save();
        });

        var xml = File.ReadAllText(memory.FileName);
        // The save writes back to the A file the memory was loaded from.
        Assert.EndsWith("MEMORY003A.RC0", memory.FileName);
        Assert.Equal("<D>150</D>", ConnectedFolder.Node(xml, "TRACK1", "D"));
        Assert.Equal("<D>200</D>", ConnectedFolder.Node(xml, "TRACK2", "D"));
        Assert.Equal("A NAME TOO L", memory.Name);
        Assert.Equal("<count>0003</count>", ConnectedFolder.Fragment(xml, "<count>", "</count>"));
    }

    [Fact]
    public void ChangingAnFxTypeSwapsItsParameterGroup()
    {
        var memory = _folder.Select(6);
        var fxType = memory.AllValues.First(v => v.RootNodeName == "ifx" && v.ParentNodeName == "AA" && v.Name == "C");
        HostPlatform.RunOnUi(() => { fxType.Value = 1; return Task.CompletedTask; });
        // The group swap is polled for, because the new parameter group can appear after the set
        // returns.
        ConnectedFolder.Until(() => fxType.ValueGroup.Values.Any(v => v.ParentNodeName == "AA_REVERSE_REVERB"));

        HostPlatform.RunOnUi(() => { fxType.Value = 0; return Task.CompletedTask; });
        // Setting the type back brings the first group back and removes the second.
        ConnectedFolder.Until(() => fxType.ValueGroup.Values.Any(v => v.ParentNodeName == "AA_LPF"));
        Assert.DoesNotContain(fxType.ValueGroup.Values, v => v.ParentNodeName == "AA_REVERSE_REVERB");
    }

    [Fact]
    public void RevertDropsAChange()
    {
        var memory = _folder.Select(4);
        var before = File.ReadAllText(memory.FileName);
        var playLevel = ConnectedFolder.Value(memory, "TRACK1", "D");
        // This takes the first unticked two-state value on track 1, so one step up must tick it.
        var tick = memory.AllValues.First(v => v.ParentNodeName == "TRACK1" && v.IsCheckable && !v.IsChecked);
        HostPlatform.RunOnUi(() =>
        {
            playLevel.Value = 50;
            // A step on a two-state value moves its tick.
            tick.IndexUpCommand.Execute(null);
            Assert.True(tick.IsChecked);
            Assert.True(memory.IsDirty);
            memory.Revert();
            return Task.CompletedTask;
        });

        Assert.Equal(100, ConnectedFolder.Value(memory, "TRACK1", "D").Value);
        Assert.False(memory.IsDirty);
        // The revert doesn't write, so the file text is unchanged.
        Assert.Equal(before, File.ReadAllText(memory.FileName));
    }

    [Fact]
    public void ANoteLandsInTheEditorFile()
    {
        var memory = _folder.Select(5);
        HostPlatform.RunOnUi(() => { memory.Track1Note = "kick on one"; return Task.CompletedTask; });

        // The note reaches EDITOR.RCE some time after it is set, so it is polled for.
        ConnectedFolder.Until(() => File.ReadAllText(Path.Combine(_folder.Data, "EDITOR.RCE")).Contains("kick on one"));
    }

    [Fact]
    public async Task AnEditorFileWithoutItsLocationsIsWrittenAgainAndTakesNotes()
    {
        // A folder of its own keeps the bare editor file away from the shared fixture.
        var folder = new ConnectedFolder();
        // The editor file holds only an empty editor element, so it has no memory locations for
        // notes to go to.
        await folder.ConnectAsync(data => File.WriteAllText(Path.Combine(data, "EDITOR.RCE"), "<editor></editor>"));
        var memory = folder.Select(5);
        HostPlatform.RunOnUi(() => { memory.Track1Note = "kick on one"; return Task.CompletedTask; });

        ConnectedFolder.Until(() => File.ReadAllText(Path.Combine(folder.Data, "EDITOR.RCE")).Contains("kick on one"));
    }

    [Fact]
    public void ASystemValueIsSaved()
    {
        var system = _folder.Drive.SystemFile;
        HostPlatform.RunOnUi(async () =>
        {
            // The system file's values are built first, so that Value can find SETUP's A.
            await system.BuildStructureAsync();
            ConnectedFolder.Value(system, "SETUP", "A").Value = 5;
            await system.Save();
        });

        // The saved file holds the new value as written.
        Assert.Equal("<A>5</A>", ConnectedFolder.Node(File.ReadAllText(system.FileName), "SETUP", "A"));
    }
}

public class LooperTests
{
    [Fact]
    public async Task TheLooperIsFoundWhenADriveHoldsItsLayout()
    {
        // A fresh folder, connected without changes, holds the connection service that looks for
        // the looper.
        var folder = new ConnectedFolder();
        await folder.ConnectAsync();
        var mount = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rc600-looper-" + Guid.NewGuid().ToString("N"))).FullName;
        // A tmpfs mount gives the looper layout a drive of its own for the check to find.
        Process.Start("mount", $"-t tmpfs -o size=64m tmpfs {mount}")!.WaitForExit();
        try
        {
            var roland = Rc600Device.Rc600Folder.Create(mount);
            await folder.Connection.CheckForHardwareLooperAsync();

            // The found location is the ROLAND path that Create returned on that drive.
            Assert.Equal(roland, folder.Connection.LooperDriveFolderLocation);
            Assert.True(folder.Services.GetRequiredService<MainViewModel>().SyncToLooperDriveAvailable);
        }
        finally
        {
            Process.Start("umount", mount)!.WaitForExit();
        }
        // After the unmount, a second check reports syncing as unavailable.
        await folder.Connection.CheckForHardwareLooperAsync();
        Assert.False(folder.Connection.SyncToLooperDriveAvailable);
    }

    [Fact]
    public async Task ConnectSelectsTheMemoryThatTheSystemFileNamesFromZero()
    {
        var folder = new ConnectedFolder();
        await folder.ConnectAsync(data =>
        {
            // Both system copies are changed, so the one that is loaded holds 4 either way.
            foreach (var system in new[] { "SYSTEM1.RC0", "SYSTEM2.RC0" }.Select(f => Path.Combine(data, f)))
                File.WriteAllText(system, File.ReadAllText(system).Replace("<A>0</A>", "<A>4</A>"));
        });
        // A stored 4 selects memory 5, because the system file counts memories from zero.
        ConnectedFolder.Until(() => folder.Drive.SelectedMemoryLocation == folder.Memory(5));
    }

    [Fact]
    public async Task ADamagedMemoryIsQuarantinedAndHealed()
    {
        var folder = new ConnectedFolder();
        await folder.ConnectAsync(data =>
        {
            var a = Path.Combine(data, "MEMORY005A.RC0");
            // Renaming the closing tag leaves memory 5's A file as XML that can't be parsed.
            File.WriteAllText(a, File.ReadAllText(a).Replace("</database>", "</databas>"));
        });
        var damaged = Path.Combine(folder.Data, "MEMORY005A.RC0");

        // The heal is awaited through the file getting its proper closing tag back.
        ConnectedFolder.Until(() => File.ReadAllText(damaged).Contains("</database>"));
        // Quarantined copies are filtered by the source.txt beside them. Only copies whose
        // source.txt names this run's DATA folder count, and Assert.Single requires exactly one.
        var quarantined = Directory.GetFiles(Path.Combine(LogFolder(), "CorruptFiles"), "MEMORY005A.RC0", SearchOption.AllDirectories)
            .Where(f => File.ReadAllText(Path.Combine(Path.GetDirectoryName(f)!, "source.txt")).Contains(folder.Data));
        Assert.Contains("</databas>", File.ReadAllText(Assert.Single(quarantined)));
    }

    /// <summary>
    /// The log folder comes from a non-public static property read by reflection. The ! operators
    /// assert that the type, the property and the value are there.
    /// </summary>
    private static string LogFolder() =>
        (string)typeof(MainViewModel).Assembly.GetType("RC600_Editor.Services.CommonObjectService")!
            .GetProperty("LogFolderPath", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)!.GetValue(null)!;
}
