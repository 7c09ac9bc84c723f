using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Windows.System;
using Application = Microsoft.Maui.Controls.Application;
using Command = Microsoft.Maui.Controls.Command;
using MauiWindow = Microsoft.Maui.Controls.Window;

namespace RC600_Editor.Dialogs;

public partial class Prompt : SfPopup
{
    private string _result;
    private string _placeholder;
    private int _maxLength;
    private string _initialValue;
    private bool _showAcceptButton = true;
    private bool _showDeclineButton = true;
    private Brush _backgroundBrush;
    private double _acceptButtonStrokeThickness;
    private double _declineButtonStrokeThickness;
    private Entry _promptEntry;
    private SfButton _acceptButton;
    private SfButton _declineButton;
    private Microsoft.UI.Xaml.Window _nativeWindow;

    public string Result
    {
        get => this._result;
        set
        {
            this._result = value;
            this.OnPropertyChanged(nameof(Result));
        }
    }
    public string Placeholder
    {
        get => this._placeholder;
        set
        {
            this._placeholder = value;
            this.OnPropertyChanged(nameof(Placeholder));
        }
    }
    public int MaxLength
    {
        get => this._maxLength;
        set
        {
            this._maxLength = value;
            this.OnPropertyChanged(nameof(MaxLength));
        }
    }
    public string InitialValue
    {
        get => this._initialValue;
        set
        {
            this._initialValue = value;
            // Seeds Result so the entry shows the value and Accept returns it unchanged.
            this.Result = this._initialValue;
            this.OnPropertyChanged(nameof(InitialValue));
        }
    }
    public bool ShowAcceptButton
    {
        get => this._showAcceptButton;
        set
        {
            this._showAcceptButton = value;
            this.OnPropertyChanged(nameof(ShowAcceptButton));
        }
    }
    public bool ShowDeclineButton
    {
        get => this._showDeclineButton;
        set
        {
            this._showDeclineButton = value;
            this.OnPropertyChanged(nameof(ShowDeclineButton));
        }
    }
    public Brush BackgroundBrush
    {
        get => this._backgroundBrush;
        set
        {
            this._backgroundBrush = value;
            this.OnPropertyChanged(nameof(BackgroundBrush));
        }
    }
    public double AcceptButtonStrokeThickness
    {
        get => this._acceptButtonStrokeThickness;
        set
        {
            this._acceptButtonStrokeThickness = value;
            this.OnPropertyChanged(nameof(AcceptButtonStrokeThickness));
        }
    }
    public double DeclineButtonStrokeThickness
    {
        get => this._declineButtonStrokeThickness;
        set
        {
            this._declineButtonStrokeThickness = value;
            this.OnPropertyChanged(nameof(DeclineButtonStrokeThickness));
        }
    }
    public Entry PromptEntry
    {
        get => this._promptEntry;
        set
        {
            this._promptEntry = value;
            this.OnPropertyChanged(nameof(PromptEntry));
        }
    }

    public Prompt()
    {
        this.InitializeComponent();
        this.Opened += this.Prompt_Opened;
        // Accept only closes. Result already holds the typed text through the two-way Text
        // binding.
        this.AcceptCommand = new Command(() => this.IsOpen = false);
        this.DeclineCommand = new Command(() =>
        {
            // Null marks a declined prompt, distinct from an accepted empty string.
            this.Result = null;
            this.IsOpen = false;
        });

        this.PromptEntry = new Entry
        {
            HorizontalOptions = LayoutOptions.Fill,
            MinimumWidthRequest = 360,
            ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
            IsSpellCheckEnabled = false,
            ReturnCommand = this.AcceptCommand
        };
        this.PromptEntry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
        this.PromptEntry.SetBinding(Entry.TextProperty, new Binding(nameof(Result), source: this));
        this.PromptEntry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
    }

    private void Prompt_Opened(object sender, System.EventArgs e)
    {
        // Runs only on the first open: the handler unsubscribes itself, so later reopenings skip
        // the focus and cursor setup below.
        this.Opened -= this.Prompt_Opened;

        // Raised again after opening so that anything bound to PromptEntry re-reads it once the
        // popup's content exists.
        this.OnPropertyChanged(nameof(PromptEntry));
        this._promptEntry?.Focus();

        // Places the caret after any starting text, e.g. "Loop 1" puts it at 6. Null or
        // whitespace-only text leaves the caret where it is.
        if (!string.IsNullOrWhiteSpace(this._result))
        {
            this._promptEntry.CursorPosition = this._result.Length;
        }
    }

