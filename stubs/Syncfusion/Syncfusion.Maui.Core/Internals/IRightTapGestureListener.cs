// Stand-in for Syncfusion.Maui.Core.Internals.IRightTapGestureListener: receives secondary-button taps.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface IRightTapGestureListener : IGestureListener
    {
        void OnRightTap(RightTapEventArgs e);
    }
}
