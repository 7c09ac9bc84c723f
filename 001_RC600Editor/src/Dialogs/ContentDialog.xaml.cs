using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Grid = Microsoft.Maui.Controls.Grid;
using Button = Syncfusion.Maui.Buttons.SfButton;
#if WINDOWS
using Microsoft.UI.Xaml.Input;
using Windows.System;
#endif

namespace RC600_Editor.Dialogs;

/// <summary>
/// A dialog for indicating that something is going to happen after an accept/decline option.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="ContentDialog"/> class.
/// </remarks>
[ContentProperty("DialogContent")]
public partial class ContentDialog : SfPopup
{
    /// <summary>
    /// Gets a value that indicates whether the Accept output had been chosen.
    /// </summary>
    /// <value>A value that indicates whether the Accept button had been chosen.</value>
    public bool Result { get; set; }

    public bool ShowAcceptButton
    {
        get => _showAcceptButton;
        set { _showAcceptButton = value; OnPropertyChanged(); }
    }

    public bool ShowDeclineButton
    {
        get => _showDeclineButton;
        set { _showDeclineButton = value; OnPropertyChanged(); }
    }

    public Brush BackgroundBrush
    {
        get => _backgroundBrush;
        set { _backgroundBrush = value; OnPropertyChanged(); }
    }

    public double AcceptButtonStrokeThickness
    {
        get => _acceptButtonStrokeThickness;
        set { _acceptButtonStrokeThickness = value; OnPropertyChanged(); }
    }

    public double DeclineButtonStrokeThickness
    {
        get => _declineButtonStrokeThickness;
        set { _declineButtonStrokeThickness = value; OnPropertyChanged(); }
    }

    public object DialogContent
    {
        get => GetValue(DialogContentProperty);
        set => SetValue(DialogContentProperty, value);
    }

    public bool AcceptButtonIsDefault { get; set; } = true;
    private Brush _backgroundBrush;
    private bool _showAcceptButton = true;
    private bool _showDeclineButton = true;
    private double _acceptButtonStrokeThickness;
    private double _declineButtonStrokeThickness;
    private SfButton _acceptButton;
    private SfButton _declineButton;
#if WINDOWS
    private Microsoft.UI.Xaml.Window _nativeWindow;
#endif

    public ContentDialog()
    {
        InitializeComponent();
        HeaderTemplate = new DataTemplate(new vm { root = this }.LoadDataTemplate);
        FooterTemplate = CreateFooterTemplate();

        AcceptCommand = new Command(() =>
        {
            // The result is set before closing, so it is already final when IsOpen changes.
            Result = true;
            IsOpen = false;
        });

        DeclineCommand = new Command(() =>
        {
            Result = false;
            IsOpen = false;
        });

        Opened += ContentDialog_Opened;
    }

    /// <summary>
    /// Content is dynamic, so after the Popup is opened it will initialize the content once again
    /// to ensure the appropriate layout for the dialog.
    /// </summary>
    private void ContentDialog_Opened(object sender, EventArgs e)
    {
        // Unsubscribing makes the content refresh run only on the first open, so later openings of
        // the same instance do not repeat it.
        Opened -= ContentDialog_Opened;
        OnPropertyChanged(nameof(DialogContent));
    }

    private void AcceptButton_Loaded(object sender, EventArgs e)
    {
        _acceptButton = sender as SfButton;

        // Only the default button takes initial focus.
        if (AcceptButtonIsDefault)
        {
            _acceptButton?.Focus();
        }

#if WINDOWS
        if (_acceptButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement fe)
        {
            // The system focus rectangle is turned off because the stroke thickness set on focus
            // serves as the highlight.
            fe.UseSystemFocusVisuals = false;
        }
#endif
    }

    private void DeclineButton_Loaded(object sender, EventArgs e)
    {
        _declineButton = sender as SfButton;
        if (!AcceptButtonIsDefault)
        {
            _declineButton?.Focus();
        }

#if WINDOWS
        if (_declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement fe)
        {
            fe.UseSystemFocusVisuals = false;
        }
#endif
    }

#if WINDOWS
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // The window-level key handler lives only while the popup is open, so Enter, Escape and
        // Tab are intercepted only while the dialog is showing.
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
        // Only the first application window is hooked. If it has no WinUI window yet, no keys are
        // handled.
        if (Application.Current?.Windows is { Count: > 0 } &&
            Application.Current.Windows[0].Handler?.PlatformView is Microsoft.UI.Xaml.Window nativeWindow)
        {
            // The window is kept so the handler is removed from the same element, and it is
            // cleared so a second detach does nothing.
            _nativeWindow = nativeWindow;
            nativeWindow.Content.KeyDown += OnWindowKeyDown;
        }
    }

    private void DetachWindowKeyHandler()
    {
        if (_nativeWindow is not null)
        {
            _nativeWindow.Content.KeyDown -= OnWindowKeyDown;
            _nativeWindow = null;
        }
    }

    private void OnWindowKeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter || e.Key == VirtualKey.Space)
        {
            // Enter or Space declines only when the decline button has focus.
            if (_declineButton?.IsFocused == true)
            {
                if (DeclineCommand?.CanExecute(null) == true)
                    DeclineCommand.Execute(null);
            }
            else
            {
                // Default to accept for everything else, even if the accept button is not explicitly focused
                if (AcceptCommand?.CanExecute(null) == true)
                    AcceptCommand.Execute(null);
            }
            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Escape)
        {
            // Escape prefers decline. It falls back to accept only when decline cannot run, so the
            // dialog still closes.
            if (DeclineCommand?.CanExecute(null) == true)
                DeclineCommand.Execute(null);
            else if (AcceptCommand?.CanExecute(null) == true)
                AcceptCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Tab)
        {
            // Tab is swallowed only when both buttons are visible, and it toggles between them. If
            // neither has focus, focus goes to accept. Otherwise normal tab handling applies.
            if (ShowDeclineButton && ShowAcceptButton)
            {
                if (_acceptButton?.IsFocused == true)
                    _declineButton?.Focus();
                else
                    _acceptButton?.Focus();
                e.Handled = true;
            }
        }
    }
