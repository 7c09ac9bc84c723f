/*
 * Draws the routing map for one RouteMapItem, which is taken from the view's BindingContext. At
 * construction, checkboxes and a name entry are bound to the item's properties by name. When the
 * view loads, change handlers are attached, and each change rebuilds the map. BuildPorts turns the
 * item's visibility and route flags into PortModel entries placed by lane and side. ApplyPorts
 * passes those ports, along with an application-level palette if one is registered, to the
 * RouteMap control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.ListView;
using MetroLog;
using RC600_Editor.Classes;

namespace RC600_Editor.Views {
    public partial class RouteMapItemView : Grid {
        /// <summary>
        /// Bindings are set here, before any context exists, because they resolve by property name
        /// against whatever BindingContext is assigned later; event wiring waits for Loaded.
        /// </summary>
        public RouteMapItemView() {
            InitializeComponent();
            BindRouteItem();
            Loaded += OnLoaded;
        }

        /// <summary>
        /// Set on the first Loaded so a later Loaded on the same view does not attach every handler
        /// again, which would make ApplyPorts run several times per change.
        /// </summary>
        bool _wired;

        /// <summary>
        /// Right-channel checkboxes get both a visibility binding and a checked binding, while
        /// left-channel ones only get a checked binding. Both PedalMonitorVisibility and
        /// VolTrigVisibility follow the same IsVisible flag.
        /// </summary>
        void BindRouteItem () {
            PedalMonitorVisibility.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.IsVisible));
            VolTrigVisibility.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.IsVisible));
            SourceFX3Name.SetBinding(InputView.TextProperty, nameof(RouteMapItem.Name));

            RouteMainLeftBoolCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RouteMainLeftBool));
            RouteMainRightBoolCheck.SetBinding(VisualElement.IsVisibleProperty, nameof(RouteMapItem.ShowMainRight));
            RouteMainRightBoolCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RouteMainRightBool));

            RouteSub1LeftBoolCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RouteSub1LeftBool));
            RouteSub1RightBoolCheck.SetBinding(VisualElement.IsVisibleProperty, nameof(RouteMapItem.ShowSub1Right));
            RouteSub1RightBoolCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RouteSub1RightBool));

            RouteSub2LeftBoolCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RouteSub2LeftBool));
            RouteSub2RightBoolCheck.SetBinding(VisualElement.IsVisibleProperty, nameof(RouteMapItem.ShowSub2Right));
            RouteSub2RightBoolCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RouteSub2RightBool));

            RoutePhonesBoolCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RoutePhonesBool));
            RoutePhonesIsEnabledCheck.SetBinding(CheckBox.IsCheckedProperty, nameof(RouteMapItem.RoutePhonesIsEnabled));
        }

        void OnLoaded (object? sender, EventArgs e) {
            if (_wired)
                return;
            _wired = true;

            WireEditCheckBox(SourceFX3Visibility);
            WireEditCheckBox(SourceMonitorVisibility);
            WireEditCheckBox(PedalMonitorVisibility);
            WireEditCheckBox(VolTrigVisibility);

            // Editing the name rebuilds the map even though BuildPorts does not read the name.
            SourceFX3Name.TextChanged += (_, __) => ApplyPorts();

            WireToggle(RouteFXLeftBoolCheck);
            WireToggle(RouteFXRightBoolCheck);
            WireToggle(RouteMainLeftBoolCheck);
            WireToggle(RouteMainRightBoolCheck);
            WireToggle(RouteSub1LeftBoolCheck);
            WireToggle(RouteSub1RightBoolCheck);
            WireToggle(RouteSub1MixerLeftBoolCheck);
            WireToggle(RouteSub1MixerRightBoolCheck);
            WireToggle(RouteSub2LeftBoolCheck);
            WireToggle(RouteSub2RightBoolCheck);
            WireToggle(RouteSub2MixerLeftBoolCheck);
            WireToggle(RouteSub2MixerRightBoolCheck);
            WireToggle(RouteAnalogInLeftBoolCheck);
            WireToggle(RouteAnalogInRightBoolCheck);
            WireToggle(RouteBassInLeftBoolCheck);
            WireToggle(RouteBassInRightBoolCheck);
            WireToggle(RouteUSB1LeftBoolCheck);
            WireToggle(RouteUSB1RightBoolCheck);
            WireToggle(RouteUSB2LeftBoolCheck);
            WireToggle(RouteUSB2RightBoolCheck);
            WireToggle(RouteAES1LeftBoolCheck);
            WireToggle(RouteAES1RightBoolCheck);
            WireToggle(RouteAES2LeftBoolCheck);
            WireToggle(RouteAES2RightBoolCheck);
            WireToggle(RouteWirelessLeftBoolCheck);
            WireToggle(RouteWirelessRightBoolCheck);
            WireToggle(RoutePhonesBoolCheck);

            // The flag is written to the item before ApplyPorts runs, because BuildPorts reads
            // RoutePhonesIsEnabled to decide whether the phones ports exist at all.
            RoutePhonesIsEnabledCheck.CheckedChanged += (s, _) => {
                if (s is CheckBox c && c.BindingContext is RouteMapItem item)
                    item.RoutePhonesIsEnabled = c.IsChecked;
                ApplyPorts();
            };

            // Only the context present at load time is subscribed, and the handler is never
            // removed. If an item raises PropertyChanged, the map rebuilds, including for edits
            // made outside this view.
            if (BindingContext is INotifyPropertyChanged inpc)
                inpc.PropertyChanged += (_, __) => ApplyPorts();

            ApplyPorts();
        }

        /// <summary>
        /// This handler copies the check state into item.IsVisible but does not rebuild the map
        /// itself. The FX ports change only when the item raises PropertyChanged or another handler
        /// calls ApplyPorts.
        /// </summary>
        static void WireEditCheckBox (CheckBox cb) {
            cb.CheckedChanged += (s, _) => {
                if (s is CheckBox c && c.BindingContext is RouteMapItem item)
                    item.IsVisible = c.IsChecked;
            };
        }

        /// <summary>
        /// This handler writes nothing to the item; it only rebuilds, so the new map reflects
        /// whatever the item holds when the event fires.
        /// </summary>
        void WireToggle (CheckBox cb) {
            cb.CheckedChanged += (s, _) => {
                if (s is CheckBox c && c.BindingContext is RouteMapItem)
                    ApplyPorts();
            };
        }

        /// <summary>
        /// With no RouteMapItem as context, the method returns an empty list, and SetPorts receives
        /// no ports. The last PortModel argument is the port's route flag.
        /// </summary>
        List<PortModel> BuildPorts () {
            var ports = new List<PortModel>();

            if (BindingContext is not RouteMapItem item)
                return ports;

            // All six FX ports depend only on IsVisible; the FX 3 and FX 2 ports are always
            // created with a false route flag.
            if (item.IsVisible) ports.Add(new PortModel("FX1L", "FX 1 Left", PortLane.Top, PortSide.Left,   PortRole.Source, item.RouteFXLeftBool));
            if (item.IsVisible) ports.Add(new PortModel("FX1R", "FX 1 Right", PortLane.Top, PortSide.Right, PortRole.Source, item.RouteFXRightBool));
            if (item.IsVisible) ports.Add(new PortModel("FX3L", "FX 3 Left", PortLane.Top, PortSide.Left,  PortRole.Source, false));
            if (item.IsVisible) ports.Add(new PortModel("FX3R", "FX 3 Right", PortLane.Top, PortSide.Right, PortRole.Source, false));
            if (item.IsVisible) ports.Add(new PortModel("FX2L", "FX 2 Left", PortLane.Middle, PortSide.Left, PortRole.Source, false));
            if (item.IsVisible) ports.Add(new PortModel("FX2R", "FX 2 Right", PortLane.Middle, PortSide.Right, PortRole.Source, false));
            // Main, submix and submix 2 rows appear only when the item shows their right channel,
            // and a left port also appears whenever its own route is enabled.
            if (item.ShowMainRight || item.RouteMainLeftBool) ports.Add(new PortModel("MainL", "Main L", PortLane.RowMain, PortSide.Left, PortRole.Dest, item.RouteMainLeftBool));
            // For example, with ShowMainRight false and RouteMainLeftBool true, only MainL is
            // added, with its flag true; with both false, neither Main port is added.
            if (item.ShowMainRight) ports.Add(new PortModel("MainR", "Main R", PortLane.RowMain, PortSide.Right, PortRole.Dest, item.RouteMainRightBool));
            if (item.ShowSub1Right || item.RouteSub1LeftBool) ports.Add(new PortModel("S1L", "Submix L", PortLane.RowSub1, PortSide.Left, PortRole.Dest, item.RouteSub1LeftBool));
            if (item.ShowSub1Right) ports.Add(new PortModel("S1R", "Submix R", PortLane.RowSub1, PortSide.Right, PortRole.Dest, item.RouteSub1RightBool));
            if (item.ShowSub2Right || item.RouteSub2LeftBool) ports.Add(new PortModel("S2L", "Submix 2 L", PortLane.RowSub2, PortSide.Left, PortRole.Dest, item.RouteSub2LeftBool));
            if (item.ShowSub2Right) ports.Add(new PortModel("S2R", "Submix 2 R", PortLane.RowSub2, PortSide.Right, PortRole.Dest, item.RouteSub2RightBool));
            // Both phones ports share the single RoutePhonesBool flag, so they always show the
            // same route state.
            if (item.RoutePhonesIsEnabled) ports.Add(new PortModel("PhonesL", "Phones L", PortLane.Bottom, PortSide.Left, PortRole.Dest, item.RoutePhonesBool));
            if (item.RoutePhonesIsEnabled) ports.Add(new PortModel("PhonesR", "Phones R", PortLane.Bottom, PortSide.Right, PortRole.Dest, item.RoutePhonesBool));

            return ports;
        }

        /// <summary>
        /// The palette is looked up on every call. If it is missing or has another type,
        /// ApplyPalette is skipped and RouteMap keeps its previous palette, but the ports are still
        /// set.
        /// </summary>
        void ApplyPorts () {
            var ports = BuildPorts();

            // The comparison with true is needed because the null-conditional call yields a bool?,
            // and a null Application.Current must count as not found.
            if (Application.Current?.Resources.TryGetValue("TerminalMapPalette", out var pv) == true
                && pv is TerminalPalette palette) {

                RouteMap.ApplyPalette(palette);
            }

            RouteMap.SetPorts(ports);
        }
    }
}
