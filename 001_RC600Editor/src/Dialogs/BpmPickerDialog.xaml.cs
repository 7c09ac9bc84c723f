using Microsoft.Maui.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Popup;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using Windows.System;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace RC600_Editor.Dialogs;

public partial class BpmPickerDialog : SfPopup
{
    public BpmPickerDialog()
    {
        this.InitializeComponent();

        var viewModel = CommonObjectService.ViewModel;
        // Copied once from the shared view model; later changes there do not reach this dialog.
        this.BackgroundBrush = viewModel.BackgroundBrush;

        this.BindingContextChanged += BpmPopup_BindingContextChanged;
        this.Opened += Prompt_Opened;
        // Accept keeps ManualBpm and SelectedItem as they are.
        this.AcceptCommand = new Command(() => { this.IsOpen = false; });
        this.DeclineCommand = new Command(() => {
            // Clears the result before closing so a caller reading afterwards sees no tempo
            // chosen.
            ManualBpm = -1;
            SelectedItem = null;
            this.IsOpen = false;
        });

        PromptEntry = new SfNumericEntry();
        PromptEntry.ValueChanged += PromptEntry_ValueChanged;
        // ValueChanged fires only when the entry loses focus, so the accept button updates after
        // leaving the field, not on each keystroke.
        PromptEntry.ValueChangeMode = ValueChangeMode.OnLostFocus;

        // The style is applied only if the resource exists and is a Style.
        if (this.Resources.TryGetValue("EntryStyle", out var style) && style is Microsoft.Maui.Controls.Style entryStyle)
            PromptEntry.Style = entryStyle;

        AcceptButtonText = "ACCEPT";
        DeclineButtonText = "Cancel";
        // The entry is still empty here, so the dialog opens with ManualBpm at -1 and accept
        // disabled.
        CheckIfValidBpm();
    }

    public int BeatsInTheBar
    {
        get => beatsInTheBar;
        set
        {
            // Suggestions are refetched only on a real change, but the change is announced every
            // time.
            if (beatsInTheBar != value)
            {
                beatsInTheBar = value;
                FetchBpmSuggestions();
            }

            OnPropertyChanged();
        }
    }

    TimeSignature memoryTimeSignature;
    public TimeSignature MemoryTimeSignature
    {
        get => memoryTimeSignature;
        set
        {
            if (value is not null && memoryTimeSignature != value)
            {
                memoryTimeSignature = value;
                // Writes the backing field, not BeatsInTheBar, so suggestions are fetched once
                // below, not twice.
                beatsInTheBar = memoryTimeSignature.Numerator;
                FetchBpmSuggestions();
            }

            OnPropertyChanged();
        }
    }

    object selectedItem;
    public object SelectedItem
    {
        get => selectedItem;
        set
        {
            selectedItem = value;
            SelectedItemInfo = selectedItem is BpmInfo bpmInfo ? bpmInfo.Info : null;
            OnPropertyChanged();
        }
    }

    string selectedItemInfo;
    public string SelectedItemInfo
    {
        get => selectedItemInfo;
        set
        {
            if (selectedItemInfo != value)
            {
                selectedItemInfo = value;
                OnPropertyChanged();
            }
        }
    }



    double manualBpm;
    public double ManualBpm
    {
        get => manualBpm;
        set
        {
            manualBpm = value;
            OnPropertyChanged();
        }
    }


    double tempo;
    public double Tempo
    {
        get => tempo;
        set
        {
            tempo = value;
            OnPropertyChanged();
        }
    }

    WavInfo wavInfo;
    public WavInfo WavInfo
    {
        get => wavInfo;
        set
        {
            wavInfo = value;
            OnPropertyChanged();
        }
    }

    private bool showAcceptButton = true;
    public bool ShowAcceptButton
    {
        get => showAcceptButton;
        set
        {
            showAcceptButton = value;
            OnPropertyChanged();
        }
    }

    private bool showDeclineButton = true;
    public bool ShowDeclineButton
    {
        get => showDeclineButton;
        set
        {
            showDeclineButton = value;
            OnPropertyChanged();
        }
    }

    Brush _backgroundBrush;
    public Brush BackgroundBrush
    {
        get => _backgroundBrush;
        set
        {
            _backgroundBrush = value;
            OnPropertyChanged();
        }
    }


    double _acceptButtonStrokeThickness;
    public double AcceptButtonStrokeThickness
    {
        get => _acceptButtonStrokeThickness;
        set
        {
            _acceptButtonStrokeThickness = value;
            OnPropertyChanged();
        }
    }

    double _declineButtonStrokeThickness;
    public double DeclineButtonStrokeThickness
    {
        get => _declineButtonStrokeThickness;
        set
        {
            _declineButtonStrokeThickness = value;
            OnPropertyChanged();
        }
    }

    SfNumericEntry _promptEntry;
    public SfNumericEntry PromptEntry
    {
        get => _promptEntry;
        set
        {
            _promptEntry = value;
            OnPropertyChanged();
        }
    }

    Microsoft.UI.Xaml.Window _nativeWindow;
    SfButton _acceptButton;
    SfButton _declineButton;

    void BpmPopup_BindingContextChanged(object sender, EventArgs e)
    {
        WavInfo = BindingContext as WavInfo;
        if (WavInfo == null)
            return;

        // With no suggestions, one is built from Tempo and preselected so the entry is not left
        // blank.
        if (WavInfo?.SuggestedBpms.Count == 0)
        {
            WavInfo.SetManualBpm(Tempo, BeatsInTheBar, 4);
            if (WavInfo?.SuggestedBpms.Count > 0)
            {
                SelectedItem = WavInfo.SuggestedBpms[0];
                SelectedItemInfo = WavInfo.SuggestedBpms[0].Info;
                PromptEntry.Value = WavInfo.SuggestedBpms[0].Bpm;

            }
        }
    }

