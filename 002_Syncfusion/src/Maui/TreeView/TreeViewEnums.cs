namespace Syncfusion.Maui.TreeView
{
    #region Public enums

    /// <summary>
    /// Specifies the expander mode for a TreeView node.
    /// </summary>
    public enum TreeViewExpanderPosition
    {
        /// <summary>
        /// Specifies that the expansion indicator is placed at the start position of the TreeViewNode or its header.
        /// </summary>
        Start,

        /// <summary>
        /// Specifies that the expansion indicator is placed at the end position of the TreeViewNode or its header.
        /// </summary>
        End
    }

    /// <summary>
    /// Specifies the positions at which the check box can be displayed in a TreeView node.
    /// </summary>
    public enum TreeViewCheckBoxPosition
    {
        /// <summary>
        /// Specifies that the check box is placed at the start position of the TreeViewNode or its header.
        /// </summary>
        Start,

        /// <summary>
        /// Specifies that the check box is placed at the end position of the TreeViewNode or its header.
        /// </summary>
        End
    }

    /// <summary>
    /// Specifies options to control the expand behavior when tapping on a node in TreeView.
    /// </summary>
    /// <remarks>
    /// When set to <see cref="TreeViewExpandActionTarget.Expander"/>, the node will 
    /// expand or collapse only when the user taps on the expander icon. When set to 
    /// <see cref="TreeViewExpandActionTarget.Node"/>, the node will expand or collapse when 
    /// the user taps anywhere on the node.
    /// </remarks>
    public enum TreeViewExpandActionTarget
    {
        /// <summary>
        /// Indicates that the node will expand or collapse when tapping on the expander icon
        /// </summary>
        Expander,

        /// <summary>
        /// Indicates that the node will expand or collapse when tapping anywhere on the node.
        /// </summary>
        Node,

        /// <summary>
        /// Indicates that no tap expands or collapses the node.
        /// </summary>
        None
    }

    /// <summary>
    /// Specifies options to control the check box state changes when tapping on a node in TreeView.
    /// </summary>
    /// <remarks>
    /// When set to <see cref="TreeViewCheckActionTarget.CheckBox"/>, the check box state changes 
    /// only when the user taps on the check box. When set to <see cref="TreeViewCheckActionTarget.Node"/>, 
    /// the check box state changes when the user taps anywhere on the node.
    /// </remarks>
    public enum TreeViewCheckActionTarget
    {
        /// <summary>
        /// Indicates that the checked state of the check box changes only when tapping on the check box.
        /// </summary>
        CheckBox,

        /// <summary>
        /// Specifies that the check box state will change when tapping anywhere on the node.
        /// </summary>
        Node
    }

    /// <summary>
    /// Specifies the type of node size mode for the TreeView control.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="TreeViewNodeSizeMode"/> enum defines strategies to calculate
    /// node size for performance tuning.
    /// </para>
    /// </remarks>
    public enum TreeViewNodeSizeMode
    {
        /// <summary>
        /// Specifies that the node size will be same for all nodes.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that the node size for each tree node will be different.
        /// </summary>
        Dynamic
    }

    /// <summary>
    /// Specifies the type of filtering mode for the TreeView control.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="TreeViewFilterMode"/> enum defines different modes of filtering in the TreeView control. Filtering allows users to filter the nodes based on the entered filter text.
    /// </para>
    /// </remarks>
    public enum TreeViewFilterMode
    {
        /// <summary>
        /// Specifies that there is no filtering mode applied.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that the filtering mode is contains. In this mode, the TreeView control filters the nodes based on whether the text contains the entered filter text or not.
        /// </summary>
        Contains,

        /// <summary>
        /// Specifies that the filtering mode is starts with. In this mode, the TreeView control filters the nodes based on whether the text starts with the entered filter text or not.
        /// </summary>
        StartsWith,

        /// <summary>
        /// Specifies that the filtering mode is equals. In this mode, the TreeView control filters the nodes based on whether the text is equal to the entered filter text or not.
        /// </summary>
        Equals,

        /// <summary>
        /// Specifies that the filtering mode is custom. In this mode, the TreeView control filters the nodes based on the custom filtering logic provided.
        /// </summary>
        Custom
    }

    /// <summary>
    /// Specifies the selection behavior options available in the TreeView control.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="TreeViewSelectionMode"/> enum defines different modes of selection in the TreeView control. Selection allows users to choose one or more nodes from the tree based on specific rules.
    /// </para>
    /// </remarks>
    public enum TreeViewSelectionMode
    {
        /// <summary>
        /// Configures the TreeView control to allow only a single node to be selected at any given time, replacing any existing selection.
        /// </summary>
        Single,

        /// <summary>
        /// Enables single selection mode where only one node can be selected at a time. You can deselect the selected node by tapping on it again, but clicking on an unselected node will immediately clear the existing selection.
        /// </summary>
        SingleDeselect,

        /// <summary>
        /// Configures the TreeView control to allow multiple nodes selection, where each tap or click toggles the selection state of an individual node.
        /// </summary>
        Multiple,

        /// <summary>
        /// Configures the TreeView control to allow multiple nodes selection, where each tap or click selects only one node, and pressing the Ctrl key enables multiple selection.
        /// </summary>
        Extended,

        /// <summary>
        /// Configures the TreeView control to disable node selection, preventing users from selecting any nodes within the tree structure.
        /// </summary>
        None
    }

    /// <summary>
    /// Specifies the sorting direction options in the TreeView control.
    /// </summary>
    public enum TreeViewSortDirection
    {
        /// <summary>
        /// Specifies that the TreeView control should sort items in ascending order.
        /// </summary>
        /// <remarks>
        /// In ascending order, items are sorted from lowest to highest value. For example,
        /// alphabetical sorting would display items from A to Z, and numerical sorting would
        /// display items from smallest to largest number.
        /// </remarks>
        Ascending,

        /// <summary>
        /// Specifies that the TreeView control should sort items in descending order.
        /// </summary>
        /// <remarks>
        /// In descending order, items are sorted from highest to lowest value. For example,
        /// alphabetical sorting would display items from Z to A, and numerical sorting would
        /// display items from largest to smallest number.
        /// </remarks>
        Descending,
    }

    /// <summary>
    /// Specifies the content type of the <see cref="ItemTemplateContext"/>.
    /// </summary>
    public enum ItemTemplateContextType
    {
        /// <summary>
        /// Specifies that the context contains a TreeView node.
        /// </summary>
        Node,

        /// <summary>
        /// Specifies that the context contains a data item.
        /// </summary>
        Item,
    }

    /// <summary>
    /// Represents the drop position options when dragging a node in a TreeView.
    /// </summary>
    public enum DropPosition
    {
        /// <summary>
        /// The node should be dropped before the target node.
        /// </summary>
        DropAbove,

        /// <summary>
        /// The node should be dropped as a child of the target node.
        /// </summary>
        DropAsChild,

        /// <summary>
        /// The node should be dropped after the target node.
        /// </summary>
        DropBelow,

        /// <summary>
        /// Represents that no drop action will be performed.
        /// </summary>
        None
    }

    /// <summary>
    /// Specifies the draggability options for a node in a TreeView.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The <see cref="TreeViewItemType"/> enum defines different modes of drag and drop in the TreeView control.
    /// </para>
    /// </remarks>
    public enum TreeViewItemType
    {
        /// <summary>
        /// Defines the node type of the dragging tree view action.
        /// </summary>
        Node,

        /// <summary>
        /// Defines the empty view option type of the dragging tree view action.
        /// </summary>
        EmptyView,
    }
    #endregion

    #region Internal Enums

    /// <summary>
    /// Specifies the type of animation to be applied when expanding or collapsing a node.
    /// </summary>
    internal enum AnimationType
    {
        /// <summary>
        /// Specifies no animation effect should be applied during expand/collapse operations.
        /// </summary>
        None,

        /// <summary>
        /// Specifies a fade in animation effect should be applied when expanding a node.
        /// </summary>
        FadeIn,

        /// <summary>
        /// Specifies a transform animation should be applied during expand/collapse operations.
        /// </summary>
        Transform,
    }

    #endregion
}
