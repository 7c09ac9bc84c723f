// Stand-in for Syncfusion.Maui.Core.Internals.RightTapEventArgs: where a secondary tap fell.
namespace Syncfusion.Maui.Core.Internals
{
    public partial class RightTapEventArgs : EventArgs
    {
        public RightTapEventArgs(Point tapPoint) => TapPoint = tapPoint;

        public Point TapPoint { get; }
    }
}
