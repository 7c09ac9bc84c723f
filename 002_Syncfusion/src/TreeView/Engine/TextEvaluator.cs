/*
 * Decides whether an item passes a text filter. TreeNodeFilterContext bundles the filter text, the
 * property paths to read and the culture. TextEvaluator reads each path's value from the item as a
 * string, through a NodeTextCache when one is given, and compares it with the filter text by the
 * chosen mode. An item matches when any of its paths matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Syncfusion.Maui.TreeView;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// What a text filter compares: the text, the item paths it reads and the culture.
    /// </summary>
    internal class TreeNodeFilterContext
    {
        public TreeNodeFilterContext(string filterText, string filterPath, List<string> filterPaths, CultureInfo culture)
        {
            // A null filter text becomes empty, so Contains and StartsWith then match every
            // non-null text.
            FilterText = filterText ?? string.Empty;
            FilterPath = filterPath;
            FilterPaths = filterPaths;
            Culture = culture;
        }

        public string FilterText { get; }

        public string FilterPath { get; }

        public List<string> FilterPaths { get; }

        public CultureInfo Culture { get; }
    }

    /// <summary>
    /// Matches the filter text against an item's text (its FilterPath / FilterPaths values, else
    /// the item itself), ignoring case.
    /// </summary>
    internal class TextEvaluator
    {
        private readonly TreeNodeFilterContext context;
        private readonly NodeTextCache cache;

        public TextEvaluator(TreeNodeFilterContext context, NodeTextCache cache)
        {
            this.context = context;
            this.cache = cache;
        }

        [RequiresUnreferencedCode("Reads item properties by name.")]
        public bool Evaluate(object item, TreeViewFilterMode filterMode)
        {
            // A non-empty FilterPaths list wins over FilterPath. A null or empty path makes
            // GetText compare the item itself.
            var paths = context.FilterPaths != null && context.FilterPaths.Count > 0 ? context.FilterPaths : new List<string> { context.FilterPath };
            // Any stops at the first path that matches.
            return paths.Any(path => EvaluateString(GetText(item, path), filterMode));
        }

        public bool EvaluateString(string text, TreeViewFilterMode filterMode)
        {
            // A null text matches in no mode, even when the filter text is empty.
            if (text == null)
                return false;
            var compareInfo = context.Culture.CompareInfo;
            // Case is ignored under the culture's rules. For example, "TreeView" passes Contains
            // "view" and Equals "treeview".
            var options = CompareOptions.IgnoreCase;
            switch (filterMode)
            {
                case TreeViewFilterMode.Contains:
                    return compareInfo.IndexOf(text, context.FilterText, options) >= 0;
                case TreeViewFilterMode.StartsWith:
                    return compareInfo.IsPrefix(text, context.FilterText, options);
                case TreeViewFilterMode.Equals:
                    return compareInfo.Compare(text, context.FilterText, options) == 0;
                // A mode not listed here matches nothing.
                default:
                    return false;
            }
        }

        [RequiresUnreferencedCode("Reads item properties by name.")]
        private string GetText(object item, string path)
        {
            // Wrapped in a delegate so that the property is read only when the delegate is
            // invoked.
            Func<string> projector = () => Convert.ToString(string.IsNullOrEmpty(path) ? item : TreeViewCollectionHelper.GetValue(item, path), context.Culture);
            // Without a cache, the value is read again on every call.
            return cache != null ? cache.GetOrAdd(item, path, context.Culture, projector) : projector();
        }
    }
}
