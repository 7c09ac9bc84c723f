// Stand-in for Syncfusion.Maui.Core.Internals.PointerActions: the kinds of pointer action.
namespace Syncfusion.Maui.Core.Internals
{
    public enum PointerActions
    {
        Pressed,
        Moved,
        Released,
        Cancelled,
        Entered,
        Exited,
    }
}
