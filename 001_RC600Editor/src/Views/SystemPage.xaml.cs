using RC600_Editor.Services;

namespace RC600_Editor.Views;

/// <summary>The system file's settings: its section groups and values, save and revert.</summary>
public partial class SystemPage : ContentView
{
    public SystemPage() => InitializeComponent();

    // The system file is synced with the looper that the connection service found.
    private async void OnSyncPullClicked(object sender, EventArgs e) => await CommonObjectService.ConnectedDrive.SystemFile.SyncPull();
    private async void OnSyncPushClicked(object sender, EventArgs e) => await CommonObjectService.ConnectedDrive.SystemFile.SyncPush();
}
