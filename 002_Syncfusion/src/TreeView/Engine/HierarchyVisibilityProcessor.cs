namespace Syncfusion.TreeView.Engine
{
    using System.Collections.Generic;

    /// <summary>
    /// Processes hierarchy-specific visibility rules for TreeView nodes.
    /// 
    /// Each node is evaluated against the filter criteria independently, and nodes
    /// without a visibility entry or without a match are marked as not visible.
    /// </summary>
    internal class HierarchyVisibilityProcessor
    {
        #region Public Methods

        /// <summary>
        /// Applies hierarchy-specific visibility rules to filtered nodes.
        /// </summary>
        /// <param name="result">The filter result to modify.</param>
        /// <param name="rootNodes">The root nodes collection to process.</param>
        public void ApplyHierarchyRules(FilterResult result, TreeViewNodeCollection rootNodes)
        {
            // Mutates result.NodeVisibility in place; afterwards every reachable non-null node has
            // an entry.
            if (result != null && rootNodes != null && rootNodes.Count > 0)
            {
                // Process the entire tree structure to hide non-matching descendants
                this.HideNonMatchingDescendants(result, rootNodes);
            }
        }

        /// <summary>
        /// Recursively processes all nodes to hide non-matching descendants.
        /// </summary>
        /// <param name="result">The filter result to modify.</param>
        /// <param name="rootNodes">The nodes collection to process.</param>
        private void HideNonMatchingDescendants(FilterResult result, TreeViewNodeCollection rootNodes)
        {
            if (rootNodes != null && rootNodes.Count > 0)
            {
                this.HideNonMatchingDescendantsRecursive(rootNodes, result);
            }
        }

        /// <summary>
        /// Recursive method that processes each node and its descendants to hide non-matching nodes.
        /// </summary>
        /// <param name="nodes">The collection of nodes to process.</param>
        /// <param name="result">The filter result to store visibility information.</param>
        private void HideNonMatchingDescendantsRecursive(IEnumerable<TreeViewNode> nodes, FilterResult result)
        {
            if (nodes != null)
            {
                // Process each node in the collection
                foreach (var node in nodes)
                {
                    // FilterEngine skips nodes with null Content and never descends into them, so
                    // those nodes and their whole subtrees first get an entry here, as hidden.
                    if (node != null)
                    {
                        // Check if this node exists in visibility tracking
                        if (!result.NodeVisibility.ContainsKey(node))
                        {
                            // Default to hidden if not evaluated
                            result.NodeVisibility[node] = false;
                        }
                        else if (!result.NodeVisibility[node])
                        {
                            // This node doesn't match the filter criteria
                            if (!this.IsAncestorOfMatch(node, result))
                            {
                                // Pure non-matching node with no matching descendants
                                result.NodeVisibility[node] = false;
                            }
                        }

                        // Recursively process child nodes
                        if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                        {
                            // Descends under every node, hidden or not, so entries are added at
                            // all depths.
                            this.HideNonMatchingDescendantsRecursive(node.ChildNodes, result);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if a node is an ancestor of a matching node.
        /// </summary>
        /// <param name="node">The node to check.</param>
        /// <param name="result">The filter result containing visibility information.</param>
        /// <returns>True if the node is an ancestor of a matching node; otherwise, false.</returns>
        private bool IsAncestorOfMatch(TreeViewNode node, FilterResult result)
        {
            if (node == null || node.ChildNodes == null || node.ChildNodes.Count == 0)
            {
                // Leaf nodes or null nodes cannot be ancestors of matches
                return false;
            }

            // Check if any child (or deeper descendant) has a visibility result of 'true' (match)
            return this.HasMatchedDescendant(node, result);
        }

        /// <summary>
        /// Recursively checks if a node has any descendants that match the filter criteria.
        /// </summary>
        /// <param name="node">The node to check descendants of.</param>
        /// <param name="result">The filter result containing visibility information.</param>
        /// <returns>True if any descendant matches the filter; otherwise, false.</returns>
        private bool HasMatchedDescendant(TreeViewNode node, FilterResult result)
        {
            // Depth-first, stopping at the first descendant whose entry is true. A descendant with
            // no entry yet counts as no match.
            if (node?.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                // Each call scans the whole subtree, so a chain of 100 non-matching nodes checked
                // one by one costs about 4,950 lookups.
                foreach (var child in node.ChildNodes)
                {
                    if (child != null)
                    {
                        // Check if this child is also a match
                        if (result.NodeVisibility.TryGetValue(child, out var isChildMatched) && isChildMatched)
                        {
                            return true;
                        }

                        // Recursively check this child's descendants
                        if (this.HasMatchedDescendant(child, result))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
