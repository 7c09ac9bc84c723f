using Microsoft.Maui.Controls;
using RC600_Editor.RCDrummer.Classes;

namespace RC600_Editor.RCDrummer.Views;

public partial class DrumGridView : ContentView
{
    private sealed partial class ls
    {
        internal object LoadDataTemplate()
        {
            var instrumentRowCellView = new InstrumentRowCellView();
            instrumentRowCellView.SetBinding(VisualElement.IsVisibleProperty, nameof(RcInstrumentRow.IsVisible));
            // Binds to the whole template item, so the cell's data is the row itself.
            instrumentRowCellView.SetBinding(BindableObject.BindingContextProperty, ".");
            // Every instrument row has the same fixed height.
            instrumentRowCellView.HeightRequest = 66.0;
            return instrumentRowCellView;
        }
    }
}
