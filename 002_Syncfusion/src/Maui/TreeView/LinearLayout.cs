/*
 * Keeps one item for each row in view of the tree's flat row list and stacks those items
 * vertically. In the container's measure pass, UpdateRowCount runs first, then EnsureItems with
 * the visible lines, then MeasureChildren; the arrange pass calls ArrangeItems. The number of rows
 * and their heights live in the container's RowHeights, indexed by row, and RootNode's indexer
 * turns a row index into its node. The items list is a pool: items are matched to rows, updated
 * only when dirty or moved, and hidden rather than removed when not needed. The Reset and Refresh
 * methods only set flags; the rebuild itself happens in the next EnsureItems.
 */
using System.Collections.Specialized;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.GridCommon.ScrollAxis;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Lays the visible nodes out one row under the other. Only the rows in view have items; an
    /// item that scrolls out of view is reused for the next row that comes into view.
    /// </summary>
    internal class LinearLayout : LayoutBase
    {
        /// <summary>
        /// Every node item created here stays in this list until UnLoadTreeViewItems; the empty
        /// view item is held by the tree view, not here.
        /// </summary>
        private readonly List<TreeViewItemInfoBase> items = new List<TreeViewItemInfoBase>();
        /// <summary>
        /// Remembers whether MeasureInvalidated handlers are wanted, so items created later in
        /// EnsureItems get the handler as well.
        /// </summary>
        private bool isMeasureInvalidateWired;

        private TreeNodeContainer Container => TreeView.TreeNodeContainer;

        /// <summary>
        /// The action, index and count are not used: any change recounts the rows and marks every
        /// item dirty, and the next EnsureItems brings them up to date.
        /// </summary>
        internal override void ProcessCollectionChanged(NotifyCollectionChangedAction action, int index, int count)
        {
            UpdateRowCount();
            ResetTreeViewItems();
        }

        /// <summary>
        /// Gives the item's row its height: the content's own height in dynamic mode, else the
        /// item height, either of which a QueryNodeSize handler may change.
        /// </summary>
        internal override void UpdateTreeViewItemSize(TreeViewItemInfoBase itemInfo)
        {
            var index = itemInfo.ItemIndex;
            // Hidden items carry index -1, and a removed row can leave an index past the end; both
            // would fall outside RowHeights.
            if (index < 0 || index >= Container.RowCount)
                return;
            var height = TreeView.ItemHeight;
            if (TreeView.NodeSizeMode == TreeViewNodeSizeMode.Dynamic)
            {
                // A height of 0 or less keeps the item height: with ItemHeight 40, content
                // measuring 0 gives 40 and content measuring 65 gives 65.
                var contentHeight = itemInfo.CalculateHeight();
                if (contentHeight > 0)
                    height = contentHeight;
            }
            // QueryNodeSize runs only for items of the TreeViewItemInfo type and may change height
            // through the ref argument.
            if (itemInfo is TreeViewItemInfo info)
                QueryNodeSize(index, ref height, info);
            // MeasureChildren and ArrangeItems read this stored height, and GetCumulativeDistance
            // builds row positions from these heights.
            Container.RowHeights[index] = height;
        }

        /// <summary>
        /// Gives each row in view an item showing its node: the item that already shows the node,
        /// else a free item, else a new one; items left over are hidden.
        /// </summary>
        internal override void EnsureItems(VisibleLinesCollection visibleLines)
        {
            var rootNode = TreeView.View?.RootNode;
            // This runs first so that the empty view follows the RowCount that UpdateRowCount has
            // just set.
            UpdateEmptyView();
            // Lines whose index gives no node are dropped; with no root node there are no lines at
            // all.
            var lines = rootNode == null ? new List<(int Index, TreeViewNode Node)>() : visibleLines.Select(line => (Index: line.LineIndex, Node: rootNode[line.LineIndex])).Where(line => line.Node != null).ToList();
            var used = new Dictionary<int, TreeViewItemInfoBase>();
            // First pass: an item already showing a line's node keeps it. If rows 5 to 14 were
            // shown and rows 6 to 15 are shown next, rows 6 to 14 keep their items and only the
            // item from row 5 is freed. The ContainsValue check stops one item from being given to
            // two rows.
            foreach (var line in lines)
            {
                var info = items.FirstOrDefault(item => item.Node == line.Node && !used.ContainsValue(item));
                if (info != null)
                    used[line.Index] = info;
            }
            // Every item not matched above is free, including items hidden in an earlier pass.
            var free = new Queue<TreeViewItemInfoBase>(items.Where(item => !used.ContainsValue(item)));
            foreach (var line in lines)
            {
                if (!used.TryGetValue(line.Index, out var info))
                {
                    // A free item is reused before a new one is made, so the pool only grows to
                    // the largest number of rows shown at one time.
                    info = free.Count > 0 ? free.Dequeue() : null;
                    if (info == null)
                    {
                        info = CreateTreeViewItem(line.Index, TreeViewItemType.Node, line.Node);
                        items.Add(info);
                        if (isMeasureInvalidateWired)
                            info.TreeNodeView.ContentView.MeasureInvalidated += OnContentMeasureInvalidated;
                    }
                    else
                    {
                        // The reused item was showing another node, so it must be filled again.
                        info.IsDirty = true;
                    }
                    used[line.Index] = info;
                }
                // A kept item is updated only when dirty or when its row or node differs; an item
                // kept for the same node at a new row index is updated as well.
                if (info.IsDirty || info.ItemIndex != line.Index || info.Node != line.Node)
                    UpdateTreeViewItem(info, line.Index, TreeViewItemType.Node, line.Node);
                info.IsEnsured = true;
                info.Element.SetItemVisibility(true);
                // Heights are recomputed on every pass only in dynamic mode or when node sizes can
                // be queried; otherwise rows keep the size already stored.
                if (TreeView.NodeSizeMode == TreeViewNodeSizeMode.Dynamic || TreeView.CanQueryNodeSize())
                    UpdateTreeViewItemSize(info);
            }
            // Items left over stay in the pool and in the container but are hidden; index -1 keeps
            // EnsuredItems and GetItemInfo from returning them.
            foreach (var info in free)
            {
                info.IsEnsured = false;
                info.ItemIndex = -1;
                info.Element.SetItemVisibility(false);
            }
            // Selection and focus run after the loop, because both depend on which node each item
            // now shows.
            UpdateSelectedItems();
            UpdateFocusBorderItems();
            // This adds newly created items to the container.
            AddChildren();
        }

        internal override void MeasureChildren()
        {
            foreach (var info in EnsuredItems())
            {
                // With horizontal scrolling the width is unbounded, so content may be wider than
                // the tree view.
                var width = TreeView.EnableHorizontalScrolling ? double.PositiveInfinity : TreeView.AvailableWidth;
                ((ICrossPlatformLayout)info.Element).CrossPlatformMeasure(width, Container.RowHeights[info.ItemIndex]);
            }
        }

        internal override void ArrangeItems(Size size)
        {
            foreach (var info in EnsuredItems())
                Arrange(info.Element, new Rect(0, Container.GetCumulativeDistance(info.ItemIndex), size.Width, Container.RowHeights[info.ItemIndex]));
            // The empty view item is placed at the top and given the whole available height.
            if (TreeView.EmptyViewItem?.Element?.IsVisible == true)
                Arrange(TreeView.EmptyViewItem.Element, new Rect(0, 0, size.Width, TreeView.AvailableHeight));
        }

        internal override void WireMeasureInvalidateEvent()
        {
            isMeasureInvalidateWired = true;
            foreach (var info in items)
                info.TreeNodeView.ContentView.MeasureInvalidated += OnContentMeasureInvalidated;
        }

        internal override void UnWireMeasureInvalidateEvent()
        {
            isMeasureInvalidateWired = false;
            foreach (var info in items)
                info.TreeNodeView.ContentView.MeasureInvalidated -= OnContentMeasureInvalidated;
        }

        internal override void AddChildren()
        {
            // EmptyViewItem may be null, which the null check covers; the Contains check means
            // that repeated calls add each element only once.
            foreach (var info in items.Append(TreeView.EmptyViewItem))
            {
                if (info?.Element != null && !Container.Children.Contains(info.Element))
                    Container.Children.Add(info.Element);
            }
        }

        internal override void UpdateRowCount()
        {
            if (Container != null)
                Container.RowCount = TreeView.View?.RootNode?.Count ?? 0;
        }

        internal override void RefreshTreeViewItems(int itemIndex = -1)
        {
            // An index of -1 marks every item; this only marks them, and the next EnsureItems does
            // the update.
            foreach (var info in items.Where(item => itemIndex == -1 || item.ItemIndex == itemIndex))
                info.IsDirty = true;
        }

        internal override void RefreshTreeViewItem(object itemData, TreeViewItemInfoBase itemInfo = null)
        {
            itemInfo ??= GetItemInfo(itemData);
            if (itemInfo != null)
                itemInfo.IsDirty = true;
        }

        internal override TreeViewItemInfoBase GetItemInfo(object itemData)
        {
            // A caller may pass either a node or a data item, because the match accepts the node
            // or its content; only items currently in view are searched.
            return itemData == null ? null : items.FirstOrDefault(item => item.IsEnsured && (item.Node == itemData || item.Node?.Content == itemData));
        }

        internal override TreeViewItemInfoBase GetItemInfo(TreeViewNode treeViewNode)
        {
            return items.FirstOrDefault(item => item.IsEnsured && item.Node == treeViewNode);
        }

        /// <summary>
        /// The node's index for a row, with the number of rows its expanded branch adds below it.
        /// </summary>
        internal override int GetItemIndex(int rowIndex, out int childcount)
        {
            var node = TreeView.View?.RootNode?[rowIndex];
            // With no node at the row, the result is -1 and the count is 0; otherwise the row
            // index is returned unchanged with one less than GetYAmountCache.
            childcount = node == null ? 0 : node.GetYAmountCache() - 1;
            return node == null ? -1 : rowIndex;
        }

        internal override void ResetTreeViewItems()
        {
            RefreshTreeViewItems();
        }

        internal override void ResetTreeViewItems(TreeViewItemType type, bool needToReload = false)
        {
            // The empty view type targets only the empty view item; any other type targets every
            // pooled item.
            var targets = type == TreeViewItemType.EmptyView ? new[] { TreeView.EmptyViewItem } : items.ToArray();
            foreach (var info in targets.Where(info => info != null))
            {
                info.IsDirty = true;
                // The |= keeps a reload request that is already pending, even when this call
                // passes false.
                info.NeedToReloadNodeView |= needToReload;
            }
        }

        internal override void ResetExpanderViewItems()
        {
            // IsDirty is set too, so EnsureItems passes the item to UpdateTreeViewItem even if its
            // row and node are unchanged.
            foreach (var info in items)
                info.NeedToReloadExpanderView = info.IsDirty = true;
        }

        internal override void ResetContentViewItems()
        {
            foreach (var info in items)
                info.NeedToReloadContentView = info.IsDirty = true;
        }

        internal override void UnLoadTreeViewItems()
        {
            // Elements leave the container and the pool is emptied, so the next EnsureItems
            // creates new items.
            foreach (var info in items)
                Container.Children.Remove(info.Element);
            items.Clear();
        }

        internal override void UpdateSelectedItems()
        {
            var selectedItems = TreeView.SelectedItems;
            foreach (var info in EnsuredItems())
                info.IsSelectedItem = selectedItems != null && selectedItems.Contains(TreeView.ItemsSource != null ? info.Node.Content : info.Node);
        }

        internal override void UpdateFocusBorderItems()
        {
            var currentItem = TreeView.CurrentItem;
            var inKeyFocus = TreeView.SelectionController?.IsInKeyFocus == true;
            foreach (var info in EnsuredItems())
                info.IsBorderSelected = inKeyFocus && currentItem != null && (info.Node == currentItem || info.Node.Content == currentItem);
        }

        private IEnumerable<TreeViewItemInfoBase> EnsuredItems()
        {
            // Excludes hidden items and items whose row index is past the end after rows were
            // removed, until the next EnsureItems reassigns them.
            return items.Where(item => item.IsEnsured && item.ItemIndex >= 0 && item.ItemIndex < Container.RowCount);
        }

        /// <summary>
        /// Shows the empty view (creating its item on first use) while there are no rows.
        /// </summary>
        private void UpdateEmptyView()
        {
            // The empty view is shown only when there are no rows and an EmptyView or an
            // EmptyViewTemplate is set.
            var showEmptyView = Container.RowCount == 0 && (TreeView.EmptyView != null || TreeView.EmptyViewTemplate != null);
            var emptyViewItem = TreeView.EmptyViewItem;
            if (showEmptyView && emptyViewItem == null)
                TreeView.EmptyViewItem = emptyViewItem = CreateTreeViewItem(0, TreeViewItemType.EmptyView, null);
            else if (showEmptyView && emptyViewItem.IsDirty)
                UpdateTreeViewItem(emptyViewItem, 0, TreeViewItemType.EmptyView, null);
            // Hidden again once rows exist; the null check is needed because no item exists until
            // the empty view is first shown.
            emptyViewItem?.Element.SetItemVisibility(showEmptyView);
        }

        /// <summary>
        /// IView.Arrange places the element within the container; CrossPlatformArrange then lays
        /// out its children in the element's own space, which is why its origin is zero.
        /// </summary>
        private static void Arrange(TreeViewItem element, Rect bounds)
        {
            ((IView)element).Arrange(bounds);
            ((ICrossPlatformLayout)element).CrossPlatformArrange(new Rect(Point.Zero, bounds.Size));
        }

        private void OnContentMeasureInvalidated(object sender, EventArgs e)
        {
            // The sender is the row's ContentView, whose handler was added in
            // WireMeasureInvalidateEvent or EnsureItems.
            var info = (sender as ContentView)?.TreeNodeView?.TreeViewItemInfo;
            if (info != null && info.IsEnsured)
            {
                // Only items in view react: marking the item dirty and forcing a layout lets a row
                // whose content changed size get its new height.
                info.IsDirty = true;
                Container.InvalidateForceLayout();
            }
        }
    }
}
