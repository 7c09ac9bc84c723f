/*
 * Reorders a TreeViewNodeCollection in place by moving nodes within it, rather than replacing the
 * collection. Sort chains one OrderBy, then a ThenBy for each further descriptor, so the first
 * descriptor is the main key. ClearSort orders by each node's Order value instead. Both can go
 * down into child collections; ClearSort always does, and Sort only when isRecursive is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Orders sibling nodes by the sort descriptors, or back in their source order.
    /// </summary>
    internal static class SortingHelper
    {
        internal static void Sort(TreeViewNodeCollection nodes, IList<SortDescriptor> sortDescriptors, TreeCollectionView view, bool isRecursive)
        {
            // With no descriptors nothing moves, and child collections are not visited either.
            if (nodes == null || sortDescriptors == null || sortDescriptors.Count == 0)
                return;
            IOrderedEnumerable<TreeViewNode> sorted = null;
            foreach (var descriptor in sortDescriptors)
            {
                var key = descriptor;
                // An empty property name sorts by the content object itself. LINQ ordering is
                // stable, so nodes with equal keys keep their relative order.
                object selector(TreeViewNode node) => string.IsNullOrEmpty(key.PropertyName) ? node.Content : TreeViewCollectionHelper.GetValue(node.Content, key.PropertyName);
                var descending = key.Direction == TreeViewSortDirection.Descending;
                sorted = sorted == null
                    ? (descending ? nodes.OrderByDescending(selector, Comparer<object>.Default) : nodes.OrderBy(selector, Comparer<object>.Default))
                    : (descending ? sorted.ThenByDescending(selector, Comparer<object>.Default) : sorted.ThenBy(selector, Comparer<object>.Default));
            }
            // ToList runs the lazy query to the end before any node is moved, since Arrange
            // changes the collection the query reads.
            Arrange(nodes, sorted.ToList());
            if (isRecursive)
            {
                foreach (var node in nodes)
                    Sort(node.ChildNodes, sortDescriptors, view, true);
            }
            // SetDirty is called on the view's root after every reordered level, child levels
            // included.
            view?.RootNode?.SetDirty();
        }

        internal static void ClearSort(TreeViewNodeCollection nodes, TreeViewSortDirection direction)
        {
            if (nodes == null)
                return;
            // ClearSort goes down into children at every level, whatever the direction.
            var ordered = direction == TreeViewSortDirection.Ascending ? nodes.OrderBy(node => node.Order) : nodes.OrderByDescending(node => node.Order);
            Arrange(nodes, ordered.ToList());
            foreach (var node in nodes)
                ClearSort(node.ChildNodes, direction);
        }

        static void Arrange(TreeViewNodeCollection nodes, List<TreeViewNode> order)
        {
            // Each step puts the right node at position i; moves only touch positions from i on.
            // Example: [C,A,B] to [A,B,C]: A at 1 moves to 0 giving [A,C,B], B at 2 moves to 1
            // giving [A,B,C], and C is already at 2.
            for (int i = 0; i < order.Count; i++)
            {
                var index = nodes.IndexOf(order[i]);
                if (index != i)
                    nodes.Move(index, i);
            }
        }
    }
}
