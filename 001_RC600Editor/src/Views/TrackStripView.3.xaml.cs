using Microsoft.Maui.Controls;

namespace RC600_Editor.Views;

public partial class TrackStripView : ContentView
{
    /// <summary>
    /// Nested helper that pairs a text value with a true flag.
    /// </summary>
    private sealed class FlaggedTextFactory
    {
        /// <summary>
        /// Flag is always true; text is passed through unchanged, even null.
        /// </summary>
        private static (string, bool) CreateFlagged(string text) => (text, true);
    }
}
