/*
 * Builds the items that show tree rows and the empty view, and refreshes existing items in place.
 * Each Create method makes a TreeViewItemInfo of the matching type and gives it a new element that
 * points back to it. It then runs the matching Update method, so new and reused items are filled
 * in the same way. Both Update methods record the row index and end by clearing IsDirty, which
 * marks the item as matching its row again.
 */
using Microsoft.Maui.Controls;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Creates the row items (a node's row, or the empty view) and brings them up to date.
    /// </summary>
    internal class ItemGenerator
    {
        private readonly SfTreeView treeView;

        public ItemGenerator(SfTreeView treeView)
        {
            this.treeView = treeView;
        }

        internal TreeViewItemInfo CreateNodeItem(int itemIndex, TreeViewNode node)
        {
            // The info and its element refer to each other, so code holding either one can reach
            // the other.
            var itemInfo = new TreeViewItemInfo { TreeView = treeView, ItemType = TreeViewItemType.Node };
            itemInfo.Element = new TreeViewItem { TreeViewItemInfo = itemInfo };
            UpdateNodeItem(itemInfo, itemIndex, node);
            return itemInfo;
        }

        internal TreeViewItemInfo CreateEmptyViewItem(int itemIndex)
        {
            var itemInfo = new TreeViewItemInfo { TreeView = treeView, ItemType = TreeViewItemType.EmptyView };
            itemInfo.Element = new TreeViewEmptyViewItem { TreeViewItemInfo = itemInfo };
            UpdateEmptyViewItem(itemInfo, itemIndex);
            return itemInfo;
        }

        /// <summary>
        /// Shows the node in the item: a new row view when the item has none or must reload it,
        /// else the row view's parts that are marked for reloading.
        /// </summary>
        internal void UpdateNodeItem(TreeViewItemInfoBase itemInfo, int itemIndex, TreeViewNode node)
        {
            // This must be read before Node is overwritten on the next line; afterwards the
            // comparison would always find the same node.
            var nodeChanged = itemInfo.Node != node;
            itemInfo.Node = node;
            itemInfo.ItemIndex = itemIndex;
            if (itemInfo.TreeNodeView == null || itemInfo.NeedToReloadNodeView)
            {
                itemInfo.TreeNodeView = new TreeNodeView(itemInfo);
                itemInfo.Element.AddChild(itemInfo.TreeNodeView);
                // The flag is cleared so that the next update reuses the view just built instead
                // of building another.
                itemInfo.NeedToReloadNodeView = false;
            }
            else
            {
                if (nodeChanged)
                {
                    // A reused row view that now shows a different node still holds an expander
                    // and content made for the old one, so both are marked for UpdateNodeView to
                    // rebuild.
                    itemInfo.NeedToReloadExpanderView = true;
                    itemInfo.NeedToReloadContentView = true;
                }
                itemInfo.TreeNodeView.UpdateNodeView();
            }
            itemInfo.IsDirty = false;
        }

        internal void UpdateEmptyViewItem(TreeViewItemInfoBase itemInfo, int itemIndex)
        {
            itemInfo.ItemIndex = itemIndex;
            var emptyView = treeView.EmptyView;
            View view;
            if (treeView.EmptyViewTemplate != null)
            {
                // A template wins over EmptyView, and the EmptyView value becomes the template's
                // BindingContext so the template can bind to it.
                view = treeView.EmptyViewTemplate.CreateContent() as View;
                if (view != null)
                    view.BindingContext = emptyView;
            }
            else
            {
                // A View given as EmptyView is shown as is; any other value is shown as centered
                // text, so an EmptyView of "No items" becomes a label reading "No items".
                view = emptyView as View ?? new Label { Text = emptyView?.ToString(), HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            }
            itemInfo.Element.AddChild(view);
            itemInfo.IsDirty = false;
        }
    }
}
