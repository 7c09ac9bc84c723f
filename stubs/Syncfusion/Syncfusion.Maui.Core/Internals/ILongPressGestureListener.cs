// Stand-in for Syncfusion.Maui.Core.Internals.ILongPressGestureListener: receives presses held in place.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface ILongPressGestureListener : IGestureListener
    {
        void OnLongPress(LongPressEventArgs e);
    }
}
