// Stand-in for Syncfusion.Maui.Core.Internals.PointerDeviceType: what the pointer is.
namespace Syncfusion.Maui.Core.Internals
{
    public enum PointerDeviceType
    {
        Touch,
        Mouse,
    }
}
