// Stand-in for Syncfusion.Maui.GridCommon.ScrollAxis.VisibleLineInfo: one line on screen, where it lies and how much of it the view cuts off.
namespace Syncfusion.Maui.GridCommon.ScrollAxis
{
    public class VisibleLineInfo
    {
        public VisibleLineInfo(int lineIndex, double origin, double size, double clippedCornerExtent)
        {
            LineIndex = lineIndex;
            Origin = origin;
            Size = size;
            ClippedCornerExtent = clippedCornerExtent;
        }

        public int LineIndex { get; }

        /// <summary>Where the line starts, from the top of all lines.</summary>
        public double Origin { get; }

        public double Size { get; }

        /// <summary>How much of the line lies past the end of the view.</summary>
        public double ClippedCornerExtent { get; }
    }
}
