/*
 * Builds the route map view entirely in code, with an input-routing panel and a track-routing
 * panel side by side, each a header row of output labels above one row of switches per item. Each
 * panel binds its item list to a named collection on the binding context, which is a
 * RouteMapViewModel, or an RcFile that gets wrapped in one. Header cells and switch cells are both
 * 80 wide, and the first column matches in each panel's header and template, so the columns line
 * up. Colours and styles come from application resources looked up when the view is built.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using RC600_Editor.Dialogs;
using RC600_Editor.Services;
using Syncfusion.Maui.Buttons;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

/// <summary>
/// Route map: one row per track with switches for the main, sub and headphone outputs.
/// </summary>
public partial class RouteMapView : Grid
{
	public RouteMapView()
	{
		InitializeComponent();
		// Subscribed after the layout is built, so the bindings created there resolve against
		// whatever context is set later.
		BindingContextChanged += View_BindingContextChanged;
	}

	/// <summary>
	/// Assigning the new view model raises this event again; that second call stops at the first
	/// check, so the wrap happens once.
	/// </summary>
	private void View_BindingContextChanged(object? sender, EventArgs e)
	{
		// If we are given a full ViewModel, do nothing (use it)
		if (BindingContext is RouteMapViewModel _)
			return;

		// If we are given just the Model, wrap it inside a new ViewModel
		if (BindingContext is RcFile file)
			BindingContext = new RouteMapViewModel(file);
	}

    /// <summary>
    /// Everything is placed in an inner root grid, and the styles are registered in that grid's
    /// resources rather than in the view's own.
    /// </summary>
    private void InitializeComponent()
    {
        var root = new Grid();

        var dialogLabelStyle = new Style(typeof(Label));
        dialogLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindResource("LabelTextColor") });
        dialogLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        dialogLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
        dialogLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
        root.Resources.Add("DialogLabel", dialogLabelStyle);

        var headerLabelStyle = new Style(typeof(Label));
        headerLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = FindResource("PrimaryHighlight") });
        headerLabelStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        headerLabelStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
        headerLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
        root.Resources.Add("HeaderLabel", headerLabelStyle);

        var onSettings = new SwitchSettings();
        onSettings.SetValue(SwitchSettings.ThumbBackgroundProperty, new SolidColorBrush(Color.FromRgba(5, 186, 88, 255)));
        onSettings.SetValue(SwitchSettings.ThumbStrokeProperty, Color.FromRgba(2, 152, 71, 255));
        onSettings.SetValue(SwitchSettings.TrackBackgroundProperty, new SolidColorBrush(Color.FromRgba(5, 186, 88, 34)));
        onSettings.SetValue(SwitchSettings.TrackStrokeProperty, Color.FromRgba(2, 152, 71, 255));
        onSettings.SetValue(SwitchSettings.CustomPathProperty, "M14.2051 0.744141L15.207 1.74609L5.69727 11.2559L0.792969 6.35156L1.79492 5.34961L5.69727 9.25195L14.2051 0.744141Z");
        onSettings.SetValue(SwitchSettings.IconColorProperty, Colors.GhostWhite);
        onSettings.SetValue(SwitchSettings.ThumbHeightRequestProperty, 30d);
        onSettings.SetValue(SwitchSettings.ThumbWidthRequestProperty, 30d);

        var offSettings = new SwitchSettings();
        offSettings.SetValue(SwitchSettings.ThumbBackgroundProperty, FindResource("Primary"));
        offSettings.SetValue(SwitchSettings.ThumbStrokeProperty, FindResource("PrimaryDark"));
        offSettings.SetValue(SwitchSettings.TrackBackgroundProperty, Brush.Transparent);
        offSettings.SetValue(SwitchSettings.TrackStrokeProperty, FindResource("PrimaryDark"));

        var onDisabledSettings = new SwitchSettings();
        onDisabledSettings.SetValue(SwitchSettings.ThumbBackgroundProperty, FindResource("Gray400"));
        onDisabledSettings.SetValue(SwitchSettings.ThumbStrokeProperty, FindResource("Gray500"));
        onDisabledSettings.SetValue(SwitchSettings.TrackBackgroundProperty, new SolidColorBrush(Color.FromRgba(145, 145, 145, 102)));
        onDisabledSettings.SetValue(SwitchSettings.TrackStrokeProperty, FindResource("Gray500"));

        var offDisabledSettings = new SwitchSettings();
        offDisabledSettings.SetValue(SwitchSettings.ThumbBackgroundProperty, FindResource("Gray400"));
        offDisabledSettings.SetValue(SwitchSettings.ThumbStrokeProperty, FindResource("Gray500"));
        offDisabledSettings.SetValue(SwitchSettings.TrackBackgroundProperty, new SolidColorBrush(Color.FromRgba(145, 145, 145, 102)));
        offDisabledSettings.SetValue(SwitchSettings.TrackStrokeProperty, FindResource("Gray500"));

        var commonStates = new VisualStateGroup { Name = "CommonStates" };
        commonStates.States.Add(CreateSwitchState("On", onSettings));
        commonStates.States.Add(CreateSwitchState("Off", offSettings));
        commonStates.States.Add(CreateSwitchState("OnDisabled", onDisabledSettings));
        commonStates.States.Add(CreateSwitchState("OffDisabled", offDisabledSettings));

        var switchStateGroups = new VisualStateGroupList();
        switchStateGroups.Add(commonStates);

        var switchStyle = new Style(typeof(SfSwitch));
        switchStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = switchStateGroups });
        root.Resources.Add(switchStyle);

        var content = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };

        var backgroundGlyph = new FontImageSource { FontFamily = "FA" };
        backgroundGlyph.SetValue(FontImageSource.GlyphProperty, FindResource("route"));
        backgroundGlyph.SetValue(FontImageSource.ColorProperty, FindResource("SystemImageButtonForeground"));
        backgroundGlyph.Size = 164d;

        var backgroundImage = new Image
        {
            HeightRequest = 180d,
            WidthRequest = 180d,
            VerticalOptions = LayoutOptions.End,
            HorizontalOptions = LayoutOptions.End,
            Margin = new Thickness(0d, 0d, 12d, 192d),
            Opacity = 0.1,
            Source = backgroundGlyph
        };
        content.Children.Add(backgroundImage);

        var layout = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(40d)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(new GridLength(2d)),
                new ColumnDefinition(new GridLength(40d)),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var inputTemplate = CreateRouteMapItemTemplate();
        layout.Children.Add(CreateRoutingPanel(1, 92d, "InputRouteMapItems", inputTemplate, headerLabelStyle));

        var trackTemplate = new DataTemplate(new fc().LoadDataTemplate);
        layout.Children.Add(CreateRoutingPanel(4, 72d, "TrackRouteMapItems", trackTemplate, headerLabelStyle));

        var inputSpacer = new Border();
        Grid.SetColumn(inputSpacer, 0);
        layout.Children.Add(inputSpacer);

        layout.Children.Add(CreateSideHeader(0, "Input Routing", -26d));

        var outputSpacerHost = new Grid();
        Grid.SetColumn(outputSpacerHost, 3);
        outputSpacerHost.Children.Add(new Border());
        layout.Children.Add(outputSpacerHost);

        layout.Children.Add(CreateSideHeader(3, "Output Routing", -31d));

        content.Children.Add(layout);
        root.Children.Add(content);
        Children.Add(root);
    }

    /// <summary>
    /// The state name is the one the switch's visual state manager switches to (On, Off,
    /// OnDisabled, OffDisabled), and each state replaces the whole SwitchSettings object.
    /// </summary>
    private static VisualState CreateSwitchState(string name, SwitchSettings settings)
    {
        var state = new VisualState { Name = name };
        state.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = settings });
        return state;
    }

    /// <summary>
    /// firstColumnWidth must equal the name column of the matching item template, for example 92
    /// for inputs and 72 for tracks, or the header labels drift away from their switch columns.
    /// </summary>
    private static Grid CreateRoutingPanel(int column, double firstColumnWidth, string itemsPath, DataTemplate itemTemplate, Style headerStyle)
    {
        var panel = new Grid();
        Grid.SetColumn(panel, column);
        // Uses a dynamic resource so the panel picks up a later change to the app's "taskItemGrid"
        // style.
        panel.SetDynamicResource(VisualElement.StyleProperty, "taskItemGrid");

        var body = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            Margin = new Thickness(12d, 0d)
        };

        // Column 0 stays empty above the item names; columns 1 to 7 follow the same output order
        // as the switch cells in each template row.
        var header = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(firstColumnWidth)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        Grid.SetRow(header, 0);
        header.Children.Add(CreateHeaderCell(1, CreateBoundHeaderLabel("MainLeftHeaderText", headerStyle), null));
        // The right-channel header cells bind to the same Show* flags as the matching switch
        // cells, so hiding a right channel removes its header and its switches together.
        header.Children.Add(CreateHeaderCell(2, CreateBoundHeaderLabel("MainRightHeaderText", headerStyle), "ShowMainRight"));
        header.Children.Add(CreateHeaderCell(3, CreateBoundHeaderLabel("Sub1LeftHeaderText", headerStyle), null));
        header.Children.Add(CreateHeaderCell(4, CreateBoundHeaderLabel("Sub1RightHeaderText", headerStyle), "ShowSub1Right"));
        header.Children.Add(CreateHeaderCell(5, CreateBoundHeaderLabel("Sub2LeftHeaderText", headerStyle), null));
        header.Children.Add(CreateHeaderCell(6, CreateBoundHeaderLabel("Sub2RightHeaderText", headerStyle), "ShowSub2Right"));
        // Only the phones header is fixed text; the other headers come from bound properties.
        header.Children.Add(CreateHeaderCell(7, new Label { Text = "Phones", Style = headerStyle }, null));
        body.Children.Add(header);

        var items = new VerticalStackLayout();
        Grid.SetRow(items, 1);
        // The items path resolves against the inherited binding context, which holds the view
        // model set in View_BindingContextChanged.
        items.SetBinding(BindableLayout.ItemsSourceProperty, itemsPath);
        BindableLayout.SetItemTemplate(items, itemTemplate);
        body.Children.Add(items);

        panel.Children.Add(body);
        return panel;
    }

    private static Label CreateBoundHeaderLabel(string textPath, Style headerStyle)
    {
        var label = new Label();
        label.SetBinding(Label.TextProperty, textPath);
        label.Style = headerStyle;
        return label;
    }

    /// <summary>
    /// visiblePath is null for columns that always show; only the right-channel columns pass a
    /// path.
    /// </summary>
    private static Border CreateHeaderCell(int column, Label label, string visiblePath)
    {
        var cell = new Border { WidthRequest = 80d };
        Grid.SetColumn(cell, column);
        if (visiblePath != null)
        {
            cell.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
        }
        cell.Stroke = Brush.Transparent;
        cell.Content = label;
        return cell;
    }

    /// <summary>
    /// Spans the narrow side column and the panel next to it, and the label is turned 270 degrees
    /// to read bottom to top; the negative left margin pulls the rotated text back into the 40-wide
    /// side column.
    /// </summary>
    private static Grid CreateSideHeader(int column, string text, double leftMargin)
    {
        var host = new Grid { HorizontalOptions = LayoutOptions.Start };
        Grid.SetColumn(host, column);
        Grid.SetColumnSpan(host, 2);

        var label = new Label
        {
            Text = text,
            LineBreakMode = LineBreakMode.NoWrap
        };
        label.SetDynamicResource(VisualElement.StyleProperty, "TaskViewHeaderLabel");
        label.Rotation = 270d;
        label.VerticalOptions = LayoutOptions.Center;
        label.HorizontalOptions = LayoutOptions.Start;
        label.Margin = new Thickness(leftMargin, 0d, 0d, 0d);

        host.Children.Add(label);
        return host;
    }

    /// <summary>
    /// Returns null when there is no running application or the key is absent, so setters built
    /// from it get a null value.
    /// </summary>
    private static object FindResource(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Kept equal to the 80 used for header cells so switches sit under their headers.
    /// </summary>
    private const double RouteSwitchWidth = 80d;

    private DataTemplate CreateRouteMapItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var row = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(92d)),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                }
            };
            // Binding the row to IsVisible hides the whole row, so a hidden item takes up no space
            // in the stack.
            row.SetBinding(VisualElement.IsVisibleProperty, nameof(RouteMapItem.IsVisible));

            var nameLabel = new Label();
            nameLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(RouteMapItem.IsVisible));
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, nameof(RouteMapItem.Name));
            // If no DialogLabel style is found, the name label keeps its default style.
            var dialogLabelStyle = FindStyle("DialogLabel");
            if (dialogLabelStyle != null)
            {
                nameLabel.Style = dialogLabelStyle;
            }
            row.Children.Add(nameLabel);

            row.Children.Add(CreateRouteSwitchCell(1, nameof(RouteMapItem.RouteMainLeftBool)));
            row.Children.Add(CreateRouteSwitchCell(2, nameof(RouteMapItem.RouteMainRightBool), nameof(RouteMapItem.ShowMainRight)));
            row.Children.Add(CreateRouteSwitchCell(3, nameof(RouteMapItem.RouteSub1LeftBool)));
            row.Children.Add(CreateRouteSwitchCell(4, nameof(RouteMapItem.RouteSub1RightBool), nameof(RouteMapItem.ShowSub1Right)));
            row.Children.Add(CreateRouteSwitchCell(5, nameof(RouteMapItem.RouteSub2LeftBool)));
            row.Children.Add(CreateRouteSwitchCell(6, nameof(RouteMapItem.RouteSub2RightBool), nameof(RouteMapItem.ShowSub2Right)));
            // Only the phones switch gets an enabled binding, so it alone can be greyed out; it
            // then uses the OnDisabled and OffDisabled states.
            row.Children.Add(CreateRouteSwitchCell(7, nameof(RouteMapItem.RoutePhonesBool), null, nameof(RouteMapItem.RoutePhonesIsEnabled)));

            return row;
        });
    }

    /// <summary>
    /// Visibility is bound on the border and enablement on the switch, so a hidden cell also hides
    /// its switch.
    /// </summary>
    private static Border CreateRouteSwitchCell(int column, string isOnPath, string? isVisiblePath = null, string? isEnabledPath = null)
    {
        var cell = new Border
        {
            WidthRequest = RouteSwitchWidth
        };
        Grid.SetColumn(cell, column);
        if (isVisiblePath != null)
        {
            cell.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
        }

        var routeSwitch = new SfSwitch();
        routeSwitch.SetBinding(SfSwitch.IsOnProperty, isOnPath);
        if (isEnabledPath != null)
        {
            routeSwitch.SetBinding(VisualElement.IsEnabledProperty, isEnabledPath);
        }

        cell.Content = routeSwitch;
        return cell;
    }

    /// <summary>
    /// Looks in this view's own resources first, then in the application's; a found value that is
    /// not a Style gives null.
    /// </summary>
    private Style? FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var localValue))
        {
            return localValue as Style;
        }
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
        {
            return appValue as Style;
        }
        return null;
    }

    private sealed partial class fc
    {
        /// <summary>
        /// Track rows use the same seven output columns as the input rows, but with a 72-wide name
        /// column to match the track panel header.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var grid = new Grid();
            grid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(new GridLength(72)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto));
            grid.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

            var label = new Label();
            Grid.SetColumn(label, 0);
            label.SetBinding(Label.TextProperty, "Name");
            // Looks only in the application resources for the label style, and leaves the default
            // style when the key is missing.
            if (Application.Current?.Resources.TryGetValue("DialogLabel", out var style) == true)
                label.Style = (Style)style;
            grid.Children.Add(label);

            grid.Children.Add(CreateSwitchCell(1, "RouteMainLeftBool"));
            grid.Children.Add(CreateSwitchCell(2, "RouteMainRightBool", visiblePath: "ShowMainRight"));
            grid.Children.Add(CreateSwitchCell(3, "RouteSub1LeftBool"));
            grid.Children.Add(CreateSwitchCell(4, "RouteSub1RightBool", visiblePath: "ShowSub1Right"));
            grid.Children.Add(CreateSwitchCell(5, "RouteSub2LeftBool"));
            grid.Children.Add(CreateSwitchCell(6, "RouteSub2RightBool", visiblePath: "ShowSub2Right"));
            grid.Children.Add(CreateSwitchCell(7, "RoutePhonesBool", enabledPath: "RoutePhonesIsEnabled"));

            return grid;
        }

        private static Border CreateSwitchCell(int column, string isOnPath, string? visiblePath = null, string? enabledPath = null)
        {
            var border = new Border();
            Grid.SetColumn(border, column);
            // The width is the same 80 as the header cells, which keeps the track columns aligned.
            border.WidthRequest = 80.0;
            if (visiblePath != null)
                border.SetBinding(VisualElement.IsVisibleProperty, visiblePath);

            var sfSwitch = new SfSwitch();
            sfSwitch.SetBinding(SfSwitch.IsOnProperty, isOnPath);
            if (enabledPath != null)
                sfSwitch.SetBinding(VisualElement.IsEnabledProperty, enabledPath);

            border.Content = sfSwitch;
            return border;
        }
    }
}
