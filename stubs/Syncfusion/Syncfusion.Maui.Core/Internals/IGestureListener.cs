// Stand-in for Syncfusion.Maui.Core.Internals.IGestureListener: the mark of a view's gesture listener.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface IGestureListener
    {
    }
}
