// Stand-in for Syncfusion.Maui.GridCommon.ScrollAxis.VisibleLinesCollection: the lines on screen, in order.
namespace Syncfusion.Maui.GridCommon.ScrollAxis
{
    public class VisibleLinesCollection : List<VisibleLineInfo>
    {
        public int FirstBodyVisibleIndex => 0;

        public int LastBodyVisibleIndex => Count - 1;
    }
}
