using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using RC600_Editor.Classes;
using Syncfusion.Maui.DataSource;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;
using Syncfusion.Maui.Sliders;

namespace RC600_Editor.Dialogs;

public partial class BpmPickerDialog : SfPopup
{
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
        // Each list item is built by LoadBpmItemTemplate each time the list asks for a new item
        // view.
        bpmSelectList.ItemTemplate = new DataTemplate(LoadBpmItemTemplate);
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
}
