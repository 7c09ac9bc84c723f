using Microsoft.Maui.Controls;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using RC600_Editor.Behaviors;
using RC600_Editor.Converters;
using Syncfusion.Maui.Core;
#if WINDOWS
using WinFlow = Windows.System.VirtualKey;
#endif

namespace RC600_Editor.Dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConnectionHistoryDialog : SfPopup
{
    private MainViewModel _vm;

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

    private Brush _backgroundBrush;
    public Brush BackgroundBrush
    {
        get { return _backgroundBrush; }
        set
        {
            _backgroundBrush = value;
            OnPropertyChanged();
        }
    }

    private string _result;
    public string Result 
    { 
        get => _result;
        set
        {
            _result = value;
            OnPropertyChanged();
        }
    }

    private double _declineButtonStrokeThickness;
    public double DeclineButtonStrokeThickness 
    { 
        get => _declineButtonStrokeThickness;
        set
        {
            _declineButtonStrokeThickness = value;
            OnPropertyChanged();
        }
    }

    private SfButton _declineButton;

#if WINDOWS
    // WinUI-side window reference for native keyboard handling
    private Microsoft.UI.Xaml.Window? _nativeWindow;
#endif

    public ConnectionHistoryDialog()
    {
        InitializeResources();
        InitializeComponent();

        if (_vm == null) _vm = CommonObjectService.ViewModel;
        BindingContext = _vm;
        _backgroundBrush = _vm.BackgroundBrush;

        ShowHeader = false;
        HeaderTitle = "Connection History";
        Message = $"Choose from your previous {_vm.ConnectionHistory.Count} locations...";
        ShowFooter = true;
        DeclineButtonText = "Cancel";

        Opened += Prompt_Opened;
        DeclineCommand = new Command(() =>
        {
            // selection canceled, return null
            Result = null;
            IsOpen = false;
        });
    }

    private void Prompt_Opened(object sender, EventArgs e)
    {
        // Detach the event handler to ensure the event is handled only once
        Opened -= Prompt_Opened;
    }

    private void DeclineButton_Loaded(object sender, EventArgs e)
    {
        _declineButton = sender as SfButton;
        if (ShowDeclineButton) _declineButton?.Focus();

#if WINDOWS
        // System focus visuals are turned off; the focus ring comes from
        // DeclineButtonStrokeThickness instead (3 when focused, 0 when not).
        if (_declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement nativeElement)
            nativeElement.UseSystemFocusVisuals = false;
#endif
    }

#if WINDOWS
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Key handling is hooked on the native window content only while the popup is open and
        // unhooked on close, so Escape stops cancelling once the dialog is gone.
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
        // Only the first app window is used. With no window, or a handler that is not a WinUI
        // window, nothing is attached and these keys do nothing here.
        if (Application.Current?.Windows is { Count: > 0 } windows &&
            windows[0].Handler?.PlatformView is Microsoft.UI.Xaml.Window nativeWindow)
        {
            _nativeWindow = nativeWindow;
            nativeWindow.Content.KeyDown += OnWindowKeyDown;
        }
    }

    private void DetachWindowKeyHandler()
    {
        if (_nativeWindow != null)
        {
            _nativeWindow.Content.KeyDown -= OnWindowKeyDown;
            // Clearing the reference makes a repeated close a no-op.
            _nativeWindow = null;
        }
    }

    private void OnWindowKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        if (e.Key == WinFlow.Enter || e.Key == WinFlow.Space)
        {
            // Only activate the decline button when it has focus
            if (_declineButton is SfButton { IsFocused: true })
            {
                if (DeclineCommand?.CanExecute(null) == true)
                    DeclineCommand.Execute(null);
                e.Handled = true;
            }
        }
        else if (e.Key == WinFlow.Escape)
        {
            if (DeclineCommand?.CanExecute(null) == true)
                DeclineCommand.Execute(null);
            // Escape is marked handled even when the command cannot run, so it never reaches the
            // window.
            e.Handled = true;
        }
    }
