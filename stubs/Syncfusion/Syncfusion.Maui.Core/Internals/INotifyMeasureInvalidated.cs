// Stand-in for Syncfusion.Maui.Core.Internals.INotifyMeasureInvalidated: told when a descendant's measure becomes invalid.
namespace Syncfusion.Maui.Core.Internals
{
    public partial interface INotifyMeasureInvalidated
    {
        void MeasureInvaidated();
    }
}
