namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Sorts sibling nodes by a property of their items (no property: by the items themselves).
    /// </summary>
    public class SortDescriptor
    {
        public string PropertyName { get; set; }

        public TreeViewSortDirection Direction { get; set; }
    }
}
