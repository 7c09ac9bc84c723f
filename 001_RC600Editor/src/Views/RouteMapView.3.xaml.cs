using Microsoft.Maui.Controls;
using RC600_Editor.Audio;
using RC600_Editor.Classes;
using RC600_Editor.Models;
using RC600_Editor.Services;
using RC600_Editor.Themes;
using SkiaSharp;
using Syncfusion.Maui.Buttons;
namespace RC600_Editor.Views
{
    /// <summary>
    /// Route map: one row per track with switches for the main, sub and headphone outputs.
    /// </summary>
    public partial class RouteMapView : Grid
    {
        private const double RouteSwitchWidth = 80d;

        private DataTemplate CreateRouteMapItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Column 0 is a fixed 92 units so names of any length start the switches at the
                // same x; the seven Auto columns then each size to an 80-unit cell.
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
                row.SetBinding(VisualElement.IsVisibleProperty, nameof(RouteMapItem.IsVisible));

                var nameLabel = new Label();
                nameLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(RouteMapItem.IsVisible));
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, nameof(RouteMapItem.Name));
                // A missing style is tolerated; the label keeps default styling rather than
                // failing.
                var dialogLabelStyle = FindStyle("DialogLabel");
                if (dialogLabelStyle != null)
                {
                    nameLabel.Style = dialogLabelStyle;
                }
                row.Children.Add(nameLabel);

                row.Children.Add(CreateRouteSwitchCell(1, nameof(RouteMapItem.RouteMainLeftBool)));
                // Only the right-hand switches take a visibility binding; the left switch of each
                // pair always shows.
                row.Children.Add(CreateRouteSwitchCell(2, nameof(RouteMapItem.RouteMainRightBool), nameof(RouteMapItem.ShowMainRight)));
                row.Children.Add(CreateRouteSwitchCell(3, nameof(RouteMapItem.RouteSub1LeftBool)));
                row.Children.Add(CreateRouteSwitchCell(4, nameof(RouteMapItem.RouteSub1RightBool), nameof(RouteMapItem.ShowSub1Right)));
                row.Children.Add(CreateRouteSwitchCell(5, nameof(RouteMapItem.RouteSub2LeftBool)));
                row.Children.Add(CreateRouteSwitchCell(6, nameof(RouteMapItem.RouteSub2RightBool), nameof(RouteMapItem.ShowSub2Right)));
                // Headphones have no right-hand pair, so this cell never hides and instead binds
                // enabled state, keeping the switch visible but locked when the track disallows
                // it.
                row.Children.Add(CreateRouteSwitchCell(7, nameof(RouteMapItem.RoutePhonesBool), null, nameof(RouteMapItem.RoutePhonesIsEnabled)));

                return row;
            });
        }

        /// <summary>
        /// Wraps one route switch in a fixed-width Border so every switch column lines up across
        /// rows. A visibility path hides the whole cell; an enabled path only greys out the switch,
        /// leaving its column in place.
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
        /// Looks in this view's resources first, then the application's. A key found locally stops
        /// the search even when its value is not a Style, in which case null is returned.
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
    }
}
