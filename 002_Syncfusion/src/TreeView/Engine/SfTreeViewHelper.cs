using System.Collections;

namespace Syncfusion.TreeView.Engine
{
    internal static class SfTreeViewHelper
    {
        /// <summary>
        /// The source as a list that items can be added to and removed from, or null.
        /// </summary>
        internal static IList GetSourceListCollection(IEnumerable source)
        {
            return source is IList list && !list.IsReadOnly && !list.IsFixedSize ? list : null;
        }
    }
}
