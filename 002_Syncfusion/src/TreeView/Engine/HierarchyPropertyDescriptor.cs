using System;
using System.Collections.Generic;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// Names the property that holds the child items of one type of bound item.
    /// </summary>
    public class HierarchyPropertyDescriptor
    {
        public Type TargetType { get; set; }

        public string ChildPropertyName { get; set; }
    }

    /// <summary>
    /// The child property for each type of bound item, for sources that mix types.
    /// </summary>
    public class HierarchyPropertyDescriptors : List<HierarchyPropertyDescriptor>
    {
    }
}