    void PromptEntry_ValueChanged(object sender, NumericEntryValueChangedEventArgs e)
    {
        CheckIfValidBpm();
    }

    void CheckIfValidBpm()
    {
        var showAcceptButton = false;
        try
        {
            // Starts from -1, the same value Decline sets, so a null or out-of-range entry leaves
            // no manual tempo.
            ManualBpm = -1;
            var value = -1.0;

            if (PromptEntry.Value is not null)
            {
                value = (double)PromptEntry.Value;
            }

            // The range is inclusive: 40 and 300 pass, 39.9 and 300.5 do not.
            if (value >= 40 && value <= 300)
            {
                ManualBpm = value;
                showAcceptButton = true;
            }
        }
        catch (Exception ex)
        {
            var msg = ex.Message;
        }

        ShowAcceptButton = showAcceptButton;
        // The button may not be loaded yet; AcceptButton_Loaded applies ShowAcceptButton when it
        // is.
        if (_acceptButton != null)
            _acceptButton.IsEnabled = showAcceptButton;

        ((Microsoft.Maui.IView)this).InvalidateMeasure();
    }

    void Prompt_Opened(object? sender, EventArgs e)
    {
        // Unsubscribes after the first run, so focus moves to the entry only the first time this
        // instance opens.
        this.Opened -= Prompt_Opened;
        // Raises the change for the entry built in code so bindings that host it pick it up before
        // it takes focus.
        OnPropertyChanged("PromptEntry");
        PromptEntry.Focus();
    }

    private int beatsInTheBar = 4;

    void Button_Clicked(object sender, EventArgs e)
    {
        if (sender is SfButton sfButton && sfButton.BindingContext is BpmInfo bpmInfo)
        {
            SelectedItem = bpmInfo;
            SelectedItemInfo = bpmInfo.Info;
            PromptEntry.Value = bpmInfo.Bpm;
        }
    }

    void FetchBpmSuggestions()
    {
        if (WavInfo != null && MemoryTimeSignature != null)
        {
            WavInfo.GetBpmSuggestions(MemoryTimeSignature.Numerator, MemoryTimeSignature.Denominator);
            // Falls back to a single entry from Tempo when the signature gives no suggestions.
            if (WavInfo.SuggestedBpms.Count == 0)
                WavInfo.SetManualBpm(Tempo, MemoryTimeSignature.Numerator, MemoryTimeSignature.Denominator);
            if (WavInfo.SuggestedBpms.Count > 0)
            {
                foreach (var bpmInfo in WavInfo.SuggestedBpms)
                {
                    // Exact match only; if no suggestion equals Tempo, the selection and entry
                    // stay as they were.
                    if (bpmInfo.Bpm == Tempo)
                    {
                        SelectedItem = bpmInfo;
                        SelectedItemInfo = bpmInfo.Info;
                        PromptEntry.Value = bpmInfo.Bpm;
                        break;
                    }
                }

            }
        }
    }

    void AcceptButton_Loaded(object? sender, EventArgs e)
    {
        _acceptButton = sender as SfButton;
        if (_acceptButton != null)
            _acceptButton.IsEnabled = ShowAcceptButton;

        if (_acceptButton?.Handler?.PlatformView is FrameworkElement frameworkElement)
        {
            // System focus visuals are off because focus is shown by the stroke thickness set in
            // the Focused handlers.
            frameworkElement.UseSystemFocusVisuals = false;
        }
    }

    void DeclineButton_Loaded(object? sender, EventArgs e)
    {
        _declineButton = sender as SfButton;

        if (_declineButton?.Handler?.PlatformView is FrameworkElement frameworkElement)
        {
            frameworkElement.UseSystemFocusVisuals = false;
        }
    }

    protected override void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // The window key handler exists only while the popup is open, so these keys act on nothing
        // once it closes.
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
        // Only the first application window is used.
        if (Microsoft.Maui.Controls.Application.Current?.Windows is { Count: > 0 } windows
            && windows[0].Handler?.PlatformView is Microsoft.UI.Xaml.Window window)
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

    private void OnWindowKeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter and Space are handled only when a dialog button has focus; otherwise they pass on
        // to the focused control.
        if (e.Key == VirtualKey.Enter || e.Key == VirtualKey.Space)
        {
            if (_declineButton?.IsFocused == true)
            {
                if (DeclineCommand?.CanExecute(null) == true)
                    DeclineCommand.Execute(null);
                e.Handled = true;
            }
            else if (_acceptButton?.IsFocused == true)
            {
                if (AcceptCommand?.CanExecute(null) == true)
                    AcceptCommand.Execute(null);
                e.Handled = true;
            }
        }
        else if (e.Key == VirtualKey.Escape)
        {
            if (DeclineCommand?.CanExecute(null) == true)
                DeclineCommand.Execute(null);
            else if (AcceptCommand?.CanExecute(null) == true)
                AcceptCommand.Execute(null);
            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Tab)
        {
            // With both buttons shown, Tab cycles accept, decline, entry; otherwise the default
            // tab order applies.
            if (ShowDeclineButton && ShowAcceptButton)
            {
                //both buttons are active
                if (_acceptButton?.IsFocused == true)
                    _declineButton?.Focus();
                else if (_declineButton?.IsFocused == true)
                    PromptEntry?.Focus();
                else 
                    _acceptButton?.Focus();
                e.Handled = true;
            }
        }
    }
    
    private void AcceptButton_Focused(object sender, FocusEventArgs e)
    {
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
