using System.Globalization;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using RC600_Editor.Classes;
using RC600_Editor.Dialogs;
using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.ViewModels;

public partial class MainViewModel
{
    private readonly IHardwareConnectionService _hardwareConnectionService;
    private readonly INotificationService _notificationService;
    private readonly ILicensingService _licensingService;
    private readonly IDialogService _dialogService;
    private WavStudio _wavStudio;

    public MainViewModel(IHardwareConnectionService hardwareConnectionService, INotificationService notificationService,
        ILicensingService licensingService, IDialogService dialogService)
    {
        _hardwareConnectionService = hardwareConnectionService;
        _notificationService = notificationService;
        _licensingService = licensingService;
        _dialogService = dialogService;
        // The connection service's state is the view model's: its changes are passed on.
        _hardwareConnectionService.PropertyChanged += (_, e) =>
        {
            OnPropertyChanged(e.PropertyName);
            if (e.PropertyName == nameof(IHardwareConnectionService.HardwareName)) HardwareName = _hardwareConnectionService.HardwareName;
            if (e.PropertyName == nameof(IHardwareConnectionService.HardwareRevision)) HardwareRevision = _hardwareConnectionService.HardwareRevision;
        };
        _notificationService.NotificationSent += (_, e) => NotificationMessage = e.Message;
        // The model's files and drive send their messages through the messenger; they reach the user as the others do.
        WeakReferenceMessenger.Default.Register<NotificationMessage>(this, (_, m) =>
            _notificationService.SendNotificationMessage(m.Value.NotifyMessageLevel, m.Value.Message, m.Value.Exception));
        // The mixer task view shows the memory selected.
        WeakReferenceMessenger.Default.Register<SelectedMemoryLocationChangedMessage>(this, (_, m) => TaskMixerViewModel.Memory = TaskCommonViewModel.Memory = m.Value.Location);
        // Demo mode follows the licence: the views are told, and so is the user while it lasts.
        _licensingService.LicenseChanged += (_, _) =>
        {
            OnPropertyChanged(nameof(IsDemoMode));
            if (IsDemoMode) _notificationService.SendDemoNotificationMessage("Saving changes");
        };
        LocalizationResourceManager.Instance.SetCulture(LanguageCulture);
    }

    [ObservableProperty]
    private bool _showActivityIndicator;

    [ObservableProperty]
    private string _notificationMessage;

    [ObservableProperty]
    private string _logStreamText;

    [ObservableProperty]
    private string _hardwareName;

    [ObservableProperty]
    private string _hardwareRevision;

    [ObservableProperty]
    private string _activeTaskName;

    [ObservableProperty]
    private Exception _lastException;

    [ObservableProperty]
    private MemoryManagerSettings _memoryManagerSettings = new();

    [ObservableProperty]
    private RcRhythmEditor _rhythmEditor;

    [ObservableProperty]
    private List<string> _userRhythmPatterns = new();

    /// <summary>The folder that holds the set lists' folders: the location last connected.</summary>
    [ObservableProperty]
    private string _setListDriveLocation;

    public WavStudio WavStudio
    {
        get => _wavStudio ??= new WavStudio();
        set => SetProperty(ref _wavStudio, value);
    }

    public bool IsConnected => _hardwareConnectionService.IsConnected;
    public bool SyncToLooperDriveAvailable => _hardwareConnectionService.SyncToLooperDriveAvailable;
    public string LooperDriveFolderLocation => _hardwareConnectionService.LooperDriveFolderLocation;
    public bool IsDemoMode => _licensingService.IsDemoMode;

    // Settings, kept in Preferences under their own names.
    public bool OnConnectPerformIntegrityChecks { get => GetSetting(true); set => SetSetting(value); }
    public bool OnConnectOpenLooperLastActive { get => GetSetting(true); set => SetSetting(value); }
    public bool OnConnectOpenEditorLastActive { get => GetSetting(false); set => SetSetting(value); }
    public bool LoggingEnabled { get => GetSetting(true); set => SetSetting(value); }
    public bool IsTaskView { get => GetSetting(false); set => SetSetting(value); }
    public bool SyncLocationSections { get => GetSetting(false); set => SetSetting(value); }
    public bool HasAssociatedEditorWav { get => GetSetting(false); set => SetSetting(value); }
    public bool DocumentBasketOnly { get => GetSetting(false); set => SetSetting(value); }
    public string SavedBasketValues { get => GetSetting(string.Empty); set => SetSetting(value); }

    /// <summary>The theme switch: dark when set, else light; the app's theme follows it at once.</summary>
    public bool ToggleTheme
    {
        get => GetSetting(false);
        set
        {
            SetSetting(value);
            ApplyTheme();
        }
    }

    /// <summary>Makes the stored theme the app's.</summary>
    public void ApplyTheme() => Application.Current.UserAppTheme = ToggleTheme ? AppTheme.Dark : AppTheme.Light;

    /// <summary>The language of the texts, a culture name ("" for the system's); the texts switch with it.</summary>
    public string Language
    {
        get => GetSetting(string.Empty);
        set
        {
            SetSetting(value);
            LocalizationResourceManager.Instance.SetCulture(LanguageCulture);
        }
    }

