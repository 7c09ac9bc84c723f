using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// The glyphs of the navigation buttons. They are plain text characters, so any font shows them.
    /// </summary>
    internal static class FontIcons
    {
        /// <summary>
        /// Puts the glyph of the named button (FirstPage, PreviousPage, NextPage, LastPage) on the label.
        /// </summary>
        internal static void GetNavigationButtonIcons(string name, Label label)
        {
            label.Text = name switch
            {
                "FirstPage" => "\u00AB",
                "PreviousPage" => "\u2039",
                "NextPage" => "\u203A",
                "LastPage" => "\u00BB",
                _ => label.Text,
            };
        }
    }
}
