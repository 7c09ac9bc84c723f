using CommunityToolkit.Mvvm.Input;
using RC600_Editor.Classes;
using RC600_Editor.Dialogs;
using RC600_Editor.Services;

namespace RC600_Editor.ViewModels;

/// <summary>
/// The home page's user files (the DATA and WAVE folders): back up, load a backup, sync to the
/// looper, reload. With Bypass chosen, a load restores the whole backup without asking; with
/// Master chosen, a sync makes the looper's user files a copy of the connected folder's.
/// </summary>
public partial class MainViewModel
{
    /// <summary>Copies the connected folder's DATA and WAVE into a folder the user picks.</summary>
    [RelayCommand]
    private async Task BackupUserFiles()
    {
        var folder = await DialogService.PickFolder();
        if (string.IsNullOrEmpty(folder)) return;
        await CopyUserFilesAsync(ConnectedDrive.RootFolderPath, folder, false, "ALERT_BACKUP01_TEXT");
    }

    /// <summary>
    /// Restores a picked backup into the connected folder: what the restore dialog chose, then
    /// connects to the target when asked; with Bypass all of it, without the dialog (Reload reads it).
    /// </summary>
    [RelayCommand]
    private async Task LoadUserFiles()
    {
        var backup = await DialogService.PickFolder();
        if (string.IsNullOrEmpty(backup)) return;
        var dialog = new RestoreDialog { SourceFolder = backup, TargetFolder = ConnectedDrive.RootFolderPath };
        if (BypassIsTrue)
            dialog.IncludeLocationFiles = dialog.IncludeWavFiles = dialog.IncludeSystemFile = dialog.IncludeRhythmFile =
                dialog.IncludeEditorNotesFile = true;
        else
        {
            var accepted = false;
            dialog.AcceptCommand = new Command(() => { accepted = true; dialog.IsOpen = false; });
            dialog.DeclineCommand = new Command(() => dialog.IsOpen = false);
            await DialogService.ShowPopupAsync(dialog);
            if (!accepted) return;
        }

        var options = new RestoreOptions
        {
            SourceFolder = dialog.SourceFolder,
            TargetFolder = dialog.TargetFolder,
            TargetLocations = dialog.TargetLocations,
            IncludeLocationFiles = dialog.IncludeLocationFiles,
            IncludeWavFiles = dialog.IncludeWavFiles,
            IncludeSystemFile = dialog.IncludeSystemFile,
            IncludeRhythmFile = dialog.IncludeRhythmFile,
            IncludeEditorNotesFile = dialog.IncludeEditorNotesFile,
            ConnectToTarget = dialog.ConnectToTarget,
        };
        options.ValidatePaths();
        if (options.LastErrorMessage != null)
        {
            SendNotificationMessage(NotifyMessageLevel.Error, options.LastErrorMessage);
            return;
        }

        if (await RunCopyAsync(() => Restore(options), "ALERT_RESTORE02_TEXT") && options.ConnectToTarget)
            await ConnectAsync(options.TargetFolder);
    }

    /// <summary>
    /// Copies the connected folder's user files to the looper the connection service found: all of
    /// DATA and WAVE with Master, else the system file and the memories (the sync push).
    /// </summary>
    [RelayCommand]
    private async Task SyncUserFiles()
    {
        await _hardwareConnectionService.CheckForHardwareLooperAsync();
        if (!SyncToLooperDriveAvailable) return;
        if (MasterIsTrue) await CopyUserFilesAsync(ConnectedDrive.RootFolderPath, LooperDriveFolderLocation, true, null);
        else await _hardwareConnectionService.SyncToLooperAsync();
    }

    /// <summary>Connects to the connected folder again, so its files are read anew.</summary>
    [RelayCommand]
    private Task ReloadUserFiles() => _hardwareConnectionService.ConnectAsync(ConnectedDrive.RootFolderPath);

    /// <summary>
    /// Copies the source's DATA and WAVE into the target; replace removes the target's first, else a
    /// file the target already holds is overwritten.
    /// </summary>
    private Task<bool> CopyUserFilesAsync(string source, string target, bool replace, string doneKey) => RunCopyAsync(() =>
    {
        foreach (var folder in new[] { "DATA", "WAVE" })
            CommonObjectService.CopyDirectory(Path.Combine(source, folder), Path.Combine(target, folder), true, replace);
    }, doneKey);

    /// <summary>Copies off the UI thread; says when it is done (the text of doneKey) or why it failed.</summary>
    private async Task<bool> RunCopyAsync(Action copy, string doneKey)
    {
        try
        {
            await Task.Run(copy);
            if (doneKey != null) SendNotificationMessage(NotifyMessageLevel.Information, LocalizationResourceManager.Instance.GetString(doneKey));
            return true;
        }
        catch (Exception ex)
        {
            SendNotificationMessage(NotifyMessageLevel.Error, ex.Message, ex);
            return false;
        }
    }

    /// <summary>
    /// Copies what the options include, as ValidatePaths resolved it: the target locations' memory
    /// files and WAV folders (a folder the backup lacks is removed), the system, rhythm and notes files.
    /// </summary>
    private static void Restore(RestoreOptions options)
    {
        if (options.IncludeLocationFiles)
            foreach (var file in options.TargetMemoryFiles)
                File.Copy(Path.Combine(options.SourceDataFolder, file), Path.Combine(options.TargetDataFolder, file), true);
        if (options.IncludeWavFiles)
            foreach (var folder in options.TargetWavFolders)
            {
                var source = Path.Combine(options.SourceWaveFolder, folder);
                var target = Path.Combine(options.TargetWaveFolder, folder);
                if (Directory.Exists(source)) CommonObjectService.CopyDirectory(source, target, true, true);
                else if (Directory.Exists(target)) Directory.Delete(target, true);
            }
        if (options.IncludeSystemFile)
        {
            File.Copy(options.SourceSystemFile1, options.TargetSystemFile1, true);
            File.Copy(options.SourceSystemFile2, options.TargetSystemFile2, true);
        }
        if (options.IncludeRhythmFile) File.Copy(options.SourceRhythmFile, options.TargetRhythmFile, true);
        if (options.IncludeEditorNotesFile) File.Copy(options.SourceEditorFile, options.TargetEditorFile, true);
    }
}
