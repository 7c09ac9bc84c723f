using Microsoft.Maui.Controls;
using RC600_Editor.Services;
using RC600_Editor.ViewModels;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using System.Windows.Input;
using WinFlow = Windows.System.VirtualKey;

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

    // WinUI-side window reference for native keyboard handling
    private Microsoft.UI.Xaml.Window? _nativeWindow;

    public ConnectionHistoryDialog()
    {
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

        // System focus visuals are turned off; the focus ring comes from
        // DeclineButtonStrokeThickness instead (3 when focused, 0 when not).
        if (_declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement nativeElement)
            nativeElement.UseSystemFocusVisuals = false;
    }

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
}
