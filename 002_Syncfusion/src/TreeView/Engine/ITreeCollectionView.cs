using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// Represents the interface that provides the contract to work with treeview engine.
    /// </summary>
    internal interface ITreeCollectionView
    {
        /// <summary>
        /// Gets or sets the Auto expand mode.
        /// </summary>
        /// <value>Default value is <see cref="TreeViewAutoExpandMode.None"/></value>
        TreeViewAutoExpandMode AutoExpandMode { get; set; }

        /// <summary>
        /// Gets or sets the tree node population mode.
        /// </summary>
        /// <value>The default value is <see cref="TreeNodePopulationMode.Instant"/></value>
        TreeNodePopulationMode NodePopulationMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to subscribe the changes in tree nodes.
        /// </summary>
        /// <value>Default value is <see cref="TreeViewNotificationSubscriptionMode.None"/></value>
        TreeViewNotificationSubscriptionMode NotificationSubscriptionMode { get; set; }

        /// <summary>
        /// Gets or sets the child property name.
        /// </summary>
        /// <value>The default value is <b>null</b></value>
        string ChildPropertyName { get; set; }

        /// <summary>
        /// Gets or sets the hierarchy property descriptor.
        /// </summary>
        /// <value>The default value is null.</value>
        HierarchyPropertyDescriptors HierarchyPropertyDescriptors { get; set; }

        /// <summary>
        /// Gets or sets the items source of the tree view.
        /// </summary>
        /// <value>Default value is null</value>
        object ItemsSource { get; set; }

        /// <summary>
        /// Gets or sets the node check box mode.
        /// </summary>
        /// <value>Default value is <see cref="TreeNodeCheckBoxMode.None"/>.</value>
        TreeNodeCheckBoxMode CheckBoxMode { get; set; }

        /// <summary>
        /// Gets the default command to load the children on demand.
        /// </summary>
        ICommand LoadOnDemandCommand { get; }

        /// <summary>
        /// Expands the node recursively.
        /// </summary>
        /// <param name="treeNode">the tree node.</param>
        void ExpandNode(TreeViewNode treeNode);

        /// <summary>
        /// Raises when the property of an individual item in the collection change.
        /// </summary>
        /// <param name="node">the TreeView node.</param>
        /// <param name="notificationSource">the notification source of the changes</param>
        /// <param name="e">the event args</param>
        void Node_PropertyChanged(TreeViewNode node, PropertyChangeNotificationSource notificationSource, PropertyChangedEventArgs e);

        /// <summary>
        /// Raises when the nested collection raised the collection changed event.
        /// </summary>
        /// <param name="node">the tree view node.</param>
        /// <param name="count">the child nodes count.</param>
        /// <param name="e">the event args</param>
        void Node_CollectionChanged(TreeViewNode node, int count, NotifyCollectionChangedEventArgs e);

        /// <summary>
        /// Raises when the child items source been change.
        /// </summary>
        /// <param name="node">the tree view node.</param>
        /// <param name="oldChildNodesCount">the child nodes count.</param>
        /// <param name="newChildNodescount">the new child nodes count.</param>
        /// <param name="e">the event args</param>
        void ChildItemsSourceChanged(TreeViewNode node, int oldChildNodesCount, int newChildNodescount, PropertyChangedEventArgs e);

        /// <summary>
        /// Raises when the children node checked.
        /// </summary>
        /// <param name="treeNode">the tree view node.</param>
        void RaiseNodeCheckedEvent(TreeViewNode treeNode);
    }

    /// <summary>
    /// Represents the possibility of notification source of individual item in collection change.
    /// </summary>
    internal enum PropertyChangeNotificationSource
    {
        /// <summary>
        /// The notification source is the node itself.
        /// </summary>
        Node,

        /// <summary>
        /// The notification source is the content.
        /// </summary>
        Content,

        /// <summary>
        /// The notification source is the node's child item source.
        /// </summary>
        ChildItemSource
    }

    /// <summary>
    /// Represents the check box modes.
    /// </summary>
    public enum TreeNodeCheckBoxMode
    {
        /// <summary>
        /// The checked state of the parent node is not influenced by the checked state of its child nodes, and the checked state of the child nodes is also not influenced by the checked state of the parent node.
        /// </summary>
        None,

        /// <summary>
        /// The checked state of the node will only affect itself.
        /// </summary>
        Individual,

        /// <summary>
        /// The checked state of the node will affect all its child nodes recursively.
        /// </summary>
        Recursive
    }

    /// <summary>
    /// Represents the tree node population mode.
    /// </summary>
    public enum TreeNodePopulationMode
    {
        /// <summary>
        /// Specifies that the node is populated immediately.
        /// </summary>
        Instant,

        /// <summary>
        /// Specifies that the node will be populated when it is expanded for the first time.
        /// </summary>
        OnDemand,
    }

    /// <summary>
    /// Represents the auto-expand mode.
    /// </summary>
    public enum TreeViewAutoExpandMode
    {
        /// <summary>
        /// The node will not be auto-expanded.
        /// </summary>
        None,

        /// <summary>
        /// The root nodes will be automatically expanded.
        /// </summary>
        RootNodesExpanded,

        /// <summary>
        /// All nodes will be expanded automatically.
        /// </summary>
        AllNodesExpanded,
    }

    /// <summary>
    /// Determines the check box ui refresh modes.
    /// </summary>
    internal enum TreeViewRefreshMode
    {
        /// <summary> 
        /// No refresh operation.
        /// </summary>
        None,

        /// <summary>
        /// Refreshes all check box ui.
        /// </summary>
        DeferRefresh,

        /// <summary>
        /// Refreshes based on the node,
        /// </summary>
        NodeRefresh,
    }

    /// <summary>
    /// Represents the options for subscriptions.
    /// </summary>
    [System.Flags]
    public enum TreeViewNotificationSubscriptionMode
    {
        /// <summary>
        /// Disables all notifications.
        /// </summary>
        None = 0x1,

        /// <summary>
        /// Notifications will be enabled for collection change.
        /// </summary>
        CollectionChange = 0x2,

        /// <summary>
        /// Notifications will be enabled chnages in the property.
        /// </summary>
        PropertyChange = 0x4
    }

    /// <summary>
    /// Hanldes the TreeViewNode's content PropertyChanged event.
    /// </summary>
    /// <param name="treeViewNode">the tree view node.</param>
    /// <param name="notificationSource">the notification source of the changes.</param>
    /// <param name="e">the event args.</param>
    internal delegate void TreeViewNodePropertyChangedEventHandler(TreeViewNode treeViewNode, PropertyChangeNotificationSource notificationSource, PropertyChangedEventArgs e);

    /// <summary>
    /// Hanldes the TreeViewNode's content CollectionChanged event.
    /// </summary>
    /// <param name="treeViewNode">the tree view node.</param>
    /// <param name="count">the child nodes counts.</param>
    /// <param name="e">the event args.</param>
    internal delegate void TreeViewNodeChildNodesCollectionChangedEventHandler(TreeViewNode treeViewNode, int count, NotifyCollectionChangedEventArgs e);
}
