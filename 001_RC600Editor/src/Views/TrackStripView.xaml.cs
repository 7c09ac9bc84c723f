using RC600_Editor.Classes;
using RC600_Editor.ViewModels;
using Microsoft.Maui.Controls;
using Syncfusion.Maui.Buttons;

namespace RC600_Editor.Views;

public partial class TrackStripView : ContentView {
    /// <summary>
    /// Code-behind only loads the XAML; no logic lives in this partial class.
    /// </summary>
    public TrackStripView() => InitializeComponent();
}
