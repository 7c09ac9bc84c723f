/*
 * Adapts a memory's ROUTING RcValues to check boxes: a *Bool getter reads any value above the
 * value's minimum as on, and its setter writes the maximum or the minimum back into the shared
 * RcValue, then raises PropertyChanged under the Bool property's own name. The Show* and
 * visibility flags are plain notifying properties, all starting true.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RC600_Editor.Classes;

/// <summary>
/// One row of a memory's routing map: a track or input and the ROUTING values that send it to the
/// main, sub 1, sub 2 and phones outputs. Each *Bool turns its value on (its maximum) or off.
/// </summary>
public class RouteMapItem : INotifyPropertyChanged
{
    private string _name;
    /// <summary>
    /// All flags start true, so a row is visible with every right-hand column shown and phones
    /// enabled until a caller turns them off.
    /// </summary>
    private bool _isVisible = true;
    private bool _showMainRight = true;
    private bool _showSub1Right = true;
    private bool _showSub2Right = true;
    private bool _routePhonesIsEnabled = true;

    public RouteMapItem() { }

    public RouteMapItem(string section, string name, string description)
    {
        Section = section;
        // Set through the field, so building the row raises no change notice.
        _name = name;
        Description = description;
    }

    public string Section { get; set; }
    public string Description { get; set; }
    public string Name { get => _name; set { _name = value; OnPropertyChanged(); } }
    public bool IsVisible { get => _isVisible; set { _isVisible = value; OnPropertyChanged(); } }
    public bool ShowMainRight { get => _showMainRight; set { _showMainRight = value; OnPropertyChanged(); } }
    public bool ShowSub1Right { get => _showSub1Right; set { _showSub1Right = value; OnPropertyChanged(); } }
    public bool ShowSub2Right { get => _showSub2Right; set { _showSub2Right = value; OnPropertyChanged(); } }
    public bool RoutePhonesIsEnabled { get => _routePhonesIsEnabled; set { _routePhonesIsEnabled = value; OnPropertyChanged(); } }

    public RcValue RouteMainLeft { get; set; }
    public RcValue RouteMainRight { get; set; }
    public RcValue RouteSub1Left { get; set; }
    public RcValue RouteSub1Right { get; set; }
    public RcValue RouteSub2Left { get; set; }
    public RcValue RouteSub2Right { get; set; }
    public RcValue RoutePhones { get; set; }

    public bool RouteMainLeftBool { get => IsOn(RouteMainLeft); set => SetOn(RouteMainLeft, value); }
    public bool RouteMainRightBool { get => IsOn(RouteMainRight); set => SetOn(RouteMainRight, value); }
    public bool RouteSub1LeftBool { get => IsOn(RouteSub1Left); set => SetOn(RouteSub1Left, value); }
    public bool RouteSub1RightBool { get => IsOn(RouteSub1Right); set => SetOn(RouteSub1Right, value); }
    public bool RouteSub2LeftBool { get => IsOn(RouteSub2Left); set => SetOn(RouteSub2Left, value); }
    public bool RouteSub2RightBool { get => IsOn(RouteSub2Right); set => SetOn(RouteSub2Right, value); }
    public bool RoutePhonesBool { get => IsOn(RoutePhones); set => SetOn(RoutePhones, value); }
    // The FX sends have no value in the memory: they are the route map view's own.
    public bool RouteFXLeftBool { get; set; }
    public bool RouteFXRightBool { get; set; }

    /// <summary>
    /// A missing value reads as off; with a range of 0 to 127, a stored 64 already counts as on.
    /// </summary>
    private static bool IsOn(RcValue value) => value != null && value.Value > value.MinValue;

    private void SetOn(RcValue value, bool on, [CallerMemberName] string name = "")
    {
        // A row without this value ignores the write and raises no notice.
        if (value == null) return;
        // Turning on always writes the maximum, so a stored 64 becomes 127 once the box is set on.
        value.Value = on ? value.MaxValue : value.MinValue;
        // The name is the calling Bool property's, such as RouteMainLeftBool, not the RcValue
        // property's.
        OnPropertyChanged(name);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string name = "") =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
