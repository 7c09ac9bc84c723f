using System.Diagnostics;
using CommunityToolkit.Mvvm.Input;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Tests;

/// <summary>The home page's user files: back up, load (restore), sync to the looper, reload.</summary>
public class BackupTests
{
    /// <summary>
    /// Set by HomeAsync, which each test awaits first; xUnit builds a new instance for every test,
    /// so no test sees another's folder.
    /// </summary>
    private ConnectedFolder _folder;
    private MainViewModel _viewModel;

    /// <summary>Connects a stand-in folder and shows the home page.</summary>
    private async Task HomeAsync()
    {
        _folder = new ConnectedFolder();
        await _folder.ConnectAsync();
        _viewModel = _folder.Services.GetRequiredService<MainViewModel>();
        _viewModel.NavigateCommand.Execute("HomePage");
        // Clicks made before the backup button is rendered would find nothing, so setup waits for
        // it.
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("#backupUserFilesButton"));
    }

    /// <summary>Clicks the home page's button and waits until its command has run.</summary>
    private void Run(string button, IAsyncRelayCommand command, params string[] dialog)
    {
        // The click starts the async command; any folder it asks for must already be queued in
        // HostPlatform.Picks.
        HostPlatform.Execute("click " + button);
        foreach (var line in dialog)
        {
            // Each line waits until the restore options dialog is on screen, since it opens only
            // after the folder pick; with no lines, no dialog is awaited.
            ConnectedFolder.Until(() => HostPlatform.Show().Contains("#includeLocationFiles"));
            HostPlatform.Execute(line);
        }
        // Returns once the command's IsRunning drops, so the asserts see the files it wrote.
        ConnectedFolder.Until(() => !command.IsRunning);
    }

    /// <summary>
    /// Number 1 reads DATA/MEMORY001A.RC0 under root, since the number is padded to three digits.
    /// </summary>
    private string Memory(string root, int number) => File.ReadAllText(Path.Combine(root, "DATA", $"MEMORY{number:000}A.RC0"));

    private static string NewFolder(string name) => Directory.CreateTempSubdirectory(name).FullName;

    [Fact]
    public async Task ABackupIsWrittenAndItsChosenLocationsLoadedBackOverAChangedCopy()
    {
        await HomeAsync();
        var backup = NewFolder("rc600-backup");
        HostPlatform.Picks.Enqueue(backup);
        Run("backupUserFilesButton", _viewModel.BackupUserFilesCommand);
        Assert.Equal(Memory(_folder.Roland, 1), Memory(backup, 1));
        Assert.True(File.Exists(Path.Combine(backup, "WAVE", "001_1", "001_1.WAV")));

        // The copy changes memories 1 and 2 and loses memory 1's WAVs; location 1's memory files and WAVs are restored.
        foreach (var file in new[] { "MEMORY001A.RC0", "MEMORY002A.RC0" }.Select(f => Path.Combine(_folder.Data, f)))
            File.WriteAllText(file, File.ReadAllText(file).Replace("<A>1200</A>", "<A>955</A>"));
        Directory.Delete(Path.Combine(_folder.Roland, "WAVE", "001_1"), true);
        var drive = _folder.Drive;
        HostPlatform.Picks.Enqueue(backup);
        // Restricts the restore to location 1, takes its memory files and WAVs, connects to the
        // target afterwards, then confirms.
        Run("loadUserFilesButton", _viewModel.LoadUserFilesCommand,
            "enter targetLocations 1", "click includeLocationFiles", "click includeWavFiles", "click connectToTarget", "click RESTORE");

        // Memory 1 is back to the backup's text while memory 2 keeps its edited A value, as only
        // location 1 was targeted.
        Assert.Equal(Memory(backup, 1), Memory(_folder.Roland, 1));
        Assert.Contains("<A>955</A>", Memory(_folder.Roland, 2));
        Assert.True(File.Exists(Path.Combine(_folder.Roland, "WAVE", "001_1", "001_1.WAV")));
        // Connecting after the restore leaves a new drive object in place of the old one, with the
        // connection up.
        Assert.NotSame(drive, _folder.Drive);
        Assert.True(_folder.Connection.IsConnected);

        // A second backup into the same folder takes the changed memory over the first.
        _viewModel.NavigateCommand.Execute("HomePage");
        ConnectedFolder.Until(() => HostPlatform.Show().Contains("#backupUserFilesButton"));
        HostPlatform.Picks.Enqueue(backup);
        Run("backupUserFilesButton", _viewModel.BackupUserFilesCommand);
        Assert.Contains("<A>955</A>", Memory(backup, 2));
    }

    [Fact]
    public async Task AFolderThatIsNoBackupIsNotRestored()
    {
        await HomeAsync();
        HostPlatform.Picks.Enqueue(NewFolder("rc600-nobackup"));
        // A new empty folder has no DATA directory, so the restore stops with this notification.
        Run("loadUserFilesButton", _viewModel.LoadUserFilesCommand, "click includeLocationFiles", "click RESTORE");
        Assert.Equal("Cannot find the DATA directory in the source folder!", _viewModel.NotificationMessage);
    }

    [Fact]
    public async Task BypassLoadsAWholeBackupWithoutAskingAndReloadConnectsAgain()
    {
        await HomeAsync();
        var backup = Rc600Device.Rc600Folder.Create(NewFolder("rc600-backup"), "RC-600", (2, 1));
        // This click stores the bypass_desty preference, after which loading takes the whole
        // backup without the options dialog, so Run gets no dialog lines.
        HostPlatform.Execute("click loadUserFiles1");
        Assert.True(Preferences.Default.Get("bypass_desty", false));
        HostPlatform.Picks.Enqueue(backup);
        Run("loadUserFilesButton", _viewModel.LoadUserFilesCommand);
        Assert.True(File.Exists(Path.Combine(_folder.Roland, "WAVE", "002_1", "002_1.WAV")));
        // Memory 1's track 1 folder is gone, so the load replaced the connected WAVE files instead
        // of adding to them.
        Assert.False(Directory.Exists(Path.Combine(_folder.Roland, "WAVE", "001_1")));

        var drive = _folder.Drive;
        Run("reloadUserFilesButton", _viewModel.ReloadUserFilesCommand);
        Assert.NotSame(drive, _folder.Drive);
        Assert.True(_folder.Connection.IsConnected);
    }

    [Fact]
    public async Task SyncWithMasterMakesTheLoopersUserFilesACopyOfTheConnectedFolders()
    {
        await HomeAsync();
        var mount = NewFolder("rc600-looper");
        // A 128 MB tmpfs is mounted on the new folder to hold the looper; mount needs the rights
        // to run, and the finally block unmounts it even when an assert fails.
        Process.Start("mount", $"-t tmpfs -o size=128m tmpfs {mount}")!.WaitForExit();
        try
        {
            var looper = Path.Combine(mount, "ROLAND");
            // A WAV that the connected folder lacks, placed to check that the sync removes it.
            var stray = Path.Combine(Directory.CreateDirectory(Path.Combine(looper, "WAVE", "099_1")).FullName, "099_1.WAV");
            File.WriteAllText(stray, "");
            Directory.CreateDirectory(Path.Combine(looper, "DATA"));
            HostPlatform.Execute("click backupUserFiles1");
            Assert.True(Preferences.Default.Get("Mas_desty", false));
            Run("syncUserFilesButton", _viewModel.SyncUserFilesCommand);

            Assert.Equal(Memory(_folder.Roland, 1), Memory(looper, 1));
            Assert.True(File.Exists(Path.Combine(looper, "WAVE", "001_1", "001_1.WAV")));
            // The stray WAV is gone, so the looper ends as a copy of the connected folder, not a
            // merge.
            Assert.False(File.Exists(stray));
        }
        finally
        {
            Process.Start("umount", mount)!.WaitForExit();
        }
    }
}
