namespace Syncfusion.TreeView.Engine
{
    using System.Collections.Generic;

    /// <summary>
    /// Manages the visibility state of nodes in the TreeView based on filter results.
    /// Handles applying and clearing visibility settings to the node hierarchy.
    /// </summary>
    internal class FilterVisibilityManager
    {
        #region Public Methods

        /// <summary>
        /// Applies visibility settings to nodes based on filter results.
        /// </summary>
        /// <param name="result">The filter result containing node visibility information.</param>
        /// <param name="rootNodes">The root nodes collection to apply visibility to.</param>
        public void ApplyVisibility(FilterResult result, TreeViewNodeCollection rootNodes)
        {
            // With a null result or no roots, IsFilteredOut flags keep whatever the previous pass
            // left.
            if (result != null && rootNodes != null && rootNodes.Count > 0)
            {
                this.ApplyVisibilityRecursive(result, rootNodes);
            }
        }

        /// <summary>
        /// Clears visibility restrictions from all nodes.
        /// </summary>
        /// <param name="rootNodes">The root nodes collection to clear visibility from.</param>
        public void ClearVisibility(TreeViewNodeCollection rootNodes)
        {
            if (rootNodes != null && rootNodes.Count > 0)
            {
                this.ClearVisibilityRecursive(rootNodes);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Recursively applies visibility settings to nodes and their descendants.
        /// </summary>
        /// <param name="result">The filter result containing visibility information.</param>
        /// <param name="nodes">The collection of nodes to process.</param>
        private void ApplyVisibilityRecursive(FilterResult result, IEnumerable<TreeViewNode> nodes)
        {

            // Process each node in the collection
            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    // Null entries are skipped and their subtrees are left untouched.
                    if (node != null)
                    {
                        // Determine if node should be visible based on filter result
                        bool shouldBeVisible = this.IsNodeVisible(node, result);

                        // Apply visibility to the node
                        node.IsFilteredOut = !shouldBeVisible;

                        // Always recurse into child nodes for proper tree structure
                        if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                        {
                            // Each child takes its flag from its own entry only; a hidden parent
                            // does not force its children hidden, nor does a visible child force
                            // its parent shown.
                            this.ApplyVisibilityRecursive(result, node.ChildNodes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines if a node should be visible based on the filter result.
        /// </summary>
        /// <param name="node">The node to check visibility for.</param>
        /// <param name="result">The filter result containing visibility information.</param>
        /// <returns>True if the node should be visible; otherwise, false.</returns>
        private bool IsNodeVisible(TreeViewNode? node, FilterResult? result)
        {
            // An empty map shows every node rather than hiding all of them.
            if (node != null && result != null && result.NodeVisibility != null && result.NodeVisibility.Count > 0)
            {
                if (result.NodeVisibility.TryGetValue(node, out var isVisible))
                {
                    return isVisible;
                }

                // If not found in visibility tracking, consider it visible by default
                // This ensures we don't accidentally hide nodes that weren't processed
                return true;
            }

            // A null node or result also counts as visible.
            return true;
        }

        /// <summary>
        /// Recursively clears visibility restrictions from all nodes.
        /// </summary>
        /// <param name="nodes">The collection of nodes to clear visibility from.</param>
        private void ClearVisibilityRecursive(IEnumerable<TreeViewNode> nodes)
        {
            // Process each node in the collection
            if (nodes != null)
            {
                // Resets every reachable node regardless of any result; expansion state is not
                // touched here.
                foreach (var node in nodes)
                {
                    if (node != null)
                    {
                        // Clear filter visibility restriction
                        node.IsFilteredOut = false;

                        // Recursively restore child node visibility
                        if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                        {
                            this.ClearVisibilityRecursive(node.ChildNodes);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
