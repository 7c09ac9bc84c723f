// Stand-in for the scroll bar of Syncfusion.Maui.GridCommon.ScrollAxis: how far the view is scrolled and how much it shows.
namespace Syncfusion.Maui.GridCommon.ScrollAxis
{
    public class ScrollInfo
    {
        public double Value { get; set; }

        public double ViewSize { get; set; }
    }
}
