using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
namespace RC600_Editor.RCDrummer.Views;
public partial class DrumGridView : ContentView
{
    private sealed partial class PatternState
    {
        /// <summary>
        /// Does no work itself; field initializers in any partial part still run.
        /// </summary>
        public PatternState()
        {
        }
    }
}
