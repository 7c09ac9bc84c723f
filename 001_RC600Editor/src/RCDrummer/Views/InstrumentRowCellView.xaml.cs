using Microsoft.Maui.Controls;

namespace RC600_Editor.RCDrummer.Views
{
    public partial class InstrumentRowCellView : ContentView
    {
        /// <summary>
        /// Layout and bindings come from the paired XAML markup file.
        /// </summary>
        public InstrumentRowCellView()
        {
            // Must run first, since it builds the XAML layout.
            InitializeComponent();
        }
    }
}
