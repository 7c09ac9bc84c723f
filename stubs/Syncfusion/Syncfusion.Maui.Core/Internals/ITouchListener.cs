// Stand-in for Syncfusion.Maui.Core.Internals.ITouchListener: receives raw pointer actions.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface ITouchListener
    {
        /// <summary>True while the listener keeps the touch to itself.</summary>
        bool IsTouchHandled => false;

        void OnTouch(PointerEventArgs e);
    }
}
