using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using RC600_Editor.Classes;

namespace RC600_Editor.ViewModels;

/// <summary>
/// View model of a memory's routing map: its route rows (RcFile.GetRouteMap) split into inputs and
/// tracks, with the output headers named as the memory's stereo links make them.
/// </summary>
public class RouteMapViewModel : ObservableObject
{
    public RouteMapViewModel() { }

    public RouteMapViewModel(RcFile rcFile)
    {
        RcFile = rcFile;
        rcFile.GetRouteMap();
        foreach (var item in rcFile.RouteMapItems)
            (item.Section == "Track" ? TrackRouteMapItems : InputRouteMapItems).Add(item);
    }

    public RcFile RcFile { get; }
    public ObservableCollection<RouteMapItem> InputRouteMapItems { get; } = new();
    public ObservableCollection<RouteMapItem> TrackRouteMapItems { get; } = new();

    public bool ShowMainRight => RcFile?.StereoLinkMain != true;
    public bool ShowSub1Right => RcFile?.StereoLinkSub1 != true;
    public bool ShowSub2Right => RcFile?.StereoLinkSub2 != true;

    public string MainLeftHeaderText => ShowMainRight ? "Main L" : "Main";
    public string MainRightHeaderText => "Main R";
    public string Sub1LeftHeaderText => ShowSub1Right ? "Sub 1 L" : "Sub 1";
    public string Sub1RightHeaderText => "Sub 1 R";
    public string Sub2LeftHeaderText => ShowSub2Right ? "Sub 2 L" : "Sub 2";
    public string Sub2RightHeaderText => "Sub 2 R";
}
