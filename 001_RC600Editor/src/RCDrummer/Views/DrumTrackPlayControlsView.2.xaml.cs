using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.RCDrummer.Views;

/// <summary>
/// Reusable play-control strip for a single rhythm track.
/// Binds to an RcRhythmTrack (kit, sound font, tempo, time signature, grid resolution)
/// and to the RcRhythmEditor's MIDI device selection.
/// </summary>
public partial class DrumTrackPlayControlsView : ContentView
{
}
