using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using RC600_Editor.Classes;
using RC600_Editor.Services;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Sliders;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
#if WINDOWS
using Microsoft.UI.Xaml.Input;
using Windows.System;
#endif

namespace RC600_Editor.Dialogs;

public partial class BpmPickerDialog : SfPopup
{
    public BpmPickerDialog()
    {
        this.InitializeResources();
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

#if WINDOWS
    Microsoft.UI.Xaml.Window _nativeWindow;
#endif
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

#if WINDOWS
        if (_acceptButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement frameworkElement)
        {
            // System focus visuals are off because focus is shown by the stroke thickness set in
            // the Focused handlers.
            frameworkElement.UseSystemFocusVisuals = false;
        }
#endif
    }

    void DeclineButton_Loaded(object? sender, EventArgs e)
    {
        _declineButton = sender as SfButton;

#if WINDOWS
        if (_declineButton?.Handler?.PlatformView is Microsoft.UI.Xaml.FrameworkElement frameworkElement)
        {
            frameworkElement.UseSystemFocusVisuals = false;
        }
#endif
    }

#if WINDOWS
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
#endif
    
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

    public BpmPickerDialog(BpmInfo target)
    {
        InitializeResources();
        InitializeComponent();
    }

    /// <summary>
    /// The styles the markup and the content read, added before InitializeComponent loads the markup.
    /// </summary>
    private void InitializeResources()
    {
        this.SetDynamicResource(VisualElement.StyleProperty, "PopupStyle");
        MinimumWidthRequest = 600;
        MinimumHeightRequest = 500;
        ShowHeader = true;
        ShowFooter = true;
        FooterHeight = 60;
        StaysOpen = true;

        var declineButtonStyle = new Style(typeof(SfButton));
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new SolidColorBrush(Colors.White) });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = FindResource("PrimaryDark") });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindResource("Gray700") });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
        declineButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
        declineButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateCommonStates(3d) });
        Resources.Add("DeclineButtonStyle", declineButtonStyle);

        var bpmItemStyle = new Style(typeof(SfButton));
        bpmItemStyle.Setters.Add(new Setter { Property = SfButton.TextProperty, Value = new Binding("Info") });
        bpmItemStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(6, 0) });
        bpmItemStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
        bpmItemStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        bpmItemStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        bpmItemStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        bpmItemStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new Binding("BackgroundBrush", source: this) });
        bpmItemStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
        bpmItemStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
        bpmItemStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
        bpmItemStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateCommonStates(2d) });
        Resources.Add("BpmItemStyle", bpmItemStyle);

        var acceptButtonStyle = new Style(typeof(SfButton));
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.CornerRadiusProperty, Value = new CornerRadius(6) });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualElement.MinimumWidthRequestProperty, Value = 126d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = new Binding("BackgroundBrush", source: this) });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = Brush.GhostWhite });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = 0d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = Colors.White });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontSizeProperty, Value = 12d });
        acceptButtonStyle.Setters.Add(new Setter { Property = SfButton.FontFamilyProperty, Value = "Roboto-Medium" });
        acceptButtonStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = CreateCommonStates(3d) });
        Resources.Add("AcceptButtonStyle", acceptButtonStyle);

        var entryStyle = new Style(typeof(SfNumericEntry));
        entryStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill });
        entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.PlaceholderProperty, Value = "bpm" });
        entryStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 160d });
        entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.UpDownPlacementModeProperty, Value = NumericEntryUpDownPlacementMode.Inline });
        entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.MaximumProperty, Value = 300d });
        entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.MinimumProperty, Value = 40d });
        entryStyle.Setters.Add(new Setter { Property = SfNumericEntry.CustomFormatProperty, Value = "N1" });
        Resources.Add("EntryStyle", entryStyle);

        ContentTemplate = new DataTemplate(LoadDataTemplate);
    }

    /// <summary>
    /// Each call returns a new group list, so every style gets its own states. The argument
    /// sets the hover border width: 3 for the accept and decline buttons, 2 for the tempo
    /// buttons.
    /// </summary>
    private static VisualStateGroupList CreateCommonStates(double hoveredStrokeThickness)
    {
        var hovered = new VisualState { Name = "Hovered" };
        hovered.Setters.Add(new Setter { Property = SfButton.TextColorProperty, Value = FindResource("Gray700") });
        hovered.Setters.Add(new Setter { Property = SfButton.BackgroundProperty, Value = Brush.LightGoldenrodYellow });
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeProperty, Value = FindResource("PrimaryDark") });
        hovered.Setters.Add(new Setter { Property = SfButton.StrokeThicknessProperty, Value = hoveredStrokeThickness });

        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        // Normal and Disabled have no setters, so in those states the button keeps the values
        // from its style.
        commonStates.States.Add(new VisualState { Name = "Normal" });
        commonStates.States.Add(new VisualState { Name = "Disabled" });
        commonStates.States.Add(new VisualState { Name = "PointerOver" });
        commonStates.States.Add(hovered);

        return new VisualStateGroupList { commonStates };
    }

    /// <summary>
    /// Looks up the application-wide dictionary, not this popup's Resources. The indexer throws
    /// if the key is absent.
    /// </summary>
    private static object FindResource(string key)
    {
        return Application.Current.Resources[key];
    }

    /// <summary>
    /// Builds the popup body in code; returned as object so it can serve as a DataTemplate factory.
    /// Bindings without an explicit source ("Name", "Duration", "SuggestedBpms") resolve against
    /// the popup's inherited BindingContext, while those with source: this read properties of the
    /// dialog itself.
    /// </summary>
    private object LoadDataTemplate()
    {
        var contentGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
            },
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            Margin = new Thickness(12, 6),
        };
        // A fresh name scope on the root grid lets the slider, its label and the list view be
        // found by name, since no XAML name scope exists for controls built here.
        var nameScope = new NameScope();
        NameScope.SetNameScope(contentGrid, nameScope);

        // Header: which clip the BPM is being chosen for
        var whatBpmLabel = new Label
        {
            FontSize = 12d,
            FontAttributes = FontAttributes.Italic,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
        };
        Grid.SetRow(whatBpmLabel, 0);
        Grid.SetColumnSpan(whatBpmLabel, 4);
        whatBpmLabel.SetDynamicResource(VisualElement.StyleProperty, "PopupContentLabelStyle");

        // The spans render as one line, e.g. "Beats Per Minute (BPM) for: Loop1 (12.50 seconds)"
        // when Duration is 12.5; N2 always shows two decimals.
        var whatBpmLabelFormattedString = new FormattedString();
        whatBpmLabelFormattedString.Spans.Add(new Span { Text = "Beats Per Minute (BPM) for: " });
        var nameSpan = new Span { FontAttributes = FontAttributes.Bold };
        nameSpan.SetBinding(Span.TextProperty, new Binding("Name"));
        nameSpan.SetDynamicResource(Span.TextColorProperty, "PrimaryHighlightColor");
        whatBpmLabelFormattedString.Spans.Add(nameSpan);
        var durationSpan = new Span();
        durationSpan.SetBinding(Span.TextProperty, new Binding("Duration", stringFormat: " ({0:N2} seconds)"));
        whatBpmLabelFormattedString.Spans.Add(durationSpan);
        whatBpmLabel.FormattedText = whatBpmLabelFormattedString;
        contentGrid.Children.Add(whatBpmLabel);

        // Beats in the bar (hidden)
        var beatsInTheBarGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
            },
            HorizontalOptions = LayoutOptions.Fill,
            IsVisible = false,
        };
        // Row 1 is Auto height, so while this grid is hidden the row collapses and the list moves
        // up under the header.
        Grid.SetRow(beatsInTheBarGrid, 1);
        Grid.SetColumnSpan(beatsInTheBarGrid, 4);

        var labelBeatsinBar = new Label
        {
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(3),
            StyleId = "BeatsPerMeasureLabel",
        };
        ((INameScope)nameScope).RegisterName("BeatsPerMeasureLabel", labelBeatsinBar);
        Grid.SetColumn(labelBeatsinBar, 0);
        labelBeatsinBar.SetBinding(Label.TextProperty, new Binding("BeatsInTheBar", stringFormat: "{0} beats in the bar:", source: this));
        labelBeatsinBar.SetDynamicResource(VisualElement.StyleProperty, "PopupContentLabelStyle");
        beatsInTheBarGrid.Children.Add(labelBeatsinBar);

        var beatsInTheBarSlider = new SfSlider
        {
            Margin = new Thickness(6),
            StyleId = "BeatsPerMeasureSlider",
        };
        ((INameScope)nameScope).RegisterName("BeatsPerMeasureSlider", beatsInTheBarSlider);
        Grid.SetColumn(beatsInTheBarSlider, 1);
        // The slider value and the label above it both bind to BeatsInTheBar on the dialog, so
        // moving the slider updates the "{0} beats in the bar:" text.
        beatsInTheBarSlider.SetBinding(SfSlider.ValueProperty, new Binding("BeatsInTheBar", source: this));
        // Range 3 to 16 with an interval of 1 keeps the slider on whole beat counts.
        beatsInTheBarSlider.Minimum = 3d;
        beatsInTheBarSlider.Maximum = 16d;
        beatsInTheBarSlider.Interval = 1d;
        beatsInTheBarSlider.ShowDividers = false;
        beatsInTheBarSlider.ShowLabels = false;
        beatsInTheBarSlider.ShowTicks = false;
        beatsInTheBarSlider.HorizontalOptions = LayoutOptions.Fill;
        beatsInTheBarSlider.VerticalOptions = LayoutOptions.Center;
        // Without a minimum width the Star column could squeeze the slider to nothing when the
        // label text grows wide.
        beatsInTheBarSlider.MinimumWidthRequest = 80d;

        var thumbStyle = new SliderThumbStyle();
        // Styles are read once through FindStaticResource rather than as dynamic resources, so a
        // theme change after the template is built does not restyle the slider; a missing key sets
        // the property to null.
        thumbStyle.SetValue(SliderThumbStyle.FillProperty, FindStaticResource("PrimaryDark"));
        thumbStyle.SetValue(SliderThumbStyle.StrokeProperty, FindStaticResource("White"));
        thumbStyle.StrokeThickness = 3d;
        beatsInTheBarSlider.ThumbStyle = thumbStyle;

        var thumbOverlayStyle = new SliderThumbOverlayStyle();
        thumbOverlayStyle.SetValue(SliderThumbOverlayStyle.FillProperty, FindStaticResource("PrimaryDarkOpacityPoint02"));
        thumbOverlayStyle.Radius = 4d;
        beatsInTheBarSlider.ThumbOverlayStyle = thumbOverlayStyle;

        var trackStyle = new SliderTrackStyle();
        trackStyle.SetValue(SliderTrackStyle.ActiveFillProperty, FindStaticResource("TertiaryBrush"));
        trackStyle.SetValue(SliderTrackStyle.InactiveFillProperty, FindStaticResource("PrimaryDarkOpacityPoint06"));
        beatsInTheBarSlider.TrackStyle = trackStyle;

        // Dividers are styled even though ShowDividers is false, so turning them on needs no
        // further setup.
        var dividerStyle = new SliderDividerStyle
        {
            ActiveRadius = 5d,
            InactiveRadius = 5d,
            ActiveFill = Brush.White,
            InactiveFill = Brush.White,
        };
        dividerStyle.SetValue(SliderDividerStyle.ActiveStrokeProperty, FindStaticResource("PrimaryDarkOpacityPoint04"));
        dividerStyle.SetValue(SliderDividerStyle.InactiveStrokeProperty, FindStaticResource("PrimaryDark"));
        dividerStyle.ActiveStrokeThickness = 2d;
        dividerStyle.InactiveStrokeThickness = 2d;
        beatsInTheBarSlider.DividerStyle = dividerStyle;

        beatsInTheBarGrid.Children.Add(beatsInTheBarSlider);
        contentGrid.Children.Add(beatsInTheBarGrid);

        // Suggested BPMs
        var bpmSelectList = new SfListView
        {
            ItemSpacing = new Thickness(0),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Single,
            HeightRequest = 220d,
            ScrollBarVisibility = ScrollBarVisibility.Always,
            StyleId = "listView",
        };
        ((INameScope)nameScope).RegisterName("listView", bpmSelectList);
        // The list takes the only Star row, so it absorbs any height left over; HeightRequest
        // gives it a baseline of 220.
        Grid.SetRow(bpmSelectList, 2);
        Grid.SetColumnSpan(bpmSelectList, 4);
        bpmSelectList.SetBinding(SfListView.ItemsSourceProperty, new Binding("SuggestedBpms"));
        // Each list item is built by CreateBpmItemTemplate's factory each time the list asks for a
        // new item view.
        bpmSelectList.ItemTemplate = CreateBpmItemTemplate();
        contentGrid.Children.Add(bpmSelectList);

        // BPM entry
        var promptLayout = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Fill,
        };
        Grid.SetRow(promptLayout, 3);
        Grid.SetColumn(promptLayout, 0);
        var promptPresenter = new ContentPresenter();
        // The entry control comes from the dialog's PromptEntry property, letting the dialog own
        // the entry and its validation instead of this template.
        promptPresenter.SetBinding(ContentPresenter.ContentProperty, new Binding("PromptEntry", source: this));
        promptLayout.Children.Add(promptPresenter);
        contentGrid.Children.Add(promptLayout);

        var instructionLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            Text = "Choose or enter a valid BPM (40-300), then press Accept",
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(3),
        };
        // The instruction shares row 3 with the entry, taking columns 1 to 3 while the entry sits
        // in the Auto column 0.
        Grid.SetRow(instructionLabel, 3);
        Grid.SetColumn(instructionLabel, 1);
        Grid.SetColumnSpan(instructionLabel, 3);
        instructionLabel.SetDynamicResource(VisualElement.StyleProperty, "PopupContentLabelStyle");
        contentGrid.Children.Add(instructionLabel);

        // Selected item information
        var usageLabel = new Label();
        Grid.SetRow(usageLabel, 4);
        Grid.SetColumnSpan(usageLabel, 4);
        // The status line follows SelectedItemInfo on the dialog, describing whichever entry is
        // chosen.
        usageLabel.SetBinding(Label.TextProperty, new Binding("SelectedItemInfo", source: this));
        usageLabel.SetDynamicResource(VisualElement.StyleProperty, "PopupHeaderLabelStyle");
        usageLabel.HorizontalOptions = LayoutOptions.Center;
        usageLabel.VerticalTextAlignment = TextAlignment.Center;
        usageLabel.HorizontalTextAlignment = TextAlignment.Center;
        usageLabel.VerticalOptions = LayoutOptions.Center;
        usageLabel.FontSize = 12d;
        contentGrid.Children.Add(usageLabel);

        return contentGrid;
    }

    /// <summary>
    /// Returns null when there is no current application or the key is absent, so callers never
    /// throw on a missing resource.
    /// </summary>
    private static object FindStaticResource(string key)
    {
        return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) ? value : null;
    }

    DataTemplate CreateBpmItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var button = new SfButton();
            button.Clicked += Button_Clicked;
            // A missing or non-Style resource leaves the button with default styling.
            if (FindStyle("BpmItemStyle") is Style style)
                button.Style = style;
            return button;
        });
    }

    /// <summary>
    /// Dialog resources take precedence over application resources; returns null when neither has
    /// the key.
    /// </summary>
    object FindStyle(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
