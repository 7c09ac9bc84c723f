using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// The engine under the tree view: holds the nodes, expands and collapses them, asks for child
    /// items, keeps the check states in step and hands node changes on to the tree view.
    /// </summary>
    internal abstract class TreeCollectionView : IDisposable
    {
        internal ITreeCollectionView treeView;

        /// <summary>
        /// The visible rows over <see cref="Nodes"/>.
        /// </summary>
        internal TopLevelNode RootNode { get; set; }

        internal TreeViewNodeCollection NodeCollection { get; set; }

        internal TreeViewNodeCollection Nodes => GetNodes();

        /// <summary>
        /// Set while the view changes check states itself, so those changes are not processed again.
        /// </summary>
        internal bool SuspendPropertyChangeProcess { get; set; }

        /// <summary>
        /// Set while the view edits the checked items, so that edit is not processed again.
        /// </summary>
        internal bool SuspendCheckedItemsChangeProcess { get; set; }

        internal protected virtual TreeViewNodeCollection GetNodes()
        {
            return NodeCollection;
        }

        internal protected virtual void EnsureInitialized()
        {
        }

        internal protected virtual TreeViewNode CreateTreeNode(object item, int level, bool isExpanded, TreeViewNode parentNode, int order)
        {
            return new TreeViewNode(item, level, isExpanded, parentNode, order);
        }

        /// <summary>
        /// Asks for the child items of a node (or, with no parent, the root items) and adds them
        /// when <see cref="TreeViewRequestTreeItemsEventArgs.CanAddChildNode"/> is set.
        /// </summary>
        internal virtual void RequestTreeItems(TreeViewRequestTreeItemsEventArgs e)
        {
        }

        internal void RequestTreeItems(TreeViewNode node)
        {
            RequestTreeItems(new TreeViewRequestTreeItemsEventArgs { ParentNode = node, ParentItem = node.Content, CanAddChildNode = true });
        }

        /// <summary>
        /// Finds out which of these nodes have children; Instant population also adds them.
        /// </summary>
        internal void RequestTreeItems(TreeViewNodeCollection nodes)
        {
            if (nodes == null)
                return;
            var canAdd = treeView?.NodePopulationMode == TreeNodePopulationMode.Instant;
            foreach (var node in nodes.ToList())
            {
                if (node.ChildNodes.Count == 0 && (canAdd || !node.HasChildNodes))
                    RequestTreeItems(new TreeViewRequestTreeItemsEventArgs { ParentNode = node, ParentItem = node.Content, CanAddChildNode = canAdd });
            }
        }

        internal void PopulateTree()
        {
            RequestTreeItems(new TreeViewRequestTreeItemsEventArgs { CanAddChildNode = true });
        }

        internal void CreateTreeNodes(IEnumerable items, TreeViewNodeCollection nodes, bool isExpanded, TreeViewNode parentNode)
        {
            if (items == null || nodes == null)
                return;
            var level = parentNode == null ? 0 : parentNode.Level + 1;
            var order = 0;
            foreach (var item in items)
                nodes.Add(CreateTreeNode(item, level, isExpanded, parentNode, order++));
            if (treeView != null && treeView.NotificationSubscriptionMode.HasFlag(TreeViewNotificationSubscriptionMode.CollectionChange))
                nodes.ChildItems = items;
        }

        internal void ExpandNode(TreeViewNode node, int level)
        {
            if (node.ChildNodes.Count == 0)
            {
                var loadOnDemand = treeView?.LoadOnDemandCommand;
                if (loadOnDemand != null)
                {
                    if (loadOnDemand.CanExecute(node))
                        loadOnDemand.Execute(node);
                }
                else if (treeView?.ItemsSource != null)
                {
                    // The request loads children only for a node that is not yet known to have any.
                    node.HasChildNodes = false;
                    RequestTreeItems(node);
                }
            }
            if (!node.HasChildNodes)
                return;
            node.IsExpanded = true;
            RequestTreeItems(node.ChildNodes);
            RootNode?.SetDirty();
        }

        internal void CollapseNode(TreeViewNode node, int level)
        {
            node.IsExpanded = false;
            RootNode?.SetDirty();
        }

        /// <summary>
        /// Expands every node up to the given level (-1: all levels).
        /// </summary>
        internal void ExpandNodes(int level)
        {
            ExpandNodes(Nodes, level);
        }

        internal void CollapseNodes(int level)
        {
            CollapseNodes(Nodes, level);
        }

        internal bool IsNodeVisible(TreeViewNode node)
        {
            return RootNode != null && RootNode.IsNodeInView(node);
        }

        internal void ChildItemsSourceChanged(TreeViewNode node, int oldChildNodesCount, int newChildNodescount, PropertyChangedEventArgs e)
        {
            treeView?.ChildItemsSourceChanged(node, oldChildNodesCount, newChildNodescount, e);
        }

        internal virtual void SetCheckedItems(ObservableCollection<object> checkedItems, bool checkAllNodes = false)
        {
        }

        internal virtual void UpdateIsCheckedBasedOnCheckedItems(TreeViewNode parentNode, TreeViewNodeCollection childNodes, bool isChecked)
        {
        }

        internal virtual void ProcessIsCheckedOnNodeCollectionChanged(NotifyCollectionChangedAction action, TreeViewNode newNode, TreeViewNode oldNode)
        {
        }

        internal virtual void UpdateCheckedItems(TreeViewNode node)
        {
        }

        /// <summary>
        /// Gives a node's branch one check state; <paramref name="canUpdateCheckedItems"/> also
        /// records each node in the checked items.
        /// </summary>
        internal void UpdateChildNodes(TreeViewNode node, bool? isChecked, bool canUpdateCheckedItems)
        {
            node.ShouldUpdateChildNodes = true;
            foreach (var child in node.ChildNodes)
            {
                child.SetIsChecked(isChecked, true);
                if (canUpdateCheckedItems)
                    UpdateCheckedItems(child);
                UpdateChildNodes(child, isChecked, canUpdateCheckedItems);
            }
        }

        /// <summary>
        /// Sets a parent checked when all its children are, unchecked when none is, and
        /// indeterminate otherwise; its ancestors follow in turn.
        /// </summary>
        internal void UpdateIsCheckedBasedOnChildNodes(TreeViewNode parentNode)
        {
            if (parentNode == null || parentNode.ChildNodes.Count == 0)
                return;
            var state = parentNode.ChildNodes[0].IsChecked;
            if (parentNode.ChildNodes.Any(child => child.IsChecked != state))
                state = null;
            var suspended = SuspendPropertyChangeProcess;
            SuspendPropertyChangeProcess = true;
            parentNode.SetIsChecked(state, false);
            SuspendPropertyChangeProcess = suspended;
            UpdateCheckedItems(parentNode);
            UpdateIsCheckedBasedOnChildNodes(parentNode.ParentNode);
        }

        /// <summary>
        /// Brings every ancestor of a node in step with its children after the node's state changed.
        /// </summary>
        internal void UpdateParentNodesBasedonChildIsCheckedChanged(TreeViewNode node, bool? isChecked, bool canUpdateCheckedItems)
        {
            UpdateIsCheckedBasedOnChildNodes(node.ParentNode);
        }

        internal virtual void Nodes_PropertyChanged(TreeViewNode node, PropertyChangeNotificationSource notificationSource, PropertyChangedEventArgs e)
        {
            if (notificationSource == PropertyChangeNotificationSource.Node && e.PropertyName == nameof(TreeViewNode.IsChecked) && !SuspendPropertyChangeProcess)
            {
                if (treeView?.CheckBoxMode == TreeNodeCheckBoxMode.Recursive)
                {
                    SuspendPropertyChangeProcess = true;
                    if (node.IsChecked.HasValue)
                        UpdateChildNodes(node, node.IsChecked, true);
                    UpdateParentNodesBasedonChildIsCheckedChanged(node, node.IsChecked, true);
                    SuspendPropertyChangeProcess = false;
                }
                UpdateCheckedItems(node);
                treeView?.RaiseNodeCheckedEvent(node);
            }
            treeView?.Node_PropertyChanged(node, notificationSource, e);
        }

        /// <summary>
        /// Hands a change of a child collection on to the tree view, with the row indexes the
        /// change has on screen; changes inside collapsed branches only drop the row counts.
        /// </summary>
        internal virtual void Nodes_CollectionChanged(TreeViewNode node, int count, NotifyCollectionChangedEventArgs e)
        {
            RootNode?.SetDirty();
            if (RootNode != null)
                RootNode.ResetCache = true;
            var newNode = e.NewItems?[0] as TreeViewNode;
            var oldNode = e.OldItems?[0] as TreeViewNode;
            if (e.Action != NotifyCollectionChangedAction.Move && e.Action != NotifyCollectionChangedAction.Reset)
                ProcessIsCheckedOnNodeCollectionChanged(e.Action, newNode, oldNode);
            if (treeView == null || RootNode == null || (node != null && (!node.IsExpanded || !IsNodeVisible(node))))
                return;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    e = new NotifyCollectionChangedEventArgs(e.Action, newNode, RootNode.IndexOf(newNode));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    var siblings = node == null ? Nodes : node.ChildNodes;
                    var rowIndex = node == null ? 0 : RootNode.IndexOf(node) + 1;
                    for (int i = 0; i < e.OldStartingIndex && i < siblings.Count; i++)
                        rowIndex += siblings[i].GetYAmountCache();
                    e = new NotifyCollectionChangedEventArgs(e.Action, oldNode, rowIndex);
                    break;
                case NotifyCollectionChangedAction.Move:
                    var index = RootNode.IndexOf(newNode);
                    e = new NotifyCollectionChangedEventArgs(e.Action, newNode, index, index);
                    break;
            }
            treeView.Node_CollectionChanged(node, count, e);
        }

        internal void DetachTreeView()
        {
            treeView = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            RootNode = null;
            NodeCollection = null;
        }

        private void ExpandNodes(TreeViewNodeCollection nodes, int level)
        {
            foreach (var node in nodes.ToList())
            {
                if (level != -1 && node.Level > level)
                    return;
                ExpandNode(node, node.Level);
                ExpandNodes(node.ChildNodes, level);
            }
        }

        private void CollapseNodes(TreeViewNodeCollection nodes, int level)
        {
            foreach (var node in nodes)
            {
                if (level == -1 || node.Level <= level)
                    node.IsExpanded = false;
                CollapseNodes(node.ChildNodes, level);
            }
        }
    }
}
