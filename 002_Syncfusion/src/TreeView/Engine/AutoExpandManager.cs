namespace Syncfusion.TreeView.Engine
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Manages auto-expansion behavior and expansion state restoration for filtered nodes
    /// </summary>
    internal class AutoExpandManager
    {
        #region Fields

        /// <summary>
        /// Indicates whether auto-expansion on filter is enabled
        /// </summary>
        private readonly bool autoExpandOnFilter;

        /// <summary>
        /// Stores the original expansion state of nodes before filtering for restoration purposes
        /// </summary>
        private Dictionary<TreeViewNode, bool> preFilterExpansionState;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the AutoExpandManager class
        /// </summary>
        /// <param name="autoExpandOnFilter">Whether auto-expansion on filter is enabled</param>
        public AutoExpandManager(bool autoExpandOnFilter)
        {
            // Fixed for the lifetime of the manager; within this class only IsAutoExpandEnabled
            // reads it.
            this.autoExpandOnFilter = autoExpandOnFilter;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets whether auto-expansion is enabled
        /// </summary>
        public bool IsAutoExpandEnabled => this.autoExpandOnFilter;

        /// <summary>
        /// Captures the current expansion state of all nodes for later restoration
        /// </summary>
        /// <param name="rootNodes">Collection of root nodes to capture state from</param>
        /// <remarks>
        /// This method recursively traverses the node tree and stores the expansion state
        /// of each node in the preFilterExpansionState dictionary for restoration purposes.
        /// </remarks>
        public void CaptureExpansionState(TreeViewNodeCollection rootNodes)
        {
            // A null or empty root collection drops any earlier snapshot, so GetRestorationState
            // then returns an empty dictionary.
            if (rootNodes != null && rootNodes.Count > 0)
            {
                // Each capture starts a new dictionary, so nodes removed since the last capture do
                // not linger.
                this.preFilterExpansionState = new Dictionary<TreeViewNode, bool>();
                CaptureExpansionStateRecursive(rootNodes);
            }
            else
            {
                this.preFilterExpansionState = null;
            }
        }

        /// <summary>
        /// Gets the list of nodes that need expansion to show matched nodes (only parent nodes)
        /// </summary>
        /// <param name="filterResult">The filter result containing matched nodes</param>
        /// <returns>List of nodes that need expansion (parent nodes of matched nodes)</returns>
        /// <remarks>
        /// This method identifies all ancestor nodes of matched nodes and returns them for expansion.
        /// Only the actual matched nodes themselves are not expanded - only their parents are expanded.
        /// This ensures minimal disruption to the tree structure while showing filtered results.
        /// </remarks>
        public List<TreeViewNode> GetNodesToExpand(FilterResult filterResult)
        {
            var nodesToExpand = new List<TreeViewNode>();
            
            if (filterResult != null && filterResult.MatchedNodes.Count > 0)
            {
                var matchedNodes = filterResult.MatchedNodes.ToList();
                // A set, so an ancestor shared by several matches is listed once; the returned
                // order is not guaranteed to be tree order and callers should not depend on it.
                var ancestorNodes = new HashSet<TreeViewNode>();
                
                // Only collect ancestors, NOT the matched nodes themselves
                foreach (var matchedNode in matchedNodes)
                {
                    if (matchedNode != null)
                    {
                        var parentNode = matchedNode.ParentNode;
                        // Walks up to the root. A matched root adds nothing, but a match that sits
                        // above another match is added as that match's ancestor.
                        while (parentNode != null)
                        {
                            ancestorNodes.Add(parentNode);
                            parentNode = parentNode.ParentNode;
                        }
                    }
                }
                
                nodesToExpand.AddRange(ancestorNodes);
            }
            
            return nodesToExpand;
        }

        /// <summary>
        /// Gets the dictionary of nodes and their original expansion state for restoration
        /// </summary>
        /// <param name="rootNodes">Collection of root nodes to get restoration state for</param>
        /// <returns>Dictionary mapping nodes to their original expansion state (true = should be expanded, false = should be collapsed)</returns>
        /// <remarks>
        /// This method returns the original expansion state captured before filtering was applied.
        /// The returned dictionary maps each node to its original expansion state, allowing the TreeView
        /// to restore nodes to their exact pre-filter state (both expanded and collapsed nodes).
        /// </remarks>
        public Dictionary<TreeViewNode, bool> GetRestorationState(TreeViewNodeCollection rootNodes)
        {
            var restorationState = new Dictionary<TreeViewNode, bool>();
            
            // rootNodes only gates the copy; entries are not checked against it, so nodes removed
            // after capture are still returned. The caller gets a copy it may change freely.
            if (this.preFilterExpansionState != null && rootNodes != null && rootNodes.Count > 0)
            {
                foreach (var kvp in this.preFilterExpansionState)
                {
                    restorationState[kvp.Key] = kvp.Value;
                }
            }
            
            return restorationState;
        }

        /// <summary>
        /// Clears the stored expansion state data
        /// </summary>
        public void ClearState()
        {
            // After this, GetRestorationState returns an empty dictionary until the next capture.
            this.preFilterExpansionState?.Clear();
            this.preFilterExpansionState = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Recursively captures expansion state for all nodes
        /// </summary>
        /// <param name="nodes">Collection of nodes to process</param>
        private void CaptureExpansionStateRecursive(IEnumerable<TreeViewNode> nodes)
        {
            if (nodes != null && this.preFilterExpansionState != null)
            {
                foreach (var node in nodes)
                {
                    // A null node is skipped together with its subtree. A node reached twice keeps
                    // one entry, and the last write wins.
                    if (node != null)
                    {
                        // Store the original expansion state
                        this.preFilterExpansionState[node] = node.IsExpanded;
                        
                        // Recursively process child nodes
                        if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                        {
                            this.CaptureExpansionStateRecursive(node.ChildNodes);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
