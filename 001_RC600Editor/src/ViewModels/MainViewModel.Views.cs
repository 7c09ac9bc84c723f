using System.ComponentModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using RC600_Editor.Classes;
using RC600_Editor.Dialogs;
using RC600_Editor.Services;

namespace RC600_Editor.ViewModels;

/// <summary>
/// The members the views bind and call: navigation, the connected folder, the home page's state.
/// </summary>
public partial class MainViewModel
{
    [ObservableProperty]
    private bool _isBusy;

    [ObservableProperty]
    private Color _grayColor;

    [ObservableProperty]
    private bool _masterIsTrue;

    [ObservableProperty]
    private bool _bypassIsTrue;

    /// <summary>The mixer task view's values of the selected memory.</summary>
    [ObservableProperty]
    private TaskMixerViewModel _taskMixerViewModel = new();

    /// <summary>The common task view's values of the selected memory.</summary>
    [ObservableProperty]
    private TaskCommonViewModel _taskCommonViewModel = new();

    public bool UseProView { get => GetSetting(false); set => SetSetting(value); }
    public bool UseEditView { get => GetSetting(false); set => SetSetting(value); }

    public RcDrive ConnectedDrive => _hardwareConnectionService.ConnectedDrive;
    public bool DriveIsConnected => IsConnected;
    public string LogFolderPath => CommonObjectService.LogFolderPath;

    /// <summary>Raised when the connected drive or the hardware found changes.</summary>
    public PropertyChangedEventHandler RcPropertyChanged { get; set; }

    public event EventHandler NotificationClosed;

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName is nameof(ConnectedDrive) or nameof(IsConnected) or nameof(HardwareName))
        {
            if (e.PropertyName == nameof(IsConnected)) OnPropertyChanged(nameof(DriveIsConnected));
            RcPropertyChanged?.Invoke(this, e);
        }
    }

    /// <summary>Shows the view of a route (the home buttons, the tiles).</summary>
    [RelayCommand]
    private Task Navigate(string route) => NavigateAsync(route);

    /// <summary>Shows a view by its type; its route is the type's name.</summary>
    [RelayCommand]
    private Task NavigateToView(Type viewType) => NavigateAsync(viewType.Name);

    /// <summary>Closes the notification shown.</summary>
    [RelayCommand]
    private void CloseNotification()
    {
        NotificationMessage = null;
        NotificationClosed?.Invoke(this, EventArgs.Empty);
    }

    public void SaveDefault(string key, object value)
    {
        if (value is bool b) Preferences.Default.Set(key, b);
        else Preferences.Default.Set(key, value?.ToString());
    }

    /// <summary>Asks for a folder that holds the looper's files and connects to it.</summary>
    [RelayCommand]
    private async Task BrowseForFolder()
    {
        var location = await DialogService.PickFolder();
        if (!string.IsNullOrEmpty(location)) await ConnectAsync(location);
    }

    /// <summary>Connects to a location chosen from the connection history.</summary>
    [RelayCommand]
    private async Task SelectFromHistory()
    {
        var dialog = new ConnectionHistoryDialog();
        await DialogService.ShowPopupAsync(dialog);
        if (!string.IsNullOrEmpty(dialog.Result)) await ConnectAsync(dialog.Result);
    }

    /// <summary>Connects; a location that loads goes first in the history and its memories show.</summary>
    public async Task ConnectAsync(string location)
    {
        if (!await _hardwareConnectionService.ConnectAsync(location)) return;
        ConnectionHistory.Remove(location);
        ConnectionHistory.Insert(0, location);
        await NavigateAsync("MemoryPage");
    }
}