    private CultureInfo LanguageCulture => string.IsNullOrEmpty(Language) ? CultureInfo.CurrentCulture : new CultureInfo(Language);

    private static T GetSetting<T>(T defaultValue, [CallerMemberName] string key = "") => Preferences.Default.Get(key, defaultValue);

    private void SetSetting<T>(T value, [CallerMemberName] string key = "")
    {
        Preferences.Default.Set(key, value);
        OnPropertyChanged(key);
    }

    public static Task RunOnUiAsync(Action action) => CommonObjectService.RunOnUiAsync(action);

    public void SendNotificationMessage(NotifyMessageLevel level, string message, Exception exception = null) =>
        _notificationService.SendNotificationMessage(level, message, exception);

    public Task DisplayAlert(string title, string message, string cancel) => _dialogService.DisplayAlert(title, message, cancel);

    public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
        _dialogService.DisplayAlert(title, message, accept, cancel);

    public Task NavigateAsync(string route) => CommonObjectService.GetService<INavigationService>().NavigateToAsync(route);

    /// <summary>
    /// After a save: the saved copy's count becomes one more than the higher count of the A/B
    /// pair, so that the loader, which takes the copy with the higher count, reads it next time.
    /// </summary>
    public void UpdateSaveCount(RcFile rcFile)
    {
        var xml = File.ReadAllText(rcFile.FileName);
        var pair = rcFile.FileName == rcFile.FileNameA ? rcFile.FileNameB : rcFile.FileNameA;
        var count = XmlHelper.GetFragment(xml, "<count>", "</count>");
        var next = Math.Max(ReadCount(count), File.Exists(pair) ? ReadCount(XmlHelper.GetFragment(File.ReadAllText(pair), "<count>", "</count>")) : 0) + 1;
        File.WriteAllText(rcFile.FileName, string.IsNullOrEmpty(count)
            ? xml + $"<count>{next:X4}</count>"
            : xml.Replace(count, $"<count>{next:X4}</count>"));
    }

    private static int ReadCount(string fragment) =>
        int.TryParse(fragment.Replace("<count>", "").Replace("</count>", ""), NumberStyles.HexNumber, null, out var count) ? count : 0;

    /// <summary>The set manager's ten set lists, each kept in a folder of the connected location.</summary>
    private readonly RcSetList[] _setLists = Enumerable.Range(1, 10).Select(n => new RcSetList(n)).ToArray();
    public RcSetList SetList1 => _setLists[0];
    public RcSetList SetList2 => _setLists[1];
    public RcSetList SetList3 => _setLists[2];
    public RcSetList SetList4 => _setLists[3];
    public RcSetList SetList5 => _setLists[4];
    public RcSetList SetList6 => _setLists[5];
    public RcSetList SetList7 => _setLists[6];
    public RcSetList SetList8 => _setLists[7];
    public RcSetList SetList9 => _setLists[8];
    public RcSetList SetList10 => _setLists[9];

    public void UpdateSetListConnectedDrive(string location)
    {
        SetListDriveLocation = location;
        foreach (var setList in _setLists) setList.Load(location);
    }

    /// <summary>The comma-separated entries of a saved list, trimmed, the empty ones left out.</summary>
    public List<string> SplitCsv(string csv) =>
        (csv ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    /// <summary>Puts a value in the memory manager's basket, once.</summary>
    public void AddBasketValue(RcValue rcValue)
    {
        if (MemoryManagerSettings.BasketValues.Any(b => b.Key == rcValue.Key)) return;
        rcValue.IsBasketValue = true;
        MemoryManagerSettings.BasketValues.Add(new RcBasketValue(rcValue));
    }

    /// <summary>
    /// Asks the BPM of a WAV: the picker offers its suggestions and a tempo of one's own; null when
    /// it is cancelled.
    /// </summary>
    public async Task<BpmInfo> GetBpmInfo(WavInfo wavInfo, string title, double tempo, int beatsInBar)
    {
        var popup = new BpmPickerDialog
        {
            HeaderTitle = title,
            Tempo = tempo,
            BindingContext = wavInfo,
            MemoryTimeSignature = new TimeSignature(beatsInBar, 4)
        };
        await DialogService.ShowPopupAsync(popup);
        var manualBpm = popup.ManualBpm;
        if (Convert.ToInt32(manualBpm) == -1) return null;
        if (popup.SelectedItem is BpmInfo selected)
        {
            wavInfo.BpmInfo = selected;
            if (Math.Round(selected.Bpm, 1) == Math.Round(manualBpm, 1) || manualBpm is < 40 or > 300) return selected;
        }
        if (manualBpm is >= 40 and <= 300) wavInfo.SetManualBpm(manualBpm, beatsInBar);
        return wavInfo.BpmInfo;
    }

    /// <summary>Writes the compare workbook of the memories gathered on the connected drive, off the UI thread.</summary>
    public Task GenerateCompareDocumentAsync() => Task.Run(new DocumentGenerator().GenerateCompareDocument);
}
