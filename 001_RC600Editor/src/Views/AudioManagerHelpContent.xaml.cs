/*
 * Code-behind for a MAUI Grid whose child elements are built from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace RC600_Editor.Views
{
    public partial class AudioManagerHelpContent : Microsoft.Maui.Controls.Grid
    {
        public AudioManagerHelpContent()
        {
            InitializeComponent();
        }
    }
}
