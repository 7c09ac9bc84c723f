using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;
using Application = Microsoft.Maui.Controls.Application;
using Command = Microsoft.Maui.Controls.Command;
using MauiWindow = Microsoft.Maui.Controls.Window;
#if WINDOWS
using Microsoft.UI.Xaml.Input;
using Windows.System;
#endif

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
#if WINDOWS
    private Microsoft.UI.Xaml.Window _nativeWindow;
#endif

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
        this.InitializeResources();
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

#if WINDOWS
        if (this._acceptButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement fe)
        {
            // Turns off the platform focus ring so the stroke thickness set on focus is the only
            // focus cue.
            fe.UseSystemFocusVisuals = false;
        }
#endif
    }

    private void DeclineButton_Loaded(object sender, System.EventArgs e)
    {
        this._declineButton = sender as SfButton;

#if WINDOWS
        if (this._declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement fe)
        {
            fe.UseSystemFocusVisuals = false;
        }
#endif
    }

#if WINDOWS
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
#endif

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

    /// <summary>
    /// The button styles, header and footer; the markup loaded by InitializeComponent gives the content.
    /// </summary>
    private void InitializeResources()
    {
        instance = this;
        SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
        MinimumWidthRequest = 400d;
        FooterHeight = 60;

        var declineButtonStyle = new Style(typeof(SfButton));
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowDeclineButton), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(DeclineButtonText), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(DeclineCommand), source: this) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new Microsoft.Maui.CornerRadius(6d) });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = FindStaticResource("PrimaryDark") });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        declineButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
        Resources.Add("DeclineButtonStyle", declineButtonStyle);

        var acceptButtonStyle = new Style(typeof(SfButton));
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = new Binding(nameof(ShowAcceptButton), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.TextProperty, Value = new Binding(nameof(AcceptButtonText), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.CommandProperty, Value = new Binding(nameof(AcceptCommand), source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new Microsoft.Maui.CornerRadius(6d) });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new DynamicResource("BackgroundBrush") });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = Brush.GhostWhite });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontSizeProperty, Value = 12d });
        acceptButtonStyle.Setters.Add(new Setter { Property = ButtonBase.FontFamilyProperty, Value = "Roboto-Medium" });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateButtonStates() });
        Resources.Add("AcceptButtonStyle", acceptButtonStyle);

        HeaderTemplate = CreateHeaderTemplate();
        FooterTemplate = new DataTemplate(new wb { root = this }.LoadDataTemplate);
    }

    /// <summary>
    /// Called once per style, so each button style gets its own group list rather than sharing one.
    /// </summary>
    private VisualStateGroupList CreateButtonStates()
    {
        var hovered = new VisualState { Name = "Hovered" };
        hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindStaticResource("Gray700") });
        hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
        hovered.Setters.Add(new Setter { Property = ButtonBase.StrokeProperty, Value = FindStaticResource("PrimaryDark") });
        // Both styles set stroke thickness 0, so the 3-unit outline shows only while this state is
        // active.
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 3d });

        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });
        commonStates.States.Add(new VisualState { Name = "PointerOver" });
        commonStates.States.Add(hovered);

        return new VisualStateGroupList { commonStates };
    }

    /// <summary>
    /// Looks in this popup's resources first, then the application's, and returns null if neither
    /// has the key. The value is read once when the style is built, so later changes to that
    /// resource do not reach the buttons.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    /// <summary>
    /// Builds the header template: a centred, word-wrapped label bound to HeaderTitle
    /// </summary>
    private DataTemplate CreateHeaderTemplate()
    {
        return new DataTemplate(() =>
        {
            var headerLabel = new Label();
            // Source is the dialog itself, so the title binds whatever BindingContext the header
            // gets.
            headerLabel.SetBinding(Label.TextProperty, new Binding(nameof(HeaderTitle), source: this));
            // Alignment and wrapping set directly below take precedence over this style's setters.
            headerLabel.Style = FindHeaderLabelStyle();

            // Default
            headerLabel.HorizontalTextAlignment = TextAlignment.Center;
            headerLabel.VerticalTextAlignment = TextAlignment.Center;
            headerLabel.LineBreakMode = LineBreakMode.WordWrap;

            var headerGrid = new Grid();
            headerGrid.Children.Add(headerLabel);
            return headerGrid;
        });
    }

    private Style? FindHeaderLabelStyle()
    {
        // Dialog resources win over application ones; a same-keyed non-Style entry here returns
        // null without checking the application.
        if (Resources.TryGetValue("PopupHeaderLabelStyle", out var localStyle))
        {
            return localStyle as Style;
        }

        if (Application.Current != null && Application.Current.Resources.TryGetValue("PopupHeaderLabelStyle", out var appStyle))
        {
            return appStyle as Style;
        }

        return null;
    }

    private sealed partial class wb
    {
        internal Prompt root;

        internal object LoadDataTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(0)
            };
            grid.SetValue(VisualElement.BackgroundColorProperty, FindResource("BlackOpacityPoint01"));

            var buttonRow = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 6.0,
                Padding = new Thickness(0)
            };

            var acceptButton = new SfButton();
            acceptButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Prompt.ShowAcceptButton), source: root));
            acceptButton.SetValue(VisualElement.StyleProperty, FindResource("AcceptButtonStyle"));
            acceptButton.SetBinding(ButtonBase.TextProperty, new Binding(nameof(Prompt.AcceptButtonText), source: root));
            acceptButton.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(Prompt.AcceptCommand), source: root));
            acceptButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(Prompt.AcceptButtonStrokeThickness), source: root));
            acceptButton.Loaded += root.AcceptButton_Loaded;
            acceptButton.Focused += root.AcceptButton_Focused;
            acceptButton.Unfocused += root.AcceptButton_Unfocused;
            buttonRow.Children.Add(acceptButton);

            var declineButton = new SfButton();
            declineButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Prompt.ShowDeclineButton), source: root));
            declineButton.SetValue(VisualElement.StyleProperty, FindResource("DeclineButtonStyle"));
            declineButton.SetBinding(ButtonBase.TextProperty, new Binding(nameof(Prompt.DeclineButtonText), source: root));
            declineButton.SetBinding(ButtonBase.CommandProperty, new Binding(nameof(Prompt.DeclineCommand), source: root));
            declineButton.SetBinding(SfButton.StrokeThicknessProperty, new Binding(nameof(Prompt.DeclineButtonStrokeThickness), source: root));
            declineButton.Loaded += root.DeclineButton_Loaded;
            declineButton.Focused += root.DeclineButton_Focused;
            declineButton.Unfocused += root.DeclineButton_Unfocused;
            buttonRow.Children.Add(declineButton);

            grid.Children.Add(buttonRow);
            return grid;
        }

        private object? FindResource(string key)
        {
            if (root.Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources.TryGetValue(key, out value) == true)
                return value;
            return null;
        }
    }
}
