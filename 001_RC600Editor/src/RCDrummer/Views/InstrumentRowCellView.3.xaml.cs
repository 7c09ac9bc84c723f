using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using RC600_Editor.Classes;
using RC600_Editor.RCDrummer.Classes;
using Syncfusion.Maui.ListView;
using RC600_Editor.Services;
using Syncfusion.Maui.Buttons;
using Syncfusion.Maui.Popup;

using static RC600_Editor.RCDrummer.RCDrummerGlobals;
using Syncfusion.Maui.Inputs;

namespace RC600_Editor.RCDrummer.Views
{
    public partial class InstrumentRowCellView
    {
    }
}
