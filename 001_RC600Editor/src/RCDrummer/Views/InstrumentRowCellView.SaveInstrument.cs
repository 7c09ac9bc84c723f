/*
 * Writes the bound row's chosen instrument name, velocity and metronome flag into its selected
 * pad, and does nothing when the view's binding context is not an RcInstrumentRow.
 */
using Microsoft.Maui.Controls.Xaml;
using RC600_Editor.Behaviors;
using RC600_Editor.Classes;
using RC600_Editor.Converters;
using RC600_Editor.RCDrummer.Classes;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Inputs;
using Syncfusion.Maui.Sliders;

namespace RC600_Editor.RCDrummer.Views
{
    public partial class InstrumentRowCellView : ContentView
    {
        private void SaveInstrument()
        {
            RcInstrumentRow? row = BindingContext as RcInstrumentRow;
            if (row != null)
            {
                // IsSame is set from HasPatch first, so the third argument below ends up equal to
                // HasPatch.
                row.IsSame = row.SelectedPad.HasPatch;
                row.SelectedPad.SavePad(row.SelectedInstrument.ToString(), row.Velocity, row.SelectedPad.HasPatch && row.IsSame, row.IsMetronome);
            }
        }
    }
}
