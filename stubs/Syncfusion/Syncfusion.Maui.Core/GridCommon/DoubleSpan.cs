// Stand-in for Syncfusion.Maui.GridCommon.ScrollAxis.DoubleSpan: a stretch from Start to End.
namespace Syncfusion.Maui.GridCommon.ScrollAxis
{
    public struct DoubleSpan
    {
        public DoubleSpan(double start, double end)
        {
            Start = start;
            End = end;
        }

        public double Start { get; }

        public double End { get; }
    }
}
