/*
 * Base class for tree view layouts. It holds the owning SfTreeView and a pending scroll target,
 * and declares the abstract work each concrete layout supplies: handling collection changes,
 * measuring and arranging, ensuring items for the visible lines, refreshing and resetting items,
 * and updating selection and focus. The shared helpers read visible-line data from the tree's
 * scroll rows and pass item creation and updating to the tree's item generator. They also let a
 * QueryNodeSize handler override a row height, and ValidateAndScroll keeps calling BringIntoView
 * until the ScrollIndex row is fully in view.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.GridCommon.ScrollAxis;
using Syncfusion.TreeView.Engine;
using System.Collections.Specialized;

namespace Syncfusion.Maui.TreeView
{
    internal abstract class LayoutBase
    {
        /// <summary>
        /// Row index waiting to be scrolled to; -1 means no scroll is pending, and
        /// ValidateAndScroll returns at once in that case.
        /// </summary>
        internal int ScrollIndex = -1;

        internal Syncfusion.TreeView.Engine.TreeViewNode NodeInAnimation { get; set; }

        internal SfTreeView TreeView { get; set; }

        /// <summary>
        /// Gives null when the tree view, its node container or its scroll rows are missing,
        /// because of the null-conditional chain.
        /// </summary>
        internal VisibleLineInfo GetVisibleLineInfo(int index)
        {
            return this.TreeView?.TreeNodeContainer?.ScrollRows?.GetVisibleLineAtLineIndex(index);
        }

        internal VisibleLinesCollection GetVisibleLines()
        {
            return this.TreeView?.TreeNodeContainer?.ScrollRows?.GetVisibleLines();
        }

        internal ScrollToPosition ScrollToPosition;
        internal abstract void ProcessCollectionChanged(NotifyCollectionChangedAction action, int index, int count);
        internal abstract void UpdateTreeViewItemSize(TreeViewItemInfoBase itemInfo);
        internal abstract void EnsureItems(VisibleLinesCollection visibleLines);
        internal abstract void ArrangeItems(Size size);
        internal abstract void WireMeasureInvalidateEvent();

        internal abstract void UnWireMeasureInvalidateEvent();
        internal abstract void AddChildren();
        internal abstract void UpdateRowCount();
        internal abstract void RefreshTreeViewItems(int itemIndex = -1);
        internal abstract void RefreshTreeViewItem(object itemData, TreeViewItemInfoBase itemInfo = null);
        internal abstract TreeViewItemInfoBase GetItemInfo(object itemData);
        internal abstract TreeViewItemInfoBase GetItemInfo(TreeViewNode treeViewNode);
        internal abstract int GetItemIndex(int rowIndex, out int childcount);
        internal abstract void ResetTreeViewItems();
        internal abstract void ResetTreeViewItems(TreeViewItemType type, bool needToReload = false);
        internal abstract void ResetExpanderViewItems();
        internal abstract void ResetContentViewItems();
        internal abstract void UnLoadTreeViewItems();

        /// <summary>
        /// Picks the generator method by item type, so itemData is ignored for the empty view;
        /// gives null when there is no generator.
        /// </summary>
        internal TreeViewItemInfo CreateTreeViewItem(int itemIndex, TreeViewItemType itemType, TreeViewNode itemData)
        {
            return this.TreeView?.ItemGenerator != null ? itemType == TreeViewItemType.EmptyView ? this.TreeView.ItemGenerator.CreateEmptyViewItem(itemIndex) : this.TreeView.ItemGenerator.CreateNodeItem(itemIndex, itemData) : null;
        }

        /// <summary>
        /// Refreshes an existing item info in place, splitting on item type as CreateTreeViewItem
        /// does; does nothing without a generator.
        /// </summary>
        internal void UpdateTreeViewItem(TreeViewItemInfoBase iteminfo, int itemIndex, TreeViewItemType itemType, TreeViewNode itemData)
        {
            if (this.TreeView?.ItemGenerator != null)
            {
                if (itemType == TreeViewItemType.EmptyView)
                {
                    this.TreeView.ItemGenerator.UpdateEmptyViewItem(iteminfo, itemIndex);
                }
                else
                {
                    this.TreeView.ItemGenerator.UpdateNodeItem(iteminfo, itemIndex, itemData); 
                }
            }
        }

        /// <summary>
        /// Returns false and leaves itemHeight alone when the tree view cannot query sizes.
        /// Otherwise it returns true even when no handler set Handled. For example, with itemHeight
        /// 40 and a handler that sets Height 60 without Handled, the height stays 40.
        /// </summary>
        internal bool QueryNodeSize(int itemIndex, ref double itemHeight, TreeViewItemInfo itemInfo)
        {
            if (!this.TreeView.CanQueryNodeSize())
            {
                return false;
            }

            var arg = new QueryNodeSizeEventArgs
            {
                Node = itemInfo.Node,
                Height = itemHeight,
                TreeNodeInfo = itemInfo
            };

            this.TreeView.RaiseQueryNodeSize(arg);

            if (arg.Handled)
            {
                itemHeight = arg.Height;
            }

            return true;
        }

        internal abstract void UpdateSelectedItems();

        internal abstract void UpdateFocusBorderItems();

        internal virtual void MeasureChildren()
        {
        }

        internal void ValidateAndScroll()
        {
            // If there are no visible lines, ScrollIndex stays set, so a later call still scrolls
            // to the target.
            if (this.TreeView == null || this.ScrollIndex == -1)
            {
                return;
            }

            VisibleLineInfo? lastLine = null;

            lastLine = this.TreeView.TreeNodeContainer.ScrollRows.LastBodyVisibleLine;

            var treeContainer = this.TreeView.TreeNodeContainer;
            var visibleLines = treeContainer.ScrollRows.GetVisibleLines();
            if (visibleLines.Count > 0)
            {
                var firstVisibleIndex = visibleLines[visibleLines.FirstBodyVisibleIndex].LineIndex;
                var lastVisibleIndex = visibleLines[visibleLines.LastBodyVisibleIndex].LineIndex;
                // Scroll when the target is above the first visible row, when it is below the last
                // one (unless that last one is already the final row), or when it is the last
                // visible row and clipped by at least one whole unit. The int cast drops a 0.6
                // clip. For example, with rows 10 to 20 visible out of 100, a target of 25 scrolls
                // and a target of 15 does not.
                if (this.ScrollIndex < firstVisibleIndex || (this.ScrollIndex > lastVisibleIndex && lastVisibleIndex != treeContainer.RowCount - 1) || (lastLine is not null && lastLine.LineIndex == this.ScrollIndex
                    && (int)lastLine.ClippedCornerExtent > 0))
                {
                    this.TreeView.BringIntoView(this.ScrollIndex, this.ScrollToPosition, true, false);
                }
                else if (ScrollIndex != -1 && this.TreeView.NodeSizeMode == TreeViewNodeSizeMode.Dynamic)
                {
                    this.TreeView.BringIntoView(this.ScrollIndex, this.ScrollToPosition, true, false);
                    ScrollIndex = -1;
                }
                else
                {
                    // The target is fully visible, so the pending request is cleared.
                    ScrollIndex = -1;
                }
            }
        }
    }
}
