using Microsoft.Maui.Controls;
using RC600_Editor.RCDrummer.Classes;
using GridMode = RC600_Editor.RCDrummer.Classes.GridMode;

namespace RC600_Editor.RCDrummer.Views;

public partial class DrumGridView : ContentView
{
}
