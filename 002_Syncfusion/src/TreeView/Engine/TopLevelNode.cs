using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// Top level parent node that contains all the other root nodes as child nodes
    /// </summary>    
    internal class TopLevelNode : IList<TreeViewNode>, IDisposable
    {
        // Private fields
        private TreeNodesTraversalHelper? helper;
        /// <summary>
        /// Cached deepest level, valid only while isDirty is false; GetMaxLevel refreshes it and
        /// clears the flag.
        /// </summary>
        private int maxLevel;
        private TreeViewNode? currentnode;
        private TreeViewNodeCollection? rootNodes;
        /// <summary>
        /// Cached row count, valid only while isDirty is false; GetCount refreshes it and clears
        /// the flag.
        /// </summary>
        private int yAmountCache = -1; // By default it holds -1 that means it is not cached

        // Current node's index
        private int currentIndex = -1;

        /// <summary>
        /// isDirty indicates whether cached values (yAmountCache, maxLevel) are dirty and need recalculation.
        /// When true, Count/MaxLevel properties will recalculate values.
        /// When false, cached values (yAmountCache, maxLevel) are returned for performance.
        /// </summary>
        private bool isDirty = true;

        /// <summary>
        /// Setting RootNodes also builds the traversal helper, so GetNodeAt works straight after
        /// construction.
        /// </summary>
        public TopLevelNode(TreeViewNodeCollection rootNodes)
        {
            RootNodes = rootNodes;
        }

        #region Public Properties

        /// <summary>
        /// When set, the next GetNodeAt drops its remembered position and resolves the index from
        /// the roots; the flag then resets itself.
        /// </summary>
        public bool ResetCache { get; set; }

        /// <summary>
        /// Root nodes collection to be held in this top level node
        /// </summary>
        public TreeViewNodeCollection? RootNodes
        {
            get
            {
                return rootNodes;
            }
            set
            {
                rootNodes = value;
                // The helper is rebuilt on every assignment so it always walks the current root
                // collection.
                Initialize();
            }
        }

        public bool IsReadOnly => false;

        /// <summary>
        /// Total number of all the nodes available in this nodes instance
        /// </summary>
        public int Count
        {
            get
            {
                if (!isDirty)
                {
                    // Returns a stale count if the tree changed without SetDirty being called.
                    return yAmountCache; // Return cached value when nodes haven't changed
                }
                // GetCount clears isDirty, so maxLevel is refreshed first; otherwise a later
                // MaxLevel read would return an outdated cached level.
                GetMaxLevel();
                return GetCount();
            }
        }

        /// <summary>
        /// Maximum level found within nodes available in this node instance
        /// </summary>
        public int MaxLevel
        {
            get
            {
                if (!isDirty)
                {
                    return maxLevel; // Return cached value when nodes haven't changed
                }
                // Same reason as in Count: both caches are refreshed together before isDirty is
                // cleared.
                GetCount();
                return GetMaxLevel();
            }
        }

        /// <summary>
        /// Node to be queried at particular index
        /// </summary>
        /// <param name="index">Position of the node</param>
        /// <returns>TreeViewNode at particular index</returns>
        public TreeViewNode? this[int index]
        {
            get
            {
                return GetNodeAt(index);
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        /// <summary>
        /// Sets the engine to update count and max level in the next .Count or .MaxLevel call since underlying nodes have been changed to expand collapse or child nodes count increased.
        /// </summary>
        public void SetDirty()
        {
            if (!isDirty)
            {
                isDirty = true;
            }
        }

        /// <summary>
        /// Determines if a node is visible in the current filtered view.
        /// A node is visible if it's in the RootNodes collection (for top-level nodes)
        /// or if its parent is expanded and its parent chain is visible.
        /// </summary>
        public bool IsNodeInView(TreeViewNode? node)
        {
            if (node == null)
                return false;

            // If node is marked as filtered out (e.g., via filter predicate), it's not visible
            if (node.IsFilteredOut)
                return false;

            // Check if it's a top-level node by verifying it's in RootNodes
            if (node.ParentNode == null)
            {
                // A node with no parent is shown only if it belongs to this root collection; a
                // detached node counts as not in view.
                return RootNodes != null && RootNodes.Contains(node);
            }

            // Quick exit for a collapsed direct parent before walking the rest of the ancestors.
            if (!node.ParentNode.IsExpanded)
                return false;

            return IsParentChainVisible(node);
        }

        /// <summary>
        /// Insert the tree view node instance at particular index
        /// </summary>
        /// <param name="index">Position of the node</param>
        /// <param name="item">Instance of the tree view node</param>
        public void Insert(int index, TreeViewNode item)
        {
            // A parentless node goes into the roots, otherwise into its parent's children; if
            // neither collection exists the call does nothing.
            if (item.ParentNode == null && RootNodes != null)
            {
                RootNodes.Insert(index, item);
            }
            else if (item.ParentNode != null && item.ParentNode.ChildNodes != null)
            {
                item.ParentNode.ChildNodes.Insert(index, item);
            }
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<TreeViewNode> GetEnumerator()
        {
            // Enumerates visible rows in display order, skipping filtered-out nodes and collapsed
            // branches; throws if RootNodes is null.
            return new TreeNodesEnumerator(RootNodes!);
        }

        public bool Remove(TreeViewNode item)
        {
            if (item == null)
            {
                throw new InvalidOperationException("There is no node to remove");
            }

            // The result of this call is not used; removal does not depend on it.
            IndexOf(item);
            var result = RemoveNode(item);

            // A parent whose last child was removed is collapsed, so it cannot remain expanded
            // with nothing under it.
            if (item.ParentNode != null && !item.ParentNode.HasChildNodes)
            {
                item.ParentNode.IsExpanded = false;
            }

            return result;
        }

        public void Add(TreeViewNode item)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public bool Contains(TreeViewNode item)
        {
            if (item.ParentNode == null)
            {
                return RootNodes!.Contains(item);
            }

            // Only expanded branches are searched, so a child under a collapsed ancestor reports
            // false.
            return FindNode(item, RootNodes!);
        }

        public void CopyTo(TreeViewNode[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        public int IndexOf(TreeViewNode treeViewNode)
        {
            // Return -1 if the node is not visible in the filtered view
            if (!IsNodeInView(treeViewNode))
                return -1;

            // Row index counts visible rows only: filtered-out nodes take no row, but their
            // visible descendants do.
            var index = 0;
            if (treeViewNode.ParentNode == null)
            {
                if (RootNodes == null) return -1;

                // ToList takes a snapshot so the positional scan below works on a fixed list.
                var rootNodesList = RootNodes.ToList();
                var nodeIndex = rootNodesList.IndexOf(treeViewNode);
                if (nodeIndex == -1) return -1;

                for (var i = 0; i < nodeIndex; i++)
                {
                    var currentNode = rootNodesList[i];
                    // A filtered-out root takes no row, but its visible descendants are counted
                    // only when it is expanded, matching CountVisibleNodes.
                    if (currentNode.IsFilteredOut)
                    {
                        // For filtered out nodes, count only their visible descendants
                        if (currentNode.IsExpanded && currentNode.ChildNodes != null && currentNode.ChildNodes.Count > 0)
                        {
                            index += CountVisibleNodes(currentNode.ChildNodes);
                        }
                    }
                    else
                    {
                        // For non-filtered nodes, count the node itself plus visible descendants
                        index += 1; // Count the node itself
                        if (currentNode.IsExpanded && currentNode.ChildNodes != null && currentNode.ChildNodes.Count > 0)
                        {
                            index += CountVisibleNodes(currentNode.ChildNodes);
                        }
                    }
                }
                return index;
            }
            else
            {
                if (treeViewNode.ParentNode.ChildNodes == null) return -1;

                var childNodesList = treeViewNode.ParentNode.ChildNodes.ToList();
                var child = childNodesList.IndexOf(treeViewNode);

                // Example: the third child (child = 2) with a first sibling that has 3 visible
                // rows and a second that has 1 gives 3 + (3-1) + (1-1) = 5 rows after the parent's
                // row.
                index += child + 1;
                if (child != 0)
                {
                    for (var i = 0; i < child; i++)
                    {
                        // GetYAmountCache returns total nodes including this node (at least 1).
                        // Since 1 per preceding sibling is already added above, subtract 1 to count only descendants.
                        index += childNodesList[i].GetYAmountCache() - 1;
                    }
                }
                // Recursion climbs to the roots, adding each ancestor's own row index.
                return index += this.IndexOf(treeViewNode.ParentNode);
            }
        }

        /// <summary>
        /// Find the index of node which contains this data
        /// </summary>
        /// <param name="record">Object to be found in nodes.</param>
        /// <returns>Index of the node which contains the data</returns>
        public int IndexOf(object record)
        {
            var index = -1;
            var treeViewNode = record as TreeViewNode;
            if (treeViewNode == null)
            {
                // A non-node record is looked up by Content, only through expanded branches.
                treeViewNode = GetNode(record);
            }

            if (treeViewNode != null)
            {
                index = IndexOf(treeViewNode);
            }

            return index;
        }

        /// <summary>
        /// Find the node which contains this data
        /// </summary>
        /// <param name="data">Object to be found in nodes.</param>
        /// <param name="cansearchcollapsenodes">To search data in collapse nodes as well</param>
        /// <returns>TreeViewNode instance which contains the data</returns>
        public TreeViewNode? GetNode(object data, bool cansearchcollapsenodes = false)
        {
            return GetVisibleNode(RootNodes!, data, cansearchcollapsenodes);
        }

        /// <summary>
        /// Get enumerator instance to enumerate the nodes
        /// </summary>
        /// <returns>IEnumerator instance</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new TreeNodesEnumerator(RootNodes!);
        }

        /// <summary>
        /// Disposes the resource
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Get the total count of tree nodes under this instance
        /// </summary>
        /// <returns>Returns count of all tree nodes under this instance</returns>
        internal int GetCount()
        {
            var count = 0;

            if (RootNodes != null)
            {
                count = CountVisibleNodes(RootNodes);
            }

            // Refreshing the count also clears isDirty even though maxLevel is not recomputed
            // here; Count and MaxLevel call both methods to keep the two caches in step.
            yAmountCache = count;
            isDirty = false;
            return count;
        }

        /// <summary>
        /// Adds every ancestor from the direct parent up to the top root into changedNodes. The
        /// return value is always null, because recursion stops at the node whose ParentNode is
        /// null and returns that.
        /// </summary>
        internal TreeViewNode? GetRootNode(TreeViewNode node, ref List<TreeViewNode> changedNodes)
        {
            if (node.ParentNode != null)
            {
                changedNodes.Add(node.ParentNode);
                return this.GetRootNode(node.ParentNode, ref changedNodes);
            }
            else
            {
                return node.ParentNode;
            }
        }

        /// <summary>
        /// Get maximum level node present under this node
        /// </summary>
        /// <returns>Maximum level</returns>
        internal int GetMaxLevel()
        {
            var level = 0;
            if (RootNodes != null)
            {
                // If no root is expanded, the level stays 0 and per-node levels are not read.
                if (RootNodes.Any(n => n.IsExpanded))
                {
                    foreach (var childNode in RootNodes)
                    {
                        var nodeLevel = childNode.GetMaxLevel();
                        if (nodeLevel > level)
                        {
                            level = nodeLevel;
                        }
                    }
                }
            }

            maxLevel = level;
            isDirty = false;
            return level;
        }

        /// <summary>
        /// Find the node which contains this data
        /// </summary>
        /// <param name="nodes">Collection of nodes to be searched</param>
        /// <param name="data">Object to be found in nodes.</param>
        /// <param name="cansearchcollapsenodes">To search data in collapse nodes as well</param>
        /// <returns>TreeViewNode instance which contains the data</returns>
        internal TreeViewNode? GetVisibleNode(TreeViewNodeCollection nodes, object data, bool cansearchcollapsenodes = false)
        {
            // A TreeViewNode passed as data is returned as is, without checking whether it is in
            // the tree.
            TreeViewNode? node = data as TreeViewNode;
            if (node != null)
            {
                return node;
            }

            foreach (var treeChildNode in nodes)
            {
                // Content is compared by reference, not with Equals.
                if (treeChildNode.Content == data)
                {
                    node = treeChildNode;
                    break;
                }

                // Collapsed branches are searched only when cansearchcollapsenodes is true.
                if (cansearchcollapsenodes || treeChildNode.IsExpanded)
                {
                    node = GetVisibleNode(treeChildNode.ChildNodes!, data, cansearchcollapsenodes);
                }

                if (node != null)
                {
                    break;
                }
            }

            return node;
        }

        /// <summary>
        /// Normal indexer (it has been handled like node at index 7 is queried in next operation, node at index 8 is queried in next operation, etc.).
        /// If we query the nodes in any order also it will return optimally.
        /// While querying we will always try to query the nodes next or previous to current node 
        /// such that traveling time between nodes will be always one. 
        /// Other wise we use <see cref="Syncfusion.TreeView.Engine.TreeNodesTraversalHelper.GetNode(TreeViewNodeCollection , int)"/> method.
        /// </summary>
        /// <param name="index">index of the node to be queried</param>
        /// <returns>TreeViewNode instance</returns>
        internal TreeViewNode? GetNodeAt(int index)
        {
            TreeViewNode? node = null;

            // Reading Count may recalculate and clear the caches; an out-of-range index gives
            // null.
            if (index < 0 || index >= this.Count)
            {
                return node;
            }

            if (this.ResetCache)
            {
                // -2 can never be the current index or next to it for a valid index, so the next
                // lookup must walk from the roots.
                this.currentIndex = -2;
                this.currentnode = null;
                this.ResetCache = false;
            }

            // Neighbouring indexes reuse the remembered node and take one step, so sequential
            // scrolling avoids a walk from the roots.
            if (currentnode != null)
            {
                if (index == currentIndex)
                {
                    node = currentnode;
                }
                else if (index == currentIndex - 1)
                {
                    node = helper?.GetPrevious(currentnode);
                }
                else if (index == currentIndex + 1)
                {
                    node = helper?.GetNext(currentnode);
                }
            }

            if (node == null)
            {
                // Fallback for random access, or when a step from the remembered node found
                // nothing.
                node = helper?.GetNode(RootNodes!, index);
            }

            // The position is remembered even when the result is null.
            currentnode = node;
            currentIndex = index;
            return node;
        }

        #region IDisposable

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (currentnode != null)
                {
                    // Disposes the remembered node, which is also a node in the tree.
                    currentnode.Dispose();
                    currentnode = null;
                }

                if (helper != null)
                {
                    helper.Dispose();
                    helper = null;
                }

                if (RootNodes != null)
                {
                    foreach (var rootNode in RootNodes)
                    {
                        rootNode.Dispose();
                    }
                    RootNodes.Clear();
                    // Assigning null runs Initialize, which builds a new helper around a null
                    // collection.
                    RootNodes = null;
                }
            }
        }

        #endregion

        #region Private methods

        private bool RemoveNode(TreeViewNode treeViewNode)
        {
            if (treeViewNode.ParentNode == null && RootNodes != null)
            {
                return RootNodes.Remove(treeViewNode);
            }
            else
            {
                return treeViewNode.ParentNode != null && treeViewNode.ParentNode.ChildNodes != null && treeViewNode.ParentNode.ChildNodes.Remove(treeViewNode);
            }
        }

        private void Initialize()
        {
            if (helper != null)
            {
                helper.Dispose();
            }

            // The helper keeps a reference to the current collection; a new root collection needs
            // a new helper.
            helper = new TreeNodesTraversalHelper(RootNodes!);
        }

        private bool FindNode(TreeViewNode node, TreeViewNodeCollection nodes)
        {
            foreach (var treeChildNode in nodes)
            {
                if (treeChildNode.Equals(node))
                {
                    return true;
                }
                else if (treeChildNode.IsExpanded)
                {
                    if (FindNode(node, treeChildNode.ChildNodes!))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines if all ancestors of a node are visible in the filtered view.
        /// Returns false if any ancestor is collapsed or filtered out.
        /// </summary>
        private bool IsParentChainVisible(TreeViewNode node)
        {
            if (node.ParentNode == null)
            {
                // A parentless node is visible only if it is one of this control's roots.
                return RootNodes != null && RootNodes.Contains(node);
            }

            TreeViewNode? current = node.ParentNode;
            while (current != null)
            {
                if (!current.IsExpanded)
                    return false;

                if (!current.IsFilteredOut)
                {
                    // The first visible ancestor decides the result through IsNodeInView.
                    // Filtered-out ancestors on the way are skipped, but they must still be
                    // expanded.
                    return IsNodeInView(current);
                }

                current = current.ParentNode;
            }

            return true;
        }

        /// <summary>
        /// Counts all visible nodes in the tree, considering filter state.
        /// For each filtered-out node:
        /// - The filtered-out node itself is skipped (not counted)
        /// - All its visible descendants are counted if expanded (even if deeply nested)
        /// For each visible node:
        /// - The node itself is counted
        /// - All its visible descendants are counted if expanded
        /// </summary>
        private int CountVisibleNodes(TreeViewNodeCollection nodes)
        {
            var count = 0;
            foreach (var node in nodes)
            {
                if (node.IsFilteredOut)
                {
                    // A filtered-out node adds only the rows of its visible descendants, and only
                    // while it is expanded.
                    if (node.IsExpanded && node.ChildNodes != null && node.ChildNodes.Count > 0)
                    {
                        count += CountVisibleNodes(node.ChildNodes);
                    }
                }
                else
                {
                    count++;
                    if (node.IsExpanded && node.ChildNodes != null && node.ChildNodes.Count > 0)
                    {
                        count += CountVisibleNodes(node.ChildNodes);
                    }
                }
            }
            return count;
        }

        #endregion
    }
}