#endif

    private void DeclineButton_Focused(object sender, FocusEventArgs e)
    {
        DeclineButtonStrokeThickness = 3;
    }
    private void DeclineButton_Unfocused(object sender, FocusEventArgs e)
    {
        DeclineButtonStrokeThickness = 0;
    }

    private void Button_Clicked(object sender, EventArgs e)
    {
        // The button text becomes the chosen location; a null Result means cancelled.
        Result = (sender as SfButton).Text;
        IsOpen = false;
    }

    private void ToggleTheme_Tapped(object sender, TappedEventArgs e)
    {
        if (_vm == null) _vm = CommonObjectService.ViewModel;
        _vm.ToggleTheme = !_vm.ToggleTheme;
    }

    private void RemoveButton_Clicked(object sender, EventArgs e)
    {
        string itemToRemove = Convert.ToString((sender as ImageButton).BindingContext);
        // An entry not in the list changes nothing. The message is rebuilt to keep the count in
        // step, so 5 entries become "previous 4 locations".
        if (_vm.ConnectionHistory.Contains(itemToRemove))
        {
            _vm.ConnectionHistory.Remove(itemToRemove);
            Message = $"Choose from your previous {_vm.ConnectionHistory.Count} locations...";
        }
    }

    #region Bindable properties

    public string DeclineButtonText
    {
        get { return (string)GetValue(DeclineButtonTextProperty); }
        private set { SetValue(DeclineButtonTextProperty, value); }
    }

    /// <summary>
    /// Bound into DeclineButtonStyle, so a command assigned here runs when the decline button
    /// is tapped.
    /// </summary>
    public ICommand? DeclineCommand
    {
        get { return (ICommand?)GetValue(DeclineCommandProperty); }
        set { SetValue(DeclineCommandProperty, value); }
    }

    #endregion

    #region Layout

    /// <summary>
    /// Adds the three style keys the markup and the row template read, so it runs before
    /// InitializeComponent loads the markup; the markup gives the content and footer.
    /// </summary>
    private void InitializeResources()
    {
        SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
        SetValue(VisualElement.MinimumWidthRequestProperty, 600d);
        SetValue(VisualElement.HeightRequestProperty, 472d);
        SetValue(SfPopup.FooterHeightProperty, 60);
        Resources.Add("tintConverter", new TintColourToBrushConverter());

        // Decline button
        var declineButtonStyle = new Style(typeof(SfButton));
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowDeclineButton), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(DeclineButtonText), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(DeclineCommand), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Color.FromArgb("#FFFFFF")) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = GetAppResource("Gray700") });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        declineButtonStyle.Setters.Add(new Setter
        {
            Property = VisualStateManager.VisualStateGroupsProperty,
            Value = CreateButtonStates(SfButton.TextColorProperty, SfButton.BackgroundProperty, ButtonBase.StrokeProperty, SfButton.StrokeThicknessProperty)
        });
        Resources.Add("DeclineButtonStyle", declineButtonStyle);

        // Accept button
        var acceptButtonStyle = new Style(typeof(SfButton));
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new DynamicResource("BackgroundBrush") });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.GhostWhite });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        acceptButtonStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
        acceptButtonStyle.Setters.Add(new Setter
        {
            Property = VisualStateManager.VisualStateGroupsProperty,
            Value = CreateButtonStates(SfButton.TextColorProperty, SfButton.BackgroundProperty, ButtonBase.StrokeProperty, SfButton.StrokeThicknessProperty)
        });
        Resources.Add("AcceptButtonStyle", acceptButtonStyle);

        // Accept chip
        var acceptChipStyle = new Style(typeof(SfChip));
        acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.CornerRadiusProperty, Value = new CornerRadius(6) });
        acceptChipStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.BackgroundProperty, Value = new DynamicResource("BackgroundBrush") });
        acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.TextColorProperty, Value = Colors.GhostWhite });
        acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        acceptChipStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        acceptChipStyle.Setters.Add(new Setter
        {
            Property = VisualStateManager.VisualStateGroupsProperty,
            Value = CreateButtonStates(ButtonBase.TextColorProperty, ButtonBase.BackgroundProperty, ButtonBase.StrokeProperty, ButtonBase.StrokeThicknessProperty)
        });
        Resources.Add("AcceptChipStyle", acceptChipStyle);

        SetValue(SfPopup.HeaderTemplateProperty, CreateHeaderTemplate());
    }

    /// <summary>
    /// Returns a new group list on each call, so each style holds its own states. Only
    /// "Hovered" changes the look, while "Normal", "Disabled" and "PointerOver" set nothing.
    /// </summary>
    private static VisualStateGroupList CreateButtonStates(BindableProperty textColorProperty, BindableProperty backgroundProperty, BindableProperty strokeProperty, BindableProperty strokeThicknessProperty)
    {
        var hovered = new VisualState { Name = "Hovered" };
        hovered.Setters.Add(new Setter { Property = textColorProperty, Value = GetAppResource("Gray700") });
        hovered.Setters.Add(new Setter { Property = backgroundProperty, Value = Brush.LightGoldenrodYellow });
        hovered.Setters.Add(new Setter { Property = strokeProperty, Value = GetAppResource("PrimaryDark") });
        hovered.Setters.Add(new Setter { Property = strokeThicknessProperty, Value = 2d });

        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });
        commonStates.States.Add(new VisualState { Name = "PointerOver" });
        commonStates.States.Add(hovered);

        return new VisualStateGroupList { commonStates };
    }

    private static object GetAppResource(string key)
    {
        // Throws if no Application is running or the key is not in the app's resources.
        return Application.Current!.Resources[key];
    }

    #endregion

    private DataTemplate CreateHeaderTemplate()
    {
        return new DataTemplate(() =>
        {
            var headerGrid = new Grid();

            var headerLabel = new Label();
            // The source is the dialog itself, so the title follows HeaderTitle whatever
            // BindingContext the popup gives the header.
            headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(HeaderTitle), source: this));
            headerLabel.Style = LookUpHeaderStyle("PopupHeaderLabelStyle");
            headerLabel.HorizontalTextAlignment = TextAlignment.Center;
            headerLabel.VerticalTextAlignment = TextAlignment.Center;
            headerLabel.LineBreakMode = LineBreakMode.WordWrap;

            headerGrid.Children.Add(headerLabel);
            return headerGrid;
        });
    }

    /// <summary>
    /// A Style in the dialog's resources wins over the application's. Returns null when neither
    /// holds a Style under the key, leaving the label unstyled.
    /// </summary>
    private Style LookUpHeaderStyle(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value) && value is Style style)
            return style;
        if (Application.Current?.Resources != null
            && Application.Current.Resources.TryGetValue(key, out var appValue)
            && appValue is Style appStyle)
            return appStyle;
        return null;
    }

    #region the template that forms the editable rows
    public DataTemplate HistoryItemTemplate => CreateHistoryItemTemplate();

    private DataTemplate CreateHistoryItemTemplate() => new(() =>
    {
        var row = new Grid { Padding = 0 };

        // Each row gets its own name scope, so every row can register "chip" without clashing with
        // other rows.
        var scope = new NameScope();
        NameScope.SetNameScope(row, scope);

        var chip = new SfButton
        {
            StyleId = "chip",
            Margin = new Thickness(6, 0),
            Style = FindResource("AcceptButtonStyle") as Style,
            VerticalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.End,
        };
        ((INameScope)scope).RegisterName("chip", chip);
        // "." binds the row's item itself, the stored location, as the button text.
        chip.SetBinding(ButtonBase.TextProperty, new Binding("."));
        // Bound to the chip's own Text, so the tooltip always names the row's location.
        chip.SetBinding(ToolTipProperties.TextProperty,
            new Binding("Text", stringFormat: "click to connect to [{0}]", source: RelativeBindingSource.Self));
        chip.Clicked += Button_Clicked;
        row.Children.Add(chip);

        var removeButton = new ImageButton
        {
            StyleId = "remove",
            Margin = new Thickness(12, 0, 0, 0),
            BackgroundColor = FindResource("Primary") as Color,
            HeightRequest = 28,
            WidthRequest = 28,
            Padding = new Thickness(3),
            BorderColor = Colors.Transparent,
            BorderWidth = 0,
            Source = new FontImageSource
            {
                Glyph = FindResource("delete") as string,
                Color = Colors.GhostWhite,
                FontFamily = "FA",
                Size = 20,
                FontAutoScalingEnabled = true,
            },
        };
        ToolTipProperties.SetText(removeButton, "click to remove this location from your history");
        removeButton.SetValue(CursorBehavior.CursorProperty, CursorIcon.Hand);
        removeButton.Clicked += RemoveButton_Clicked;
        row.Children.Add(removeButton);

        return row;
    });

    /// <summary>
    /// Dialog resources take precedence over application resources. A key missing from both gives
    /// null, and so does a wrong type under the callers' as-casts.
    /// </summary>
    private object? FindResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current?.Resources.TryGetValue(key, out value) == true)
            return value;

        return null;
    }
    #endregion
}
