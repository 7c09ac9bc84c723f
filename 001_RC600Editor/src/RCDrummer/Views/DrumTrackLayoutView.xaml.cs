using System.Data;
using RC600_Editor.RCDrummer.Classes;
#if WINDOWS
using Windows.System;
#endif

namespace RC600_Editor.RCDrummer.Views;

public partial class DrumTrackLayoutView : ContentView
{
    public DrumTrackLayoutView()
    {
        InitializeComponent();
        Loaded  += OnLoaded;
        Unloaded += OnUnloaded;
    }

    void OnLoaded(object sender, EventArgs e)
    {
#if WINDOWS
        if (Application.Current?.Windows.FirstOrDefault()?.Handler?.PlatformView is Microsoft.UI.Xaml.Window w)
        {
            // Remove before adding so that a repeated Loaded event never attaches the handler
            // twice, which would run PlayCommand twice per key press.
            w.Content.KeyDown -= OnWindowKeyDown;
            w.Content.KeyDown += OnWindowKeyDown;
        }
#endif
    }

    void OnUnloaded(object sender, EventArgs e) => DetachKeyHandler();

    void DetachKeyHandler()
    {
        var currentPart = GetSelectedPart();
        // Stop playback when the view unloads.
        if (currentPart != null && currentPart.IsPlaying)
        {
            currentPart.Stop();
        }

#if WINDOWS
        if (Application.Current?.Windows.FirstOrDefault()?.Handler?.PlatformView is Microsoft.UI.Xaml.Window w)
            w.Content.KeyDown -= OnWindowKeyDown;
#endif
    }

    RcRhythmTrackPart GetSelectedPart()
    {
        var editor = BindingContext as RcRhythmEditor;
        return editor?.SelectedTrack?.SelectedTrackPart;
    }

#if WINDOWS
    void OnWindowKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
    {
        if (e.Key != VirtualKey.Space) return;

        // Marked handled before any check, so Space never reaches the focused control, such as the
        // Bars entry, even when no part is selected.
        e.Handled = true;
        var part = GetSelectedPart();
        // Play and Stop both bind PlayCommand, so Space toggles playback.
        if (part?.PlayCommand?.CanExecute(null) == true)
            part.PlayCommand.Execute(null);
    }
#endif

    private async void dataGrid_CellTapped(object sender, Syncfusion.Maui.DataGrid.DataGridCellTappedEventArgs e)
    {
        // if first row or first column do nothing
        if (e.RowColumnIndex.RowIndex == 0 || e.RowColumnIndex.ColumnIndex == 0) return;

        var row = e.RowData as DataRowView;
        var rowType = row.Row[e.RowColumnIndex.ColumnIndex + 2];
        if (rowType is RcInstrumentRow)
        {
            await (rowType as RcInstrumentRow).PlayNote();
        }
    }

    private async void ButtonTest_Clicked(object sender, EventArgs e)
    {

    }

    private void dataGrid_SelectionChanged(object sender, Syncfusion.Maui.DataGrid.DataGridSelectionChangedEventArgs e)
    {

    }
}
