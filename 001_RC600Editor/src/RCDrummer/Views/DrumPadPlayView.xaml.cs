/*
 * MAUI view whose button forwards a click to the bound rhythm editor so that it shows the drum
 * pad.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using RC600_Editor.RCDrummer.Classes;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Popup;

namespace RC600_Editor.RCDrummer.Views;

public partial class DrumPadPlayView : ContentView
{
    public DrumPadPlayView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// When the binding context is null or not an RcRhythmEditor, the click does nothing.
    /// </summary>
    private void DrumPadWindowButton_Clicked(object sender, EventArgs e) => (BindingContext as RcRhythmEditor)?.ShowDrumPad();
}
