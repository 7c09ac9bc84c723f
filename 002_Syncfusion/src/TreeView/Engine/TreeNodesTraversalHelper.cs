using System;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// Helper class to get entry and traverse whole nodes.
    /// </summary>
    internal class TreeNodesTraversalHelper : IDisposable
    {
        private TreeViewNodeCollection? rootNodes;

        public TreeNodesTraversalHelper(TreeViewNodeCollection nodes)
        {
            rootNodes = nodes;
        }

        /// <summary>
        /// Returns previous node found while traversing
        /// </summary>
        /// <param name="node">Reference node</param>
        /// <returns>Previous node</returns>
        public TreeViewNode? GetPrevious(TreeViewNode node)
        {
            TreeViewNode? resultNode = null;
            var parent = node.ParentNode;

            if (parent != null)
            {
                var nodes = parent.ChildNodes;
                if (nodes != null)
                {
                    var currentNodeIndex = nodes.IndexOf(node);

                    // When node is at index 0, the parent node itself is the visible previous node
                    if (currentNodeIndex == 0)
                    {
                        // The first child is always preceded by its parent's row.
                        resultNode = parent;
                    }
                    else if (currentNodeIndex != -1)
                    {
                        // Search backwards from current position to find the first visible node
                        for (int i = currentNodeIndex - 1; i >= 0; i--)
                        {
                            if (!nodes[i].IsFilteredOut)
                            {
                                resultNode = nodes[i];
                                break;
                            }
                        }

                        if (resultNode != null && resultNode.IsExpanded)
                        {
                            // When the previous sibling is expanded, the row just before this node
                            // is the deepest last row of that sibling's branch.
                            resultNode = GetLastNode(resultNode);
                        }
                    }
                }
            }
            else
            {
                if (rootNodes != null)
                {
                    var nodes = rootNodes;
                    var currentNodeIndex = nodes.IndexOf(node);
                    // Search backwards to find the first visible root node
                    for (int i = currentNodeIndex - 1; i >= 0; i--)
                    {
                        if (!nodes[i].IsFilteredOut)
                        {
                            resultNode = nodes[i];
                            break;
                        }
                    }

                    if (resultNode != null && resultNode.IsExpanded)
                    {
                        resultNode = GetLastNode(resultNode);
                    }
                }
            }

            // Safeguard: if we still have a filtered node, continue searching backwards from it
            if (resultNode != null && resultNode.IsFilteredOut)
            {
                // Recursion continues past a filtered-out result until it reaches a visible node
                // or null.
                resultNode = GetPrevious(resultNode);
            }

            return resultNode;
        }

        /// <summary>
        /// Get last node under node
        /// </summary>
        /// <param name="node">Node reference</param>
        /// <returns>Last node</returns>
        public TreeViewNode? GetLastNode(TreeViewNode node)
        {
            // A filtered-out node is returned as is; GetPrevious then keeps searching backwards
            // from it.
            if (node.IsFilteredOut)
            {
                return node;
            }

            if (!node.IsExpanded)
            {
                return node;
            }

            TreeViewNode? lastNode = null;
            if (node.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                for (int i = node.ChildNodes.Count - 1; i >= 0; i--)
                {
                    var childNode = node.ChildNodes[i];
                    // Accept the last visible child, or the last filtered child that is
                    // expanded and still holds child nodes which may be visible.
                    if (!childNode.IsFilteredOut ||
                        (childNode.IsExpanded &&
                         childNode.ChildNodes != null &&
                         childNode.ChildNodes.Count > 0))
                    {
                        lastNode = childNode;
                        break;
                    }
                }
            }

            if (lastNode == null)
            {
                return node;
            }
            else
            {
                return GetLastNode(lastNode);
            }
        }

        /// <summary>
        /// Get node at particular index under a collection of nodes
        /// </summary>
        /// <param name="treeViewNodes">node collection</param>
        /// <param name="index">index to be returned</param>
        /// <returns>Node at particular index</returns>
        public TreeViewNode? GetNode(TreeViewNodeCollection treeViewNodes, int index)
        {
            TreeViewNode? nextNode = null;
            foreach (var childNode in treeViewNodes)
            {
                if (childNode.IsFilteredOut)
                {
                    if (childNode != null && childNode.IsExpanded)
                    {
                        if (childNode.ChildNodes != null && childNode.ChildNodes.Count > 0)
                        {
                            // Rows under a filtered-out parent are found by GetFilteredNode, which
                            // uses the same index offset.
                            nextNode = GetFilteredNode(childNode.ChildNodes, index);
                            if (nextNode != null)
                            {
                                return nextNode;
                            }
                            else
                            {
                                // Count visible nodes from all child nodes, including
                                // visible nodes within filtered sub-trees
                                int visibleSubTreeCount = 0;
                                foreach (var child in childNode.ChildNodes)
                                {
                                    if (!child.IsFilteredOut)
                                    {
                                        visibleSubTreeCount += child.GetYAmountCache();
                                    }
                                    else if (child.IsExpanded &&
                                             child.ChildNodes != null &&
                                             child.ChildNodes.Count > 0)
                                    {
                                        visibleSubTreeCount += GetVisibleDescendantCount(child);
                                    }
                                }
                                // When the row is not in this filtered branch, its visible rows
                                // are subtracted and the search moves to the next sibling.
                                index -= visibleSubTreeCount;
                            }
                        }
                    }
                }
                else
                {
                    if (!childNode.IsFilteredOut)
                    {
                        if (index <= 0)
                        {
                            nextNode = childNode;
                            break;
                        }
                        else if (childNode != null && childNode.IsExpanded)
                        {
                            var count = childNode.GetYAmountCache();
                            // The node's row count includes its own row, so an index below count
                            // lands inside its branch. Example: count 4, index 3 goes to the child
                            // at index 2.
                            if (index <= count - 1)
                            {
                                index--;
                                nextNode = GetNode(childNode.ChildNodes!, index);
                                break;
                            }
                            else
                            {
                                // Skips this node and its whole branch in one step.
                                index -= count;
                            }
                        }
                        else
                        {
                            index--;
                        }
                    }
                }
            }

            return nextNode;
        }

        public TreeViewNode? GetFilteredNode(TreeViewNodeCollection treeViewNodes, int index)
        {
            TreeViewNode? nextNode = null;
            foreach (var childNode in treeViewNodes)
            {
                if (childNode.IsFilteredOut)
                {
                    if (childNode != null && childNode.IsExpanded &&
                        childNode.ChildNodes != null && childNode.ChildNodes.Count > 0)
                    {
                        var count = childNode.GetYAmountCache();
                        if (index <= count - 1)
                        {
                            index--;
                            nextNode = GetFilteredNode(childNode.ChildNodes, index);
                            if (nextNode != null)
                            {
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            index -= count;
                        }
                    }
                }
                else
                {
                    if (index <= 0)
                    {
                        nextNode = childNode;
                        break;
                    }
                    else if (childNode != null && childNode.IsExpanded &&
                                   childNode.ChildNodes != null && childNode.ChildNodes.Count > 0)
                    {
                        var count = childNode.GetYAmountCache();
                        if (index <= count - 1)
                        {
                            index--;
                            nextNode = GetNode(childNode.ChildNodes, index);
                            break;
                        }
                        else
                        {
                            index -= count;
                        }
                    }
                    else
                    {
                        index--;
                    }
                }
            }
            return nextNode;
        }


        /// <summary>
        /// Get next node found after traversing
        /// </summary>
        /// <param name="node">reference node</param>
        /// <returns>Next node</returns>
        public TreeViewNode? GetNext(TreeViewNode? node)
        {
            TreeViewNode? resultNode = null;
            // From an expanded node, the next row is its first visible descendant.
            if (node != null && node.IsExpanded)
            {
                resultNode = GetNextChildNode(node);
            }

            if (resultNode != null)
            {
                return resultNode;
            }


            var parent = node?.ParentNode;
            if (parent != null)
            {
                // Check the parent's child nodes and get the node which is next to current node            
                resultNode = FindNode(parent.ChildNodes!, node!);

                // If no sibling found, try to get next node starting from parent
                if (resultNode == null)
                {
                    // When there is no later sibling, the next row is a sibling of a higher
                    // ancestor.
                    resultNode = GetNextNode(parent);
                }
            }
            else if (rootNodes != null)
            {
                var nodes = rootNodes;
                resultNode = this.FindNode(nodes, node!);
            }

            // Safety guard: if resultNode is filtered,
            // continue traversing to find a visible next node.
            if (resultNode != null && resultNode.IsFilteredOut)
            {
                // Recursion continues past a filtered-out result until it reaches a visible node
                // or null.
                resultNode = GetNext(resultNode);
            }

            return resultNode;
        }

        public void Dispose()
        {
            rootNodes = null;
        }

        private TreeViewNode? GetNextChildNode(TreeViewNode node)
        {
            TreeViewNode? resultNode = null;
            if (node != null && node.IsExpanded && node.ChildNodes != null && node.ChildNodes.Count > 0
                && node.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                foreach (var childNode in node.ChildNodes)
                {
                    // The first visible child is the next node; filtered children
                    // are searched for visible descendants.
                    if (!childNode.IsFilteredOut)
                    {
                        resultNode = childNode;
                        break;
                    }

                    // A filtered-out child is searched for visible descendants only when it is
                    // expanded, because GetNextChildNode checks IsExpanded.
                    resultNode = GetNextChildNode(childNode);
                    if (resultNode != null)
                    {
                        break;
                    }
                }
            }

            return resultNode;
        }

        /// <summary>
        /// Gets the first visible child node from a collection, recursively searching into expanded filtered nodes.
        /// Used to find visible nodes when the direct sibling is filtered out.
        /// Only recurses into expanded nodes.
        /// </summary>
        private TreeViewNode? GetFirstVisibleChild(TreeViewNodeCollection nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return null;
            }

            foreach (var node in nodes)
            {
                if (!node.IsFilteredOut)
                {
                    return node;
                }
                // Only recurse into expanded filtered nodes
                if (node.IsExpanded && node.ChildNodes != null && node.ChildNodes.Count > 0)
                {
                    var result = GetFirstVisibleChild(node.ChildNodes);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Considers the supplied node as reference and gets the next node which is not filter out
        /// </summary>
        /// <param name="nodes">Node collection to be searched on</param>
        /// <param name="node">reference node</param>
        /// <returns>Node which is not filter out next to the supplied node</returns>
        private TreeViewNode? FindNode(TreeViewNodeCollection nodes, TreeViewNode node)
        {
            if (node == null || nodes == null)
            {
                return null;
            }

            var index = nodes.IndexOf(node);
            if (index == -1)
            {
                return null;
            }

            for (int i = index + 1; i < nodes.Count; i++)
            {
                var value = nodes[i];
                if (!value.IsFilteredOut)
                {
                    return value;
                }
                // When sibling is filtered but expanded with children, search into those children
                // for the first visible descendant
                else if (value.IsExpanded && value.ChildNodes != null && value.ChildNodes.Count > 0)
                {
                    // A filtered-out sibling with no visible descendant is skipped, and the search
                    // moves to the next sibling.
                    var result = GetFirstVisibleChild(value.ChildNodes);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the next node after parentNode's entire subtree (for nodes where GetNextChildNode returns null)
        /// </summary>
        /// <param name="node">reference node to be retrieved from</param>
        /// <returns>Node which is not filter out next to the supplied node subtree</returns>
        private TreeViewNode? GetNextNode(TreeViewNode? node)
        {
            if (node == null)
            {
                return null;
            }

            TreeViewNode? resultNode = null;
            var parent = node.ParentNode;

            while (node != null && parent != null)
            {
                resultNode = FindNode(parent.ChildNodes!, node);

                // If no sibling found at this level, try next parent level
                if (resultNode == null)
                {
                    // Climbs one level each time, so the loop stops at a root, which is then
                    // searched in rootNodes.
                    node = node.ParentNode;
                    parent = node?.ParentNode;
                }
                else
                {
                    return resultNode;
                }
            }

            if (rootNodes != null && node != null)
            {
                resultNode = FindNode(rootNodes, node);
            }

            return resultNode;
        }

        /// <summary>
        /// Counts the total number of non-filtered nodes in the subtree of a filtered node.
        /// Used to correctly calculate positions in GetNode() when skipping filtered nodes.
        /// </summary>
        private int GetVisibleDescendantCount(TreeViewNode filteredNode)
        {
            int count = 0;
            if (filteredNode == null || !filteredNode.IsExpanded || filteredNode.ChildNodes == null)
            {
                return count;
            }

            foreach (var child in filteredNode.ChildNodes)
            {
                if (!child.IsFilteredOut)
                {
                    // Visible children add their whole cached row count; filtered-out children add
                    // only their visible descendants.
                    count += child.GetYAmountCache();
                }
                else if (child.IsExpanded && child.ChildNodes != null && child.ChildNodes.Count > 0)
                {
                    count += GetVisibleDescendantCount(child);
                }
            }

            return count;
        }
    }
}
