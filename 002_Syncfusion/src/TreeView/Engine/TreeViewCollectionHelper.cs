using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Syncfusion.TreeView.Engine
{
    internal static class TreeViewCollectionHelper
    {
        /// <summary>
        /// Reads a property (or a dotted / indexed path) of an item.
        /// </summary>
        [RequiresUnreferencedCode("The GetValue is not trim compatible")]
        internal static object GetValue(object record, string propertyName)
        {
            return record == null ? null : TypeDescriptor.GetProperties(record).GetValue(record, propertyName);
        }
    }
}