#endif

    private void AcceptButton_Focused(object sender, FocusEventArgs e)
    {
        // A focused button gets a stroke of 3, and losing focus resets it to 0.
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
    /// Registered with a null default and one-way binding, so the popup shows bound content but
    /// never writes back.
    /// </summary>
    public static readonly BindableProperty DialogContentProperty = BindableProperty.Create("DialogContent", typeof(object), typeof(ContentDialog), null, BindingMode.OneWay);

    private sealed partial class vm
    {
        internal ContentDialog root;

        /// <summary>
        /// Builds a fresh label-in-grid tree on every call, so each header instance gets its own
        /// controls rather than sharing one across templates.
        /// </summary>
        internal object LoadDataTemplate()
        {
            global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label();
            global::Microsoft.Maui.Controls.Grid grid = new global::Microsoft.Maui.Controls.Grid();
            // The binding source is root, so the title follows the dialog's HeaderTitle rather
            // than whatever BindingContext the header receives.
            label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Binding(nameof(ContentDialog.HeaderTitle), source: root));
            // A dynamic resource re-resolves when PopupHeaderLabelStyle is replaced, such as on a
            // theme change.
            label.SetDynamicResource(Microsoft.Maui.Controls.VisualElement.StyleProperty, "PopupHeaderLabelStyle");
            label.SetValue(Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
            label.SetValue(Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Microsoft.Maui.TextAlignment.Center);
            label.SetValue(Microsoft.Maui.Controls.Label.LineBreakModeProperty, Microsoft.Maui.LineBreakMode.WordWrap);
            grid.Children.Add(label);
            return grid;
        }
    }

    #region 页脚模板

    /// <summary>
    /// Builds the footer for the popup: a centred row holding the accept and decline buttons, each
    /// bound to this dialog's own properties.
    /// </summary>
    private DataTemplate CreateFooterTemplate()
    {
        // The factory runs each time the template is applied, so every footer gets new buttons
        // with their own bindings and handlers.
        return new DataTemplate(() =>
        {
            var footer = new Grid { Padding = new Thickness(0) };
            footer.SetValue(VisualElement.BackgroundColorProperty, FindStaticResource("BlackOpacityPoint01"));

            var buttons = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 6d,
                Padding = new Thickness(0)
            };

            var acceptButton = new Button();
            // Bindings use this dialog as their source, not the footer's BindingContext, so they
            // keep working whatever context the popup gives its footer.
            acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowAcceptButton", source: this));
            acceptButton.SetValue(VisualElement.StyleProperty, FindStaticResource("AcceptButtonStyle"));
            acceptButton.SetBinding(Button.TextProperty, new Binding("AcceptButtonText", source: this));
            acceptButton.SetBinding(Button.CommandProperty, new Binding("AcceptCommand", source: this));
            acceptButton.SetBinding(Button.StrokeThicknessProperty, new Binding("AcceptButtonStrokeThickness", source: this));
            acceptButton.Loaded += AcceptButton_Loaded;
            acceptButton.Focused += AcceptButton_Focused;
            acceptButton.Unfocused += AcceptButton_Unfocused;
            buttons.Children.Add(acceptButton);

            var declineButton = new Button();
            declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowDeclineButton", source: this));
            declineButton.SetValue(VisualElement.StyleProperty, FindStaticResource("DeclineButtonStyle"));
            declineButton.SetBinding(Button.TextProperty, new Binding("DeclineButtonText", source: this));
            declineButton.SetBinding(Button.CommandProperty, new Binding("DeclineCommand", source: this));
            declineButton.SetBinding(Button.StrokeThicknessProperty, new Binding("DeclineButtonStrokeThickness", source: this));
            declineButton.Loaded += DeclineButton_Loaded;
            declineButton.Focused += DeclineButton_Focused;
            declineButton.Unfocused += DeclineButton_Unfocused;
            buttons.Children.Add(declineButton);

            footer.Children.Add(buttons);
            return footer;
        });
    }

    /// <summary>
    /// Looks in the dialog's resources first, then the application's. Returns null when neither has
    /// the key, so the style or background is then set to null.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    #endregion
}
