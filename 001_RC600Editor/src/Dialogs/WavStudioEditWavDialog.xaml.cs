using RC600_Editor.Classes;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using System.IO;
using System.Windows.Input;
using WinRT.Interop;

namespace RC600_Editor.Dialogs;

public partial class WavStudioEditWavDialog : SfPopup
{
    private readonly MainViewModel? _vm;
    private Brush _backgroundBrush;
    private bool _result;
    private SfButton _acceptButton;
    private SfButton _declineButton;
    private double _acceptButtonStrokeThickness;
    private double _declineButtonStrokeThickness;
    private Microsoft.UI.Xaml.Window _nativeWindow;


    public WavStudioEditWavDialog()
	{
		InitializeComponent();

        _vm = CommonObjectService.ViewModel;
        BindingContext = _vm;

        // Without a view model, the header, message and background brush are left unset. The
        // footer buttons are still configured.
        if (_vm != null)
        {
            _backgroundBrush = _vm.BackgroundBrush;

            ShowHeader = true;
            HeaderTitle = "Restore";

            Message = "Choose the location and restore options...";

         }

        ShowFooter = true;
        DeclineButtonText = "Cancel";
        AcceptButtonText = "Restore";

        // Subscribe to events
        Opened += Prompt_Opened;

        AcceptCommand = new Command(() =>
        {
            Result = true;
            // Options are copied before closing. Closing raises the IsOpen change that detaches
            // the key handler, and callers read Options once the popup is closed.
            GetOptionValues();
            IsOpen = false;
        },
        () => true);

        DeclineCommand = new Command(() =>
        {
            Result = false;
            IsOpen = false;
        },
        () => true);
    }

    public Brush BackgroundBrush
    
    {
        get => _backgroundBrush;
        set
        {
            _backgroundBrush = value;
            OnPropertyChanged();
        }
    }

    private bool _connectToTarget = true;
    public bool ConnectToTarget
    {
        get => _connectToTarget;
        set
        {
            _connectToTarget = value;
            OnPropertyChanged();
        }
    }

    private bool _includeEditorNotesFile = true;
    public bool IncludeEditorNotesFile
    {
        get => _includeEditorNotesFile;
        set
        {
            _includeEditorNotesFile = value;
            OnPropertyChanged();
        }
    }

    private bool _includeLocationFiles = true;
    public bool IncludeLocationFiles
    {
        get => _includeLocationFiles;
        set
        {
            _includeLocationFiles = value;
            OnPropertyChanged();
        }
    }

    private bool _includeRhythmFile = true;
    public bool IncludeRhythmFile
    {
        get => _includeRhythmFile;
        set
        {
            _includeRhythmFile = value;
            OnPropertyChanged();
        }
    }

    private bool _includeSystemFile = true;
    public bool IncludeSystemFile
    {
        get => _includeSystemFile;
        set
        {
            _includeSystemFile = value;
            OnPropertyChanged();
        }
    }

    private bool _includeWavFiles = true;
    public bool IncludeWavFiles
    {
        get => _includeWavFiles;
        set
        {
            _includeWavFiles = value;
            OnPropertyChanged();
        }
    }

    private RestoreOptions _options = new RestoreOptions();
    public RestoreOptions Options
    {
        get => _options;
        set
        {
            _options = value;
            OnPropertyChanged();
        }
    }

    public bool Result
    {
        get => _result;
        set
        {
            _result = value;
            OnPropertyChanged();
        }
    }

    private bool _showAcceptButton = true;
    public bool ShowAcceptButton
    {
        get => _showAcceptButton;
        set
        {
            _showAcceptButton = value;
            OnPropertyChanged();
        }
    }

    private bool _showDeclineButton = true;
    public bool ShowDeclineButton
    {
        get => _showDeclineButton;
        set
        {
            _showDeclineButton = value;
            OnPropertyChanged();
        }
    }

    private bool _showMessage = true;
    public bool ShowMessage
    {
        get => _showMessage;
        set
        {
            _showMessage = value;
            OnPropertyChanged();
        }
    }

    private string _sourceFolder = string.Empty;
    public string SourceFolder
    {
        get => _sourceFolder;
        set
        {
            _sourceFolder = value;
            // The check runs before the change notification, so ShowAcceptButton is already
            // current when bindings react to SourceFolder.
            CheckDirectories();
            OnPropertyChanged();
        }
    }

    private string _targetFolder = string.Empty;
    public string TargetFolder
    {
        get => _targetFolder;
        set
        {
            _targetFolder = value;
            CheckDirectories();
            OnPropertyChanged();
        }
    }

    private string _targetLocations = string.Empty;
    public string TargetLocations
    {
        get => _targetLocations;
        set
        {
            _targetLocations = value;
            OnPropertyChanged();
        }
    }

    public double AcceptButtonStrokeThickness
    {
        get => _acceptButtonStrokeThickness;
        set
        {
            _acceptButtonStrokeThickness = value;
            OnPropertyChanged(nameof(AcceptButtonStrokeThickness));
        }
    }

    public double DeclineButtonStrokeThickness
    {
        get => _declineButtonStrokeThickness;
        set
        {
            _declineButtonStrokeThickness = value;
            OnPropertyChanged(nameof(DeclineButtonStrokeThickness));
        }
    }


    private void CheckDirectories()
    {
        // A path must be non-blank and longer than five characters before the disk is checked.
        // Either folder failing that hides Restore. Existence is checked only when a folder is
        // assigned, so a folder removed later is not noticed.
        if (!string.IsNullOrWhiteSpace(_sourceFolder) && _sourceFolder.Length > 5 &&
            !string.IsNullOrWhiteSpace(_targetFolder) && _targetFolder.Length > 5)
        {
            ShowAcceptButton = Directory.Exists(_sourceFolder) && Directory.Exists(_targetFolder);
        }
        else
        {
            ShowAcceptButton = false;
        }
    }

