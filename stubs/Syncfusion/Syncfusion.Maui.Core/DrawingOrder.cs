// Stand-in for Syncfusion.Maui.Core.DrawingOrder: whether an SfView draws below or above its children.
namespace Syncfusion.Maui.Core
{
    public enum DrawingOrder
    {
        BelowContent,
        AboveContent,
    }
}
