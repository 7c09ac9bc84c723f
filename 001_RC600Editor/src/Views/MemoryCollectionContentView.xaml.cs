namespace RC600_Editor.Views;

/// <summary>The list of the connected drive's memories, in the memory page and the set manager.</summary>
public partial class MemoryCollectionContentView : ContentView
{
    public MemoryCollectionContentView()
    {
        InitializeComponent();
        memoryList.ItemTemplate = MemoryPage.CreateMemoryItemTemplate();
    }

    /// <summary>Scrolls the list to the selected memory.</summary>
    public void ScrollToSelected()
    {
        if (memoryList.SelectedItem != null)
            memoryList.ScrollTo(memoryList.SelectedItem, position: ScrollToPosition.Center, animate: false);
    }
}
