// Stand-in for Syncfusion.Maui.Core.Internals.IDoubleTapGestureListener: receives double taps.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface IDoubleTapGestureListener : IGestureListener
    {
        void OnDoubleTap(TapEventArgs e);
    }
}
