// Stand-in for Syncfusion.Maui.Core.Internals.TapEventArgs: where a tap fell, in the view's coordinates.
namespace Syncfusion.Maui.Core.Internals
{
    public partial class TapEventArgs : EventArgs
    {
        public TapEventArgs(Point tapPoint) => TapPoint = tapPoint;

        public Point TapPoint { get; }
    }
}
