using Microsoft.Maui.Controls;
using RC600_Editor.RCDrummer.Classes;
#nullable disable
namespace RC600_Editor.RCDrummer.Views
{
    public partial class DrumTrackListView : ContentView
    {
        private RcRhythmEditor rhythmEditor;


        public DrumTrackListView()
        {
            InitializeComponent();
        }


        private void ListView_ItemTapped(object sender, TappedEventArgs e)
        {

            if (rhythmEditor == null)
            {
                // Cached from the list's binding context on first tap; while that isn't an editor,
                // each tap retries.
                rhythmEditor = listView.BindingContext as RcRhythmEditor;
            }
            if (rhythmEditor == null || sender == null) return;

            // The tapped element's binding context is its track.
            var track = (sender as VisualElement).BindingContext as RcRhythmTrack;
            if (track != null && rhythmEditor.SelectedTrack != track)
            {
                rhythmEditor.SelectedTrack = track;
            }
        }


    }
}
