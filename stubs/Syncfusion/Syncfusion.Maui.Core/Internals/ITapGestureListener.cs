// Stand-in for Syncfusion.Maui.Core.Internals.ITapGestureListener: receives single taps.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface ITapGestureListener : IGestureListener
    {
        void OnTap(TapEventArgs e);

        void ShouldHandleTap(object view)
        {
        }
    }
}
