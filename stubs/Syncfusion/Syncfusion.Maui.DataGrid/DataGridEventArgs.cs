// Stands in for the two Syncfusion.Maui.DataGrid event-args types that DrumTrackLayoutView's (unhooked) grid handlers take.
namespace Syncfusion.Maui.DataGrid;

public record struct RowColumnIndex(int RowIndex, int ColumnIndex);

public class DataGridCellTappedEventArgs : EventArgs
{
    public RowColumnIndex RowColumnIndex { get; init; }
    public object RowData { get; init; }
}

public class DataGridSelectionChangedEventArgs : EventArgs { }
