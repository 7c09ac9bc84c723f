using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.UI.Xaml.Input;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Windows.System;

namespace RC600_Editor.Dialogs;

/// <summary>
/// A dialog for indicating that something is going to happen after an accept/decline option.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="ContentDialog"/> class.
/// </remarks>
[XamlFilePath("Dialogs\\ContentDialog.xaml")]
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
    private Microsoft.UI.Xaml.Window _nativeWindow;

    public ContentDialog()
    {
        InitializeComponent();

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

        if (_acceptButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement fe)
        {
            // The system focus rectangle is turned off because the stroke thickness set on focus
            // serves as the highlight.
            fe.UseSystemFocusVisuals = false;
        }
    }

    private void DeclineButton_Loaded(object sender, EventArgs e)
    {
        _declineButton = sender as SfButton;
        if (!AcceptButtonIsDefault)
        {
            _declineButton?.Focus();
        }

        if (_declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement fe)
        {
            fe.UseSystemFocusVisuals = false;
        }
    }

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
}