    private void GetOptionValues()
    {
        // The Options setter accepts null, so the instance is rebuilt before copying.
        _options ??= new RestoreOptions();

        _options.SourceFolder = SourceFolder;
        _options.TargetFolder = TargetFolder;
        _options.TargetLocations = TargetLocations;
        _options.IncludeRhythmFile = IncludeRhythmFile;
        _options.IncludeEditorNotesFile = IncludeEditorNotesFile;
        _options.IncludeSystemFile = IncludeSystemFile;
        _options.IncludeLocationFiles = IncludeLocationFiles;
        _options.IncludeWavFiles = IncludeWavFiles;
        _options.ConnectToTarget = ConnectToTarget;
    }

    private async void OnFolderBrowseClicked(object sender, EventArgs e)
    {
        string pickedFolder = await DialogService.PickFolder(null);

        // A cancelled or empty pick leaves the current source folder and Restore's visibility
        // unchanged.
        if (!string.IsNullOrWhiteSpace(pickedFolder))
        {
            SourceFolder = pickedFolder;
        }
    }

    private async void OnFolderBrowseTargetClicked(object sender, EventArgs e)
    {
        string pickedFolder = await DialogService.PickFolder(null);

        if (!string.IsNullOrWhiteSpace(pickedFolder))
        {
            TargetFolder = pickedFolder;
        }
    }




    private void Prompt_Opened(object sender, EventArgs e)
	{
		// The handler removes itself, so it runs only on the first open of this instance.
		Opened -= Prompt_Opened; // Unsubscribe after the dialog is displayed
	}

    private void AcceptButton_Loaded(object sender, EventArgs e)
    {
        _acceptButton = sender as SfButton;

        // Disable the system focus visuals
        if (_acceptButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement nativeElement)
        {
            nativeElement.UseSystemFocusVisuals = false;
        }
    }

    private void DeclineButton_Loaded(object sender, EventArgs e)
    {
        _declineButton = sender as SfButton;
        // Focus starts on Cancel, so an immediate Enter or Space declines rather than restores.
        _declineButton?.Focus();


        // Disable the system focus visuals
        if (_declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement nativeElement)
        {
            nativeElement.UseSystemFocusVisuals = false;
        }
    }

    // Attach/detach the native Window.Content.KeyDown handler as the popup
    // opens and closes.
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // IsOpen drives the hook. Each open attaches the window key handler and each close
        // detaches it.
        if (propertyName == nameof(IsOpen))
        {
            if (IsOpen)
                AttachWindowKeyHandler();
            else
                DetachWindowKeyHandler();
        }
    }

    private void AttachWindowKeyHandler()
    {
        // Only the first application window is hooked. It is kept in _nativeWindow so the detach
        // unhooks the same Content even if the window list changes.
        var maui = Application.Current?.Windows;
        Microsoft.UI.Xaml.Window window = null;
        if (maui != null && maui.Count > 0)
            window = maui[0].Handler?.PlatformView as Microsoft.UI.Xaml.Window;

        if (window != null)
        {
            _nativeWindow = window;
            window.Content.KeyDown += OnWindowKeyDown;
        }
    }

    private void DetachWindowKeyHandler()
    {
        if (_nativeWindow != null)
        {
            _nativeWindow.Content.KeyDown -= OnWindowKeyDown;
            _nativeWindow = null;
        }
    }

    /// <summary>
    /// Enter and Space are marked handled whichever control has focus, so handlers after this one
    /// never see them while the dialog is open. With neither footer button focused they do nothing.
    /// </summary>
    private void OnWindowKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        if (e.Key == Windows.System.VirtualKey.Enter || e.Key == Windows.System.VirtualKey.Space)
        {
            // Enter/Space on whichever footer button currently has focus.
            if (_declineButton?.IsFocused == true)
            {
                if (DeclineCommand?.CanExecute(null) == true)
                    DeclineCommand.Execute(null);
            }
            else if (_acceptButton?.IsFocused == true)
            {
                if (AcceptCommand?.CanExecute(null) == true)
                    AcceptCommand.Execute(null);
            }
            e.Handled = true;
        }
        else if (e.Key == Windows.System.VirtualKey.Escape)
        {
            // With the always-true can-execute delegates set in the constructor, Escape always
            // declines. Accept is reached only if DeclineCommand is replaced with one that
            // refuses.
            if (DeclineCommand?.CanExecute(null) == true)
                DeclineCommand.Execute(null);
            else if (AcceptCommand?.CanExecute(null) == true)
                AcceptCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Key == Windows.System.VirtualKey.Tab
                 && ShowDeclineButton && ShowAcceptButton)
        {
            // Swap focus between the footer buttons.
            if (_acceptButton?.IsFocused == true)
                _declineButton?.Focus();
            else
                _acceptButton?.Focus();
            e.Handled = true;
        }
    }


    private void AcceptButton_Focused(object sender, FocusEventArgs e)
    {
        // A thickness of 3 marks focus and 0 removes it. These values feed the bindings that
        // replace the system focus visuals.
        AcceptButtonStrokeThickness = 3;
    }

    private void AcceptButton_Unfocused(object sender, FocusEventArgs e)
    {
        AcceptButtonStrokeThickness = 0;
    }

    private void DeclineButton_Focused(object sender, FocusEventArgs e)
    {
        DeclineButtonStrokeThickness = 3;
    }

    private void DeclineButton_Unfocused(object sender, FocusEventArgs e)
    {
        DeclineButtonStrokeThickness = 0;
    }
}
