// Stand-in for Syncfusion.Maui.Core.Internals.PointerEventArgs: one pointer action at a point of the view.
namespace Syncfusion.Maui.Core.Internals
{
    public partial class PointerEventArgs : EventArgs
    {
        public PointerEventArgs(PointerActions action, Point touchPoint, PointerDeviceType pointerDeviceType)
        {
            Action = action;
            TouchPoint = touchPoint;
            PointerDeviceType = pointerDeviceType;
        }

        public PointerActions Action { get; }

        public Point TouchPoint { get; }

        public PointerDeviceType PointerDeviceType { get; }
    }
}
