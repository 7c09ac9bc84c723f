/*
 * Shows the tracks of an RcFile as strip views. Whenever the view's binding context becomes an
 * RcFile, each strip gets a TaskTrackViewModel, which is reused if the strip already has one, and
 * that model is given a name and attached to the file. The sixth strip is made visible and bound
 * only when the file's Is600 flag is set. Any other kind of binding context leaves the strips as
 * they were.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using RC600_Editor.Classes;
using RC600_Editor.ViewModels;

namespace RC600_Editor.Views;

public partial class TaskViewSectionTracks : ContentView, INotifyPropertyChanged
{
    private bool _showTrack6 = true;
    public bool ShowTrack6 { get => _showTrack6; set { _showTrack6 = value; OnPropertyChanged(nameof(ShowTrack6)); } }

    public TaskViewSectionTracks()
    {
        InitializeComponent();
        BindingContextChanged += View_BindingContextChanged;
    }

    private void View_BindingContextChanged(object? sender, EventArgs e)
    {
        if (BindingContext is RcFile PreviewRcFile)
        {
            UpdateBindings(PreviewRcFile);
        }
    }

    private void UpdateBindings(RcFile rcFile)
    {
        if (rcFile == null) return;

        ShowTrack6 = rcFile.Is600;
        UpdateTrackBinding(Track1View, "Track 1", rcFile);
        UpdateTrackBinding(Track2View, "Track 2", rcFile);
        UpdateTrackBinding(Track3View, "Track 3", rcFile);
        UpdateTrackBinding(Track4View, "Track 4", rcFile);
        UpdateTrackBinding(Track5View, "Track 5", rcFile);
        // When Is600 is false, this strip is hidden and its view model is not attached to the new
        // file.
        Track6View.IsVisible = ShowTrack6;
        if (ShowTrack6) UpdateTrackBinding(Track6View, "Track 6", rcFile);
    }
    private void UpdateTrackBinding(TrackStripView trackView, string trackName, RcFile rcFile)
    {
        if (trackView == null) return;

        // Any other context object is replaced, so the type check below always succeeds.
        if (trackView.BindingContext == null || !(trackView.BindingContext is TaskTrackViewModel))
        {
            trackView.BindingContext = new TaskTrackViewModel();
        }
        if (trackView.BindingContext is TaskTrackViewModel strip)
        {
            strip.TrackName = trackName;
            strip.Attach(rcFile);
        }
    }
}
