using System;
using System.Collections;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// A request for the child items of a node (no parent: the root items).
    /// </summary>
    internal class TreeViewRequestTreeItemsEventArgs : EventArgs
    {
        internal TreeViewNode ParentNode { get; set; }

        internal object ParentItem { get; set; }

        internal IEnumerable ChildItems { get; set; }

        /// <summary>
        /// Whether the child items are to be added as nodes, not only looked for.
        /// </summary>
        internal bool CanAddChildNode { get; set; }
    }
}
