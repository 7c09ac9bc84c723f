using RC600_Editor.Classes;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using System.IO;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using RC600_Editor.Converters;
using Color = Microsoft.Maui.Graphics.Color;
using System.Windows.Input;
#if WINDOWS
using WinRT.Interop;
#endif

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
#if WINDOWS
    private Microsoft.UI.Xaml.Window _nativeWindow;
#endif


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

#if WINDOWS
        // Disable the system focus visuals
        if (_acceptButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement nativeElement)
        {
            nativeElement.UseSystemFocusVisuals = false;
        }
#endif
    }

    private void DeclineButton_Loaded(object sender, EventArgs e)
    {
        _declineButton = sender as SfButton;
        // Focus starts on Cancel, so an immediate Enter or Space declines rather than restores.
        _declineButton?.Focus();


#if WINDOWS
        // Disable the system focus visuals
        if (_declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement nativeElement)
        {
            nativeElement.UseSystemFocusVisuals = false;
        }
#endif
    }

#if WINDOWS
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
#endif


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

    /// <summary>
    /// Resource styles are added before the templates are assigned, since the templates refer
    /// to them by key.
    /// </summary>
    private void InitializeComponent()
    {
        SetDynamicResource(StyleProperty, "PopupStyle");
        MinimumWidthRequest = 600;
        HeightRequest = 472;
        FooterHeight = 60;

        Resources.Add("tintConverter", new TintColourToBrushConverter());

        var declineButtonStyle = new Style(typeof(SfButton));
        declineButtonStyle.Setters.Add(new Setter { Property = IsVisibleProperty, Value = new Binding(nameof(ShowDeclineButton), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding(nameof(DeclineButtonText), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CommandProperty, Value = new Binding(nameof(DeclineCommand), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        declineButtonStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 40d });
        declineButtonStyle.Setters.Add(new Setter { Property = MinimumWidthRequestProperty, Value = 126d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStateGroups() });
        Resources.Add("DeclineButtonStyle", declineButtonStyle);

        var acceptButtonStyle = new Style(typeof(SfButton));
        acceptButtonStyle.Setters.Add(new Setter { Property = IsVisibleProperty, Value = new Binding(nameof(ShowAcceptButton), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding(nameof(AcceptButtonText), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CommandProperty, Value = new Binding(nameof(AcceptCommand), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        acceptButtonStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 40d });
        acceptButtonStyle.Setters.Add(new Setter { Property = MinimumWidthRequestProperty, Value = 126d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new Microsoft.Maui.Controls.Internals.DynamicResource("BackgroundBrush") });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStateGroups() });
        Resources.Add("AcceptButtonStyle", acceptButtonStyle);

        var contentLabelStyle = new Style(typeof(Label));
        contentLabelStyle.Setters.Add(new Setter { Property = IsVisibleProperty, Value = new Binding(nameof(ShowMessage), source: this) });
        contentLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb("#49454E") });
        contentLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
        contentLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
        contentLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.24 });
        Resources.Add("PopupContentLabelStyle", contentLabelStyle);

        var headerLabelStyle = new Style(typeof(Label));
        headerLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb("#1C1B1F") });
        headerLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
        headerLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 24d });
        headerLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.15 });
        Resources.Add("PopupHeaderLabelStyle", headerLabelStyle);

        var helpLabelStyle = new Style(typeof(Label));
        helpLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromArgb("#49454E") });
        helpLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Roboto-Regular" });
        helpLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
        helpLabelStyle.Setters.Add(new Setter { Property = Label.CharacterSpacingProperty, Value = 0.24 });
        Resources.Add("HelpLabelStyle", helpLabelStyle);

        var checkStyle = new Style(typeof(SfCheckBox));
        checkStyle.Setters.Add(new Setter { Property = SfCheckBox.TickColorProperty, Value = Colors.GhostWhite });
        checkStyle.Setters.Add(new Setter { Property = SfCheckBox.CheckedColorProperty, Value = FindStaticResource("Primary") });
        checkStyle.Setters.Add(new Setter { Property = SfCheckBox.UncheckedColorProperty, Value = FindStaticResource("Primary") });
        checkStyle.Setters.Add(new Setter { Property = SfCheckBox.StrokeThicknessProperty, Value = 1d });
        checkStyle.Setters.Add(new Setter { Property = SfCheckBox.CornerRadiusProperty, Value = new CornerRadius(5) });
        checkStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
        checkStyle.Setters.Add(new Setter { Property = SfCheckBox.FlowDirectionProperty, Value = FlowDirection.RightToLeft });
        Resources.Add("CheckStyle", checkStyle);

        ContentTemplate = new DataTemplate(LoadContentTemplate);
        FooterTemplate = CreateFooterTemplate();
    }

    /// <summary>
    /// Called once per button style, so each style gets its own group list instead of sharing
    /// one instance.
    /// </summary>
    VisualStateGroupList CreateButtonStateGroups()
    {
        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });
        commonStates.States.Add(new VisualState { Name = "PointerOver" });

        // Only this state sets colours and stroke; the other three states carry no setters.
        var hovered = new VisualState { Name = "Hovered" };
        hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
        hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = FindStaticResource("PrimaryDark") });
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 2d });
        commonStates.States.Add(hovered);

        var groups = new VisualStateGroupList();
        groups.Add(commonStates);
        return groups;
    }

    /// <summary>
    /// The content: the header title above the message.
    /// </summary>
    private object LoadContentTemplate()
    {
        var headerLabel = new Label
        {
            Style = FindStyle("PopupHeaderLabelStyle"),
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.WordWrap
        };
        // The source is the dialog itself, so the text follows HeaderTitle whatever the
        // BindingContext is.
        headerLabel.SetBinding(Label.TextProperty, new Binding("HeaderTitle", source: this));

        var messageLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            Style = FindStyle("PopupContentLabelStyle"),
            HorizontalTextAlignment = TextAlignment.Center,
            LineHeight = 1.2
        };
        Grid.SetRow(messageLabel, 0);
        messageLabel.SetBinding(Label.TextProperty, new Binding("Message", source: this));

        return new VerticalStackLayout
        {
            Children =
            {
                headerLabel,
                messageLabel
            }
        };
    }

    /// <summary>
    /// Looks in the popup's own resources first, then the application's. Returns null when the key
    /// is absent or the value isn't a Style, so the label keeps its default look.
    /// </summary>
    private Style? FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var local))
            return local as Style;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var global))
            return global as Style;
        return null;
    }

    /// <summary>
    /// Builds the button bar with the accept and decline buttons.
    /// </summary>
    private DataTemplate CreateFooterTemplate()
    {
        // The factory runs once per footer the popup creates, so each run builds fresh buttons and
        // subscribes the handlers again on those new instances.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                Padding = new Thickness(0)
            };
            // A missing key yields null, which leaves the background unset instead of throwing.
            grid.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

            var buttonStack = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 6,
                Padding = new Thickness(0)
            };

            var acceptButton = new SfButton();
            // Bindings use this dialog as source, so the footer follows the dialog's own
            // properties rather than whatever binding context the popup gives the template.
            acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAcceptButton", source: this));
            acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
            acceptButton.SetBinding(SfButton.TextProperty, new Binding("AcceptButtonText", source: this));
            acceptButton.SetBinding(SfButton.CommandProperty, new Binding("AcceptCommand", source: this));
            acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("AcceptButtonStrokeThickness", source: this));
            acceptButton.Loaded += AcceptButton_Loaded;
            acceptButton.Focused += AcceptButton_Focused;
            acceptButton.Unfocused += AcceptButton_Unfocused;
            buttonStack.Children.Add(acceptButton);

            var declineButton = new SfButton();
            declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeclineButton", source: this));
            // Style is set before Text, Command and StrokeThickness bindings only by order here;
            // bound values take precedence over style setters either way.
            declineButton.SetValue(VisualElement.StyleProperty, FindStaticResource("DeclineButtonStyle"));
            declineButton.SetBinding(SfButton.TextProperty, new Binding("DeclineButtonText", source: this));
            declineButton.SetBinding(SfButton.CommandProperty, new Binding("DeclineCommand", source: this));
            declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding("DeclineButtonStrokeThickness", source: this));
            declineButton.Loaded += DeclineButton_Loaded;
            declineButton.Focused += DeclineButton_Focused;
            declineButton.Unfocused += DeclineButton_Unfocused;
            buttonStack.Children.Add(declineButton);

            grid.Children.Add(buttonStack);
            return grid;
        });
    }

    /// <summary>
    /// Looks up a resource in the dialog's resources, then in the application's.
    /// </summary>
    private object? FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        // The null-conditional compare treats a missing application as not found.
        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value;

        return null;
    }
}
