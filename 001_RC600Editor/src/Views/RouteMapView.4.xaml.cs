using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;

namespace RC600_Editor.Views;

public partial class RouteMapView : Grid
{
    private sealed partial class fc
    {
        /// <summary>
        /// Builds one row of the routing table; every binding path is resolved against the row's
        /// BindingContext, so the item type must expose these property names or the bindings stay
        /// unset.
        /// </summary>
        internal object LoadDataTemplate()
        {
            var grid = new Grid();
            // Column 0 holds the 72-unit name label; columns 1 to 7 are auto-sized switch cells in
            // fixed order: main L/R, sub1 L/R, sub2 L/R, phones.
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
            // The style is applied only when the application resources define "DialogLabel";
            // otherwise the label keeps its default look.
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

        /// <summary>
        /// Visibility is bound on the border so a hidden right switch frees its 80-unit column,
        /// while enabled state is bound on the switch itself.
        /// </summary>
        private static Border CreateSwitchCell(int column, string isOnPath, string? visiblePath = null, string? enabledPath = null)
        {
            var border = new Border();
            Grid.SetColumn(border, column);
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
