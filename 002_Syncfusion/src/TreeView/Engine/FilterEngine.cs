namespace Syncfusion.TreeView.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using Syncfusion.Maui.TreeView;

    /// <summary>
    /// Core filtering engine that evaluates nodes based on filter criteria and manages visibility
    /// This class handles the main filtering logic for both Contains and Custom filter modes
    /// </summary>
    internal class FilterEngine
    {
        #region Fields
        private readonly TreeNodeFilterContext context;
        private readonly TreeViewFilterMode filterMode;
        private readonly Predicate<object> filterPredicate;
        private readonly TextEvaluator textEvaluator;
        private readonly HierarchyVisibilityProcessor hierarchyProcessor;
        private readonly NodeTextCache cache;
        private readonly bool isUnBoundMode;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the FilterEngine class
        /// </summary>
        /// <param name="filterMode">The filter mode to use (Contains or Custom)</param>
        /// <param name="filterText">Text to filter by for Contains mode</param>
        /// <param name="filterPath">Property path for Contains mode filtering</param>
        /// <param name="filterPaths">Property paths for Contains mode filtering (supports multiple properties including nested paths via dot-notation)</param>
        /// <param name="filterPredicate">Custom predicate for Custom mode filtering</param>
        /// <param name="isunboundMode">Whether the nodes hold plain string content</param>
        /// <param name="cache">Optional cache for storing computed filter text values</param>
        /// <param name="culture">Culture information for string comparisons</param>
        public FilterEngine(
            TreeViewFilterMode filterMode,
            string filterText,
            string filterPath,
            List<string> filterPaths,
            Predicate<object> filterPredicate,
            bool isunboundMode,
            NodeTextCache? cache = null,
            CultureInfo? culture = null)
        {
            this.filterMode = filterMode;
            this.filterPredicate = filterPredicate;
            this.cache = cache;
            this.isUnBoundMode = isunboundMode;

            // Initialize context
            this.context = new TreeNodeFilterContext(
                filterText,
                filterPath,
                filterPaths,
                culture ?? CultureInfo.CurrentCulture);

            // Initialize components
            switch (filterMode)
            {
                case TreeViewFilterMode.None:
                    // No text evaluator needed for None mode
                    break;

                case TreeViewFilterMode.Custom:
                    // No text evaluator needed for Custom mode
                    break;

                default:
                    this.textEvaluator = new TextEvaluator(this.context, cache);
                    break;
            }

            this.hierarchyProcessor = new HierarchyVisibilityProcessor();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Evaluates all nodes in the collection and determines visibility states
        /// </summary>
        /// <param name="nodes">Collection of nodes to evaluate</param>
        /// <returns>Filter result containing match counts and visibility information</returns>
#if NET6_0_OR_GREATER
        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
#endif
        public FilterResult EvaluateNodes(TreeViewNodeCollection nodes)
        {
            var result = new FilterResult();

            if (nodes != null && nodes.Count > 0)
            {
                // Phase 1: Evaluate individual nodes
                this.EvaluateNodeRecursive(nodes, result);

                // Phase 2: Apply hierarchy rules
                this.hierarchyProcessor.ApplyHierarchyRules(result, nodes);
            }
            return result;
        }

        #endregion

        #region Private Methods
#if NET6_0_OR_GREATER
        [RequiresUnreferencedCode("This method uses dynamic features that may not be preserved during trimming or AOT.")]
#endif
        private void EvaluateNodeRecursive(IEnumerable<TreeViewNode> nodes, FilterResult result)
        {
            if (nodes != null)
            {
                foreach (var node in nodes)
                {
                    if (node != null && node.Content != null)
                    {
                        var isMatch = this.EvaluateNode(node);


                        if (isMatch)
                        {
                            result.MatchedNodes.Add(node);
                            result.MatchedItems.Add(node.Content);
                        }

                        result.NodeVisibility[node] = isMatch;
                        // Recursively process child nodes
                        if (node.ChildNodes != null && node.ChildNodes.Count > 0)
                        {
                            EvaluateNodeRecursive(node.ChildNodes, result);
                        }
                    }
                }
            }
        }

        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        private bool EvaluateNode(TreeViewNode node)
        {
            if (node == null || node.Content == null)
            {
                return false;
            }

            switch (filterMode)
            {
                case TreeViewFilterMode.None:
                    return true; // No filtering - all nodes are visible
                case TreeViewFilterMode.Contains:
                case TreeViewFilterMode.StartsWith:
                case TreeViewFilterMode.Equals:
                    return this.EvaluateTreeViewNode(node);

                case TreeViewFilterMode.Custom:
                    return this.EvaluateCustomPredicate(node);

                default:
                    return false;
            }
        }

#if NET6_0_OR_GREATER
        [RequiresUnreferencedCode("This method uses dynamic features that may not be preserved during trimming or AOT.")]
#endif
        private bool EvaluateTreeViewNode(TreeViewNode node)
        {
            if (this.isUnBoundMode)
            {
                return this.textEvaluator?.EvaluateString(node.Content as string, filterMode) ?? false;
            }
            
            return this.textEvaluator?.Evaluate(node.Content, filterMode) ?? false;
        }

        private bool EvaluateCustomPredicate(TreeViewNode item)
        {
            return filterPredicate != null && filterPredicate(item);
        }

        #endregion
    }

    #region Supporting Classes

    /// <summary>
    /// Contains the result of a filtering operation including match count and node visibility.
    /// </summary>
    internal class FilterResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterResult"/> class.
        /// </summary>
        public FilterResult()
        {
            this.NodeVisibility = new Dictionary<TreeViewNode, bool>();
            this.MatchedNodes = new List<TreeViewNode>();
            this.MatchedItems = new List<object>();
        }

        /// <summary>
        /// Gets a dictionary tracking which nodes should be visible.
        /// </summary>
        public Dictionary<TreeViewNode, bool> NodeVisibility { get; }

        /// <summary>
        /// Gets the list of nodes that directly matched the filter criteria.
        /// </summary>
        public List<TreeViewNode> MatchedNodes { get; }

        /// <summary>
        /// Gets the list of items from matched nodes that directly matched the filter criteria.
        /// </summary>
        public List<object> MatchedItems { get; }

        /// <summary>
        /// Gets the number of nodes that directly matched the filter criteria.
        /// </summary>
        public int MatchCount => this.MatchedNodes.Count;
    }

    #endregion
}
