/*
 * Shows the connected drive's memory list and forwards each menu click to that drive or to its
 * selected memory. Copy and paste go through the system clipboard as plain text, one file name per
 * line. Deleting all wavs asks for confirmation first. CreateMemoryItemTemplate builds each list
 * row: a tick box, number, unsaved-changes dot and name, with drag and drop bound to the row's
 * RcFile commands.
 */
using CommunityToolkit.Mvvm.ComponentModel;

using CommunityToolkit.Mvvm.Input;

using Microsoft.Maui;

using Microsoft.Maui.Controls;

using Microsoft.Maui.Controls.Shapes;

using Microsoft.Maui.Graphics;

using RC600_Editor.Classes;

using RC600_Editor.Services;





namespace RC600_Editor.Views;



public partial class MemoryPage : ContentView, IHostedView

{

    public MemoryPage()

    {

        // Builds the controls declared in markup, including memoryCollectionContentView, which
        // OnActivatedAsync uses.
        InitializeComponent();

    }



    /// <summary>
    /// Read from the service on every access, so each handler acts on whatever drive is connected
    /// at click time.
    /// </summary>
    private static RcDrive Drive => CommonObjectService.ConnectedDrive;

    // The compare menu acts on the selected memory.
    private void OnCompareSetFirstClicked(object sender, EventArgs e) => Drive.CompareSetFirst(Drive.SelectedMemoryLocation);
    private void OnCompareAddClicked(object sender, EventArgs e) => Drive.CompareAdd(Drive.SelectedMemoryLocation);
    private void OnCompareRemoveClicked(object sender, EventArgs e) => Drive.CompareRemove(Drive.SelectedMemoryLocation);
    private void OnCompareClearClicked(object sender, EventArgs e) => Drive.CompareClear();
    private void OnCompareRunClicked(object sender, EventArgs e) => Drive.CompareRun();

    // Shift, reset, delete and sync act on the selected memory; copy takes every ticked one, paste
    // replaces memories from the selected one on.
    private async void OnShiftUpClicked(object sender, EventArgs e) => await Drive.ReorderMemoryLocation(Drive.SelectedMemoryLocation, -1);
    private async void OnShiftDownClicked(object sender, EventArgs e) => await Drive.ReorderMemoryLocation(Drive.SelectedMemoryLocation, 1);
    /// <summary>
    /// Names are taken in MemoryCollection order, not tick order; three ticked memories give three
    /// lines.
    /// </summary>
    private async void OnCopyLocationClicked(object sender, EventArgs e) =>
        await Clipboard.Default.SetTextAsync(string.Join("\n", Drive.MemoryCollection.Where(m => m.IsSelected).Select(m => m.FileName)));
    /// <summary>
    /// The clipboard read finishes first, then its text goes unchanged to PasteLocations with the
    /// selected memory as the start.
    /// </summary>
    private async void OnPasteLocationClicked(object sender, EventArgs e) =>
        await Drive.PasteLocations(Drive.SelectedMemoryLocation, await Clipboard.Default.GetTextAsync());
    private async void OnFactoryResetClicked(object sender, EventArgs e) => await Drive.ResetMemoryLocation(Drive.SelectedMemoryLocation);
    private async void OnDeleteAllWavsClicked(object sender, EventArgs e)
    {
        // Captured before the dialog is awaited, so the wavs deleted belong to the memory selected
        // at click time, even if the selection changes while the dialog is open.
        var memory = Drive.SelectedMemoryLocation;
        // Only the Yes answer deletes; No leaves the files.
        if (await CommonObjectService.ViewModel.DisplayAlert(LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_MENU_DELETE_ALL_WAVS"),
                LocalizationResourceManager.Instance.GetString("MEMORYEDITOR_MENU_DELETE_ALL_WAVS_DIALOG"),
                LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_YES"), LocalizationResourceManager.Instance.GetString("ALERT_BUTTON_NO")))
            memory.DeleteWavs();
    }
    private async void OnSyncPullClicked(object sender, EventArgs e) => await Drive.SelectedMemoryLocation.SyncPull();
    private async void OnSyncPushClicked(object sender, EventArgs e) => await Drive.SelectedMemoryLocation.SyncPush();

    /// <summary>The list scrolls to the selected memory when the page is shown.</summary>
    public Task OnActivatedAsync()
    {
        // Scrolling is not awaited, so a completed task is enough for the hosted-view contract.
        memoryCollectionContentView.ScrollToSelected();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Every row's bindings are typed to RcFile, so each item in the bound list must be an RcFile.
    /// </summary>
    internal static DataTemplate CreateMemoryItemTemplate()

    {

        return new DataTemplate(() =>

        {

            // The three Auto columns size to the tick box, number and dot; the Star column gives
            // the name all remaining width.
            var grid = new Grid

            {

                ColumnSpacing = 6,

                ColumnDefinitions =

                {

                    new ColumnDefinition(GridLength.Auto),

                    new ColumnDefinition(GridLength.Auto),

                    new ColumnDefinition(GridLength.Auto),

                    new ColumnDefinition(GridLength.Star),

                },

            };



            var dragRecognizer = new DragGestureRecognizer();

            // Starting a drag on a row runs that row's own ItemDragged command.
            dragRecognizer.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, static (RcFile file) => file.ItemDragged);

            grid.GestureRecognizers.Add(dragRecognizer);



            var dropRecognizer = new DropGestureRecognizer();

            // Drop, drag-over and drag-leave run the target row's commands, so RcFile handles drag
            // reordering.
            dropRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty, static (RcFile file) => file.ItemDropped);

            dropRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandProperty, static (RcFile file) => file.ItemDraggedOver);

            dropRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, static (RcFile file) => file.ItemDragLeave);

            grid.GestureRecognizers.Add(dropRecognizer);



            var selectedCheckBox = new CheckBox();

            // Named as x:Name names a control in markup, so the row's box is found by its name.
            selectedCheckBox.StyleId = "selectedCheckBox";

            // Two-way, so ticking a box writes IsSelected back to the item, and the copy handler
            // reads that value.
            selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, static (RcFile file) => file.IsSelected, BindingMode.TwoWay);

            grid.Add(selectedCheckBox, 0, 0);



            var numberLabel = new Label { VerticalOptions = LayoutOptions.Center };

            numberLabel.SetBinding(Label.TextProperty, static (RcFile file) => file.MemoryNumber);

            grid.Add(numberLabel, 1, 0);



            var dirtyMarker = new Ellipse

            {

                WidthRequest = 8,

                HeightRequest = 8,

                Fill = Colors.Orange,

                VerticalOptions = LayoutOptions.Center,

            };

            // The orange dot shows only while the item's IsDirty is true.
            dirtyMarker.SetBinding(VisualElement.IsVisibleProperty, static (RcFile file) => file.IsDirty);

            grid.Add(dirtyMarker, 2, 0);



            var nameLabel = new Label { VerticalOptions = LayoutOptions.Center };

            nameLabel.SetBinding(Label.TextProperty, static (RcFile file) => file.Name);

            grid.Add(nameLabel, 3, 0);



            // The recognizers sit on the grid, so the whole row, not one control, is the drag
            // source and drop target.
            return grid;

        });

    }

}