    private void AcceptButton_Loaded(object sender, System.EventArgs e)
    {
        // Button references exist only after Loaded. Until then the key handlers' null checks make
        // them no-ops.
        this._acceptButton = sender as SfButton;

        if (this._acceptButton?.Handler?.PlatformView is FrameworkElement fe)
        {
            // Turns off the platform focus ring so the stroke thickness set on focus is the only
            // focus cue.
            fe.UseSystemFocusVisuals = false;
        }
    }

    private void DeclineButton_Loaded(object sender, System.EventArgs e)
    {
        this._declineButton = sender as SfButton;

        if (this._declineButton?.Handler?.PlatformView is FrameworkElement fe)
        {
            fe.UseSystemFocusVisuals = false;
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Opening hooks the window's keys and closing unhooks them, so no key handler outlives the
        // popup.
        if (propertyName == nameof(IsOpen))
        {
            if (this.IsOpen)
            {
                this.AttachWindowKeyHandler();
            }
            else
            {
                this.DetachWindowKeyHandler();
            }
        }
    }

    private void AttachWindowKeyHandler()
    {
        IReadOnlyList<MauiWindow> windows = Application.Current?.Windows;
        // Only the first application window is used. With no window, no keys are hooked.
        if (windows is { Count: > 0 } && windows[0].Handler?.PlatformView is Microsoft.UI.Xaml.Window w)
        {
            this._nativeWindow = w;
            w.Content.KeyDown += OnWindowKeyDown;
        }
    }

    private void DetachWindowKeyHandler()
    {
        if (this._nativeWindow != null)
        {
            this._nativeWindow.Content.KeyDown -= OnWindowKeyDown;
            this._nativeWindow = null;
        }
    }

    /// <summary>
    /// Key handling hangs on the window content, not the popup, and lives only while IsOpen is
    /// true.
    /// </summary>
    private void OnWindowKeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter and Space act only on a focused button. Otherwise the event is left unhandled, so
        // Space still types and Enter reaches the entry's ReturnCommand.
        if (e.Key == VirtualKey.Enter || e.Key == VirtualKey.Space)
        {
            if (this._declineButton?.IsFocused == true)
            {
                if (this.DeclineCommand?.CanExecute(null) == true)
                {
                    this.DeclineCommand.Execute(null);
                }
            }
            else if (this._acceptButton?.IsFocused == true)
            {
                if (this.AcceptCommand?.CanExecute(null) == true)
                {
                    this.AcceptCommand.Execute(null);
                }
            }
            else
            {
                return;
            }

            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Escape)
        {
            // Escape prefers declining and falls back to accepting. It is always marked handled.
            if (this.DeclineCommand?.CanExecute(null) == true)
            {
                this.DeclineCommand.Execute(null);
            }
            else if (this.AcceptCommand?.CanExecute(null) == true)
            {
                this.AcceptCommand.Execute(null);
            }
            e.Handled = true;
        }
        else if (e.Key == VirtualKey.Tab)
        {
            // Tab cycles accept, decline, entry, accept only when both buttons are shown.
            // Otherwise normal tab navigation applies.
            if (this.ShowDeclineButton && this.ShowAcceptButton)
            {
                if (this._acceptButton?.IsFocused == true)
                {
                    this._declineButton?.Focus();
                }
                else if (this._declineButton?.IsFocused == true)
                {
                    this._promptEntry?.Focus();
                }
                else
                {
                    this._acceptButton?.Focus();
                }
                e.Handled = true;
            }
        }
    }

    private void AcceptButton_Focused(object sender, FocusEventArgs e)
    {
        // A focused button gets a 3-unit outline, and losing focus sets it back to 0.
        this.AcceptButtonStrokeThickness = 3;
    }

    private void AcceptButton_Unfocused(object sender, FocusEventArgs e)
    {
        this.AcceptButtonStrokeThickness = 0;
    }

    private void DeclineButton_Focused(object sender, FocusEventArgs e)
    {
        this.DeclineButtonStrokeThickness = 3;
    }

    private void DeclineButton_Unfocused(object sender, FocusEventArgs e)
    {
        this.DeclineButtonStrokeThickness = 0;
    }
}
