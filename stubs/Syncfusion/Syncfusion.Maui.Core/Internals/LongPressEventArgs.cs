// Stand-in for Syncfusion.Maui.Core.Internals.LongPressEventArgs: where a long press is held.
namespace Syncfusion.Maui.Core.Internals
{
    public partial class LongPressEventArgs : EventArgs
    {
        public LongPressEventArgs(Point touchPoint) => TouchPoint = touchPoint;

        public Point TouchPoint { get; }
    }
}
