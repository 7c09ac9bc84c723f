using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Drags a node (started by a long press) over the rows and drops it above, below or into
    /// the node under the pointer; with an ItemsSource the item moves in the source too.
    /// </summary>
    public class DragAndDropController
    {
        private readonly SfTreeView treeView;

        public DragAndDropController(SfTreeView treeView)
        {
            this.treeView = treeView;
        }

        internal TreeViewItemInfoBase DraggedNode { get; private set; }

        internal TreeViewItemInfoBase TargetNode { get; private set; }

        internal bool IsInDragging { get; private set; }

        internal DropPosition ItemDropPosition { get; private set; } = DropPosition.None;

        /// <summary>
        /// Handles one step of a drag; <paramref name="touchPoint"/> is a point of the row item
        /// <paramref name="itemInfo"/> that the pointer is over.
        /// </summary>
        [RequiresUnreferencedCode("Reads the child items of bound items by property name.")]
        internal void HandleTouchInteraction(TreeViewItemInfoBase itemInfo, GestureStatus status, Point touchPoint, Point rawPoint)
        {
            switch (status)
            {
                case GestureStatus.Started:
                    if (IsInDragging || itemInfo?.Node == null || Raise(DragAction.Start, itemInfo.Node, null, DropPosition.None, touchPoint))
                        return;
                    DraggedNode = itemInfo;
                    IsInDragging = itemInfo.Element.IsInDragging = true;
                    break;
                case GestureStatus.Running:
                    if (!IsInDragging || itemInfo?.Element == null)
                        return;
                    var containerY = itemInfo.Element.Y + touchPoint.Y;
                    UpdateTarget(containerY);
                    Raise(DragAction.Dragging, DraggedNode.Node, TargetNode?.Node, ItemDropPosition, touchPoint);
                    treeView.AutoScroller?.AutoScroll(containerY - treeView.TreeNodeContainer.ScrollOffset);
                    treeView.LayoutManager.ResetTreeViewItems();
                    treeView.TreeNodeContainer.InvalidateForceLayout(false);
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    if (!IsInDragging)
                        return;
                    var dragged = DraggedNode.Node;
                    var target = TargetNode?.Node;
                    var position = ItemDropPosition;
                    DraggedNode.Element.IsInDragging = IsInDragging = false;
                    DraggedNode = TargetNode = null;
                    ItemDropPosition = DropPosition.None;
                    if (status == GestureStatus.Completed && target != null && position != DropPosition.None
                        && !Raise(DragAction.Dropping, dragged, target, position, touchPoint))
                    {
                        Drop(dragged, target, position);
                        Raise(DragAction.Drop, dragged, target, position, touchPoint);
                    }
                    treeView.RefreshView();
                    break;
            }
        }

        /// <summary>
        /// Finds the row under <paramref name="containerY"/> and where on it the drop would go:
        /// its top quarter above, its bottom quarter below, else into it. A node can't go into
        /// its own branch.
        /// </summary>
        private void UpdateTarget(double containerY)
        {
            var container = treeView.TreeNodeContainer;
            TargetNode = null;
            ItemDropPosition = DropPosition.None;
            for (int row = 0; row < container.RowCount; row++)
            {
                var top = container.GetCumulativeDistance(row);
                var height = container.RowHeights[row];
                if (containerY < top || containerY >= top + height)
                    continue;
                var node = treeView.View?.RootNode?[row];
                for (var ancestor = node; ancestor != null; ancestor = ancestor.ParentNode)
                {
                    if (ancestor == DraggedNode.Node)
                        return;
                }
                TargetNode = treeView.LayoutManager.GetItemInfo(node);
                var offset = containerY - top;
                ItemDropPosition = offset < height / 4 ? DropPosition.DropAbove : offset > height * 3 / 4 ? DropPosition.DropBelow : DropPosition.DropAsChild;
                return;
            }
        }

        /// <returns>Whether a handler handled (held back) this step.</returns>
        private bool Raise(DragAction action, TreeViewNode dragged, TreeViewNode target, DropPosition position, Point point)
        {
            var args = new ItemDraggingEventArgs { Action = action, DraggingNode = dragged, TargetNode = target, DropPosition = position, Position = point };
            treeView.RaiseItemDraggingEvent(args);
            return args.Handled;
        }

        /// <summary>
        /// Moves the dragged node (and, bound, its item) to its new place. Node collections that
        /// follow their source's changes move their nodes themselves.
        /// </summary>
        [RequiresUnreferencedCode("Reads the child items of bound items by property name.")]
        private void Drop(TreeViewNode dragged, TreeViewNode target, DropPosition position)
        {
            var newParent = position == DropPosition.DropAsChild ? target : target.ParentNode;
            var oldNodes = dragged.ParentNode?.ChildNodes ?? treeView.Nodes;
            var newNodes = newParent?.ChildNodes ?? treeView.Nodes;
            IList oldList = null, newList = null;
            if (treeView.ItemsSource != null)
            {
                oldList = GetSourceList(dragged.ParentNode);
                newList = GetSourceList(newParent);
                if (oldList == null || newList == null)
                    return;
                oldList.Remove(dragged.Content);
                newList.Insert(position == DropPosition.DropAsChild ? newList.Count : newList.IndexOf(target.Content) + (position == DropPosition.DropBelow ? 1 : 0), dragged.Content);
            }
            if (oldList == null || !ReferenceEquals(oldNodes.ChildItems, oldList))
                oldNodes.Remove(dragged);
            // A parent whose children are not loaded yet loads the moved item with them later.
            var isLoadedLater = newList != null && newParent != null && newParent.HasChildNodes && newParent.ChildNodes.Count == 0;
            if (!isLoadedLater && (newList == null || !ReferenceEquals(newNodes.ChildItems, newList)))
                newNodes.Insert(position == DropPosition.DropAsChild ? newNodes.Count : newNodes.IndexOf(target) + (position == DropPosition.DropBelow ? 1 : 0), dragged);
            treeView.View?.RootNode?.SetDirty();
        }

        [RequiresUnreferencedCode("Reads the child items of bound items by property name.")]
        private IList GetSourceList(TreeViewNode parent)
        {
            if (parent == null)
                return SfTreeViewHelper.GetSourceListCollection(treeView.ItemsSource as IEnumerable);
            var propertyName = treeView.HierarchyPropertyDescriptors?.FirstOrDefault(descriptor => descriptor.TargetType == parent.Content?.GetType())?.ChildPropertyName ?? treeView.ChildPropertyName;
            return SfTreeViewHelper.GetSourceListCollection(TreeViewCollectionHelper.GetValue(parent.Content, propertyName) as IEnumerable);
        }
    }
}
