/*
 * Forwards the play button's click to the bound rhythm editor's play command, writing a console
 * line for each branch so a click that does nothing can be traced.
 */
using System;
using Syncfusion.Maui.Inputs;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Controls;
using RC600_Editor.RCDrummer.Classes;
using RC600_Editor.Services;

namespace RC600_Editor.RCDrummer.Views
{
    /// <summary>
    /// Reusable play-control strip for a single rhythm track.
    /// Binds to an RcRhythmTrack (kit, sound font, tempo, time signature, grid resolution)
    /// and to the RcRhythmEditor's MIDI device selection.
    /// </summary>
    public partial class DrumTrackPlayControlsView : ContentView
    {
        public DrumTrackPlayControlsView()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }

        private async void PlayButton_Clicked(object? sender, EventArgs e)
        {
            System.Console.WriteLine("*** BUTTON: PlayButton_Clicked - Direct event handler ***");
            
            // Only an RcRhythmEditor binding context can start playback; any other context, or
            // none, just logs.
            if (BindingContext is RcRhythmEditor editor)
            {
                System.Console.WriteLine("*** BUTTON: Found RcRhythmEditor, executing command ***");
                // Comparing to true sends two cases to the else branch: a null command, where the
                // null-conditional yields null, and a command that reports it cannot run.
                if (editor.PlaySelectedTrackCommand?.CanExecute(null) == true)
                {
                    System.Console.WriteLine("*** BUTTON: Command can execute, executing now ***");
                    // Passes null, the same parameter checked by CanExecute above.
                    editor.PlaySelectedTrackCommand.Execute(null);
                }
                else
                {
                    System.Console.WriteLine("*** BUTTON: Command cannot execute or is null ***");
                }
            }
            else
            {
                // Logs the actual context's type name, or "null" when no context is set.
                System.Console.WriteLine($"*** BUTTON: BindingContext is not RcRhythmEditor, it's {BindingContext?.GetType().Name ?? "null"} ***");
            }
        }
    }
}
