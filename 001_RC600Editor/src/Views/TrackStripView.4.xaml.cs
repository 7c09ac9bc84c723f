using Microsoft.Maui.Controls;

namespace RC600_Editor.Views
{
    public partial class TrackStripView : ContentView
    {
        private sealed partial class EntryHelpers
        {
            /// <summary>
            /// Always pairs the given value with true; null value passes through unchanged.
            /// </summary>
            private static (string, bool) ToEnabledEntry(string value) => (value, true);
        }
    }
}
