using RC600_Editor.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.Views;

/// <summary>The track WAVs of a memory and their actions, in the audio manager and the task view.</summary>
public partial class WavContentView : ContentView
{
    public WavContentView() => InitializeComponent();

    /// <summary>The track of the row the button sits in.</summary>
    private static WavFile Track(object sender) => (WavFile)((BindableObject)sender).BindingContext;

    private static Task<bool> Confirm(string title, string text) => CommonObjectService.ViewModel.DisplayAlert(
        LocalizationResourceManager.Instance.GetString(title), LocalizationResourceManager.Instance.GetString(text),
        LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO"));

    /// <summary>Puts a picked WAV, MP3 or M4A into the track; a WAV the track has is replaced once confirmed.</summary>
    private async void OnImportClicked(object sender, EventArgs e)
    {
        var track = Track(sender);
        var fileName = await CommonObjectService.GetService<IDialogService>().ShowWavFilePickerAsync();
        if (fileName == null || (track.Exists && !await Confirm("AUDIOMANAGER_BUTTON_IMPORT_TOOLTIP", "ALERT_WAV_IMPORT_TEXT"))) return;
        await track.RcFile.UpdateWavFile(track, fileName);
    }

    private async void OnDeleteClicked(object sender, EventArgs e)
    {
        var track = Track(sender);
        if (await Confirm("ALERT_WAV_DELETE_TITLE", "ALERT_WAV_DELETE_TEXT")) RcFile.DeleteWav(track);
    }

    /// <summary>Mixes the memory's tracks into one WAV and imports that into this track.</summary>
    private async void OnBounceClicked(object sender, EventArgs e)
    {
        var track = Track(sender);
        if (!await Confirm("ALERT_WAV_BOUNCE_TITLE", "ALERT_WAV_BOUNCE_TEXT")) return;
        var bounced = Path.Combine(FileSystem.CacheDirectory, Path.GetFileName(track.DirectoryName) + ".WAV");
        WavHelper.CombineWavFiles(track.RcFile.WavFiles.ToList(), bounced);
        if (WavHelper.LastException != null)
            track.RcFile.SendNotificationMessage(NotifyMessageLevel.Error, WavHelper.LastException.Message, WavHelper.LastException);
        else
            await track.RcFile.UpdateWavFile(track, bounced);
        File.Delete(bounced);
    }

    /// <summary>Opens the track's WAV in the editor the platform has for WAV files.</summary>
    private void OnEditClicked(object sender, EventArgs e)
    {
        var track = Track(sender);
#if WINDOWS
        new ExternalEditorLauncher().LaunchExternalEditor(track.FileLocation, string.Empty);
#else
        _ = Launcher.OpenAsync(new OpenFileRequest(track.Name, new ReadOnlyFile(track.FileLocation)));
#endif
    }
}
