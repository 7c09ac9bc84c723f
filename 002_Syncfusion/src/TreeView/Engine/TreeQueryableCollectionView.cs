/*
 * Builds a tree of TreeViewNode objects over an enumerable source and keeps each node's check
 * state in step with a bindable CheckedItems collection. GetNodes calls EnsureInitialized on
 * demand, which recreates the root node collection, wires the node property and collection
 * handlers, populates the tree and then expands nodes or requests child items according to the
 * auto-expand mode. Child levels are built by PopulateTreeNodes and PopulateNodes from request
 * arguments, and are rebuilt when a node's child source or child property changes. Check state
 * flows both ways: CheckedItems_CollectionChanged pushes collection edits onto nodes, and
 * UpdateCheckedItems and RemoveCheckedItemsRecursivly push node changes back. The
 * SuspendPropertyChangeProcess and SuspendCheckedItemsChangeProcess flags are raised around these
 * writes so one direction does not re-trigger the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Syncfusion.Maui.TreeView;

namespace Syncfusion.TreeView.Engine
{
    internal class TreeQueryableCollectionView : TreeCollectionView
    {
        /// <summary>
        /// Items enumerable as handed in; GetFirstItem reads its first element and Remove edits the
        /// list behind it.
        /// </summary>
        internal IEnumerable Source;
        /// <summary>
        /// Cached by GetFirstItem after the first successful read, so later calls do not enumerate
        /// the source again.
        /// </summary>
        internal object FirstItem;
        /// <summary>
        /// Reset to None by EnsureInitialized; GetNodes rebuilds the whole tree whenever it is
        /// DeferRefresh.
        /// </summary>
        TreeViewRefreshMode refreshMode;

        /// <summary>
        /// Data items whose nodes are checked, matched against node Content; SetCheckedItems
        /// attaches CheckedItems_CollectionChanged to it.
        /// </summary>
        internal ObservableCollection<object> CheckedItems { get; set; }

        public TreeQueryableCollectionView(IEnumerable source, ITreeCollectionView treeView)
        {
            // SetSource runs before treeView is assigned in this constructor.
            SetSource(source);
            this.treeView = treeView;
        }

        /// <summary>
        /// Handles three cases: a new ChildItemSource on a node, a change to a content property
        /// that supplies child items, and everything else, which goes to the base class.
        /// </summary>
        internal override void Nodes_PropertyChanged(TreeViewNode node, PropertyChangeNotificationSource notificationSource, PropertyChangedEventArgs e)
        {
            if (notificationSource == PropertyChangeNotificationSource.ChildItemSource && e.PropertyName == "ChildItemSource")
            {
                PopulateNodes(node, node.ChildItemSource);
                // The node and every ancestor up to the root are marked dirty after its children
                // are replaced.
                node.SetDirty();
                var parent = node.ParentNode;
                while (parent != null)
                {
                    parent.SetDirty();
                    parent = parent.ParentNode;
                }
                // Assigning the backing field bypasses any logic in the ChildItemSource property
                // setter.
                node.childItemSource = null;
            }
            else if (notificationSource == PropertyChangeNotificationSource.Content)
            {
                // Applies when the changed property is the child property of any hierarchy
                // descriptor, or the tree view's default ChildPropertyName.
                if ((this.treeView != null && this.treeView.HierarchyPropertyDescriptors.Any(hd => hd.ChildPropertyName == e.PropertyName)) || e.PropertyName == treeView?.ChildPropertyName)
                {
                    // The height is read before and after the rebuild so that
                    // ChildItemsSourceChanged receives both values.
                    var oldHeight = node.GetYAmountCache() - 1;
                    // The old children are cleared between Suspend and Resume, and HasChildNodes
                    // is reset so RequestTreeItems fetches children from the new property value.
                    node?.ChildNodes?.Suspend();
                    node?.ChildNodes?.Clear();
                    node.HasChildNodes = false;
                    node?.ChildNodes?.Resume();
                    RootNode?.SetDirty();
                    RequestTreeItems(node);
                    var newHeight = node.GetYAmountCache() - 1;
                    // ChildItemsSourceChanged is called only when the node is visible and
                    // expanded; otherwise the children are rebuilt silently.
                    if (IsNodeVisible(node) && node.IsExpanded)
                        ChildItemsSourceChanged(node, oldHeight, newHeight, e);
                }
            }
            else
                base.Nodes_PropertyChanged(node, notificationSource, e);
        }

        /// <summary>
        /// Returns the source's first element, or null when the source is null or empty or when
        /// enumeration throws. A null first element is not cached, so the source is enumerated
        /// again on the next call; for a source of {a, b}, a is cached and returned from then on.
        /// </summary>
        internal virtual object GetFirstItem()
        {
            try
            {
                if (FirstItem == null)
                {
                    if (Source == null)
                        return null;
                    var e = Source.GetEnumerator();
                    if (e != null && e.MoveNext())
                    {
                        FirstItem = e.Current;
                        return FirstItem;
                    }
                    return null;
                }
                return FirstItem;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Creates the root level in Nodes with a null parent node.
        /// </summary>
        internal void PopulateRootNodes(IEnumerable rootItems)
        {
            CreateTreeNodes(rootItems, Nodes, false, null);
        }

        /// <summary>
        /// A null ParentItem marks a request for the root level; otherwise children are built only
        /// for a parent that has none yet, so existing child nodes are not duplicated.
        /// </summary>
        internal void PopulateTreeNodes(TreeViewRequestTreeItemsEventArgs args)
        {
            if (args.ParentItem == null)
            {
                if (args.ChildItems != null)
                {
                    // Nodes stays suspended while the whole root level is added and is resumed
                    // afterwards.
                    Nodes?.Suspend();
                    PopulateRootNodes(args.ChildItems as IEnumerable<object>);
                    Nodes?.Resume();
                }
            }
            else
            {
                if (args?.ParentNode?.ChildNodes?.Count == 0)
                {
#pragma warning disable IL2072 // 'target' argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.
#pragma warning disable CA1062 // Validate arguments of public methods
                    PopulateNodes(args.ParentNode, args.ChildItems);
#pragma warning restore CA1062 // Validate arguments of public methods
#pragma warning restore IL2072 // 'target' argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to target method. The return value of the source method does not have matching annotations.
                }
            }
        }

        /// <summary>
        /// Replaces the parent's children with nodes built from childItems and sets HasChildNodes
        /// from the result. When the tree view is an SfTreeView, its sorting is applied to the new
        /// children; an empty result skips sorting and sets HasChildNodes to false.
        /// </summary>
        internal void PopulateNodes(TreeViewNode parentNode, IEnumerable childItems)
        {
            parentNode?.ChildNodes?.Suspend();
            if (parentNode.ChildNodes.Any())
            {
                parentNode.ChildNodes.Clear();
            }
            CreateTreeNodes(childItems, parentNode.ChildNodes, false, parentNode);
            parentNode.ChildNodes.Resume();
            if (parentNode.ChildNodes.Any())
            {
                parentNode.HasChildNodes = true;
                if (treeView is SfTreeView view)
                {
                    view.ApplySortingForChildNodes(parentNode);
                }
            }
            else
            {
                parentNode.HasChildNodes = false;
            }
        }

        /// <summary>
        /// Swaps in a new CheckedItems collection. With checkAllNodes set, nodes of the old items
        /// are unchecked first and nodes of the new items are checked next, so an item in both
        /// collections ends up checked. When CheckBoxMode is None, the method returns at once and
        /// the previous collection stays attached.
        /// </summary>
        internal override void SetCheckedItems(ObservableCollection<object> checkedItems, bool checkAllNodes = false)
        {
            if (treeView?.CheckBoxMode == TreeNodeCheckBoxMode.None)
                return;
            if (this.CheckedItems != null)
                this.CheckedItems.CollectionChanged -= CheckedItems_CollectionChanged;
            var oldSource = this.CheckedItems;
            this.CheckedItems = checkedItems;
            // Recursive propagation across the tree runs only when CheckBoxMode is Recursive and
            // NodePopulationMode is Instant.
            var isRecursiveMode = treeView?.CheckBoxMode == TreeNodeCheckBoxMode.Recursive && treeView.NodePopulationMode == TreeNodePopulationMode.Instant ? true : false;
            if (checkAllNodes)
            {
                if (oldSource != null && oldSource.Count > 0)
                {
                    UpdatedNodesIsChecked(oldSource, false);
                    if (isRecursiveMode)
                        UpdateIsCheckedBasedOnCheckedItems(null, Nodes, false);
                }
                if (this.CheckedItems != null)
                {
                    UpdatedNodesIsChecked(this.CheckedItems, true);
                    if (isRecursiveMode)
                        UpdateIsCheckedBasedOnCheckedItems(null, Nodes, true);
                }
            }
            // The handler is reattached whether or not checkAllNodes was set.
            if (this.CheckedItems != null)
                this.CheckedItems.CollectionChanged += CheckedItems_CollectionChanged;
        }

        /// <summary>
        /// Pushes isChecked through a subtree. If the parent already has the target state, it is
        /// pushed to all descendants and the method stops. Otherwise each child already in that
        /// state pushes it down, and each child that differs is recursed into. For children [A
        /// checked, B unchecked with children] and isChecked true, A's descendants are checked and
        /// B's subtree is walked.
        /// </summary>
        internal override void UpdateIsCheckedBasedOnCheckedItems(TreeViewNode parentNode, TreeViewNodeCollection childNodes, bool isChecked)
        {
            if (childNodes == null)
                return;
            if (parentNode != null && parentNode.IsChecked == isChecked)
            {
                UpdateChildNodes(parentNode, isChecked, isChecked);
                return;
            }
            for (int i = 0; i < childNodes.Count; i++)
            {
                if (childNodes[i].IsChecked == isChecked)
                {
                    UpdateChildNodes(childNodes[i], isChecked, isChecked);
                }
                else if (childNodes[i].ChildNodes.Any())
                    UpdateIsCheckedBasedOnCheckedItems(childNodes[i], childNodes[i].ChildNodes, isChecked);
                // After the last sibling is handled, the ancestors are recomputed from that
                // child's state.
                if (i == childNodes.Count - 1 && childNodes[i].ParentNode != null)
                    UpdateParentNodesBasedonChildIsCheckedChanged(childNodes[i], childNodes[i].IsChecked, isChecked);
            }
        }

        /// <summary>
        /// Sets the check state of the node found for each item and skips items that have no node.
        /// Property-change processing stays suspended for the whole loop.
        /// </summary>
        internal void UpdatedNodesIsChecked(ObservableCollection<object> checkedItems, bool cancheckitems)
        {
            if (checkedItems != null)
            {
                SuspendPropertyChangeProcess = true;
                for (int i = 0; i < checkedItems.ToList().Count; i++)
                {
                    var node = RootNode?.GetNode(checkedItems[i], true);
                    if (node != null)
                        node.SetIsChecked(cancheckitems, false);
                }
                SuspendPropertyChangeProcess = false;
            }
        }

        /// <summary>
        /// Keeps check state right as nodes come and go. An added or replacing node is checked if
        /// its Content is in CheckedItems; in Recursive mode the parent is recomputed from its
        /// children. A removed or replaced node has its whole subtree's contents dropped from
        /// CheckedItems.
        /// </summary>
        internal override void ProcessIsCheckedOnNodeCollectionChanged(NotifyCollectionChangedAction action, TreeViewNode newNode, TreeViewNode oldNode)
        {
            if (treeView?.CheckBoxMode == TreeNodeCheckBoxMode.None)
                return;
            if (action == NotifyCollectionChangedAction.Add)
            {
                if (CheckedItems != null && CheckedItems.Contains(newNode.Content))
                {
                    SuspendPropertyChangeProcess = true;
                    newNode.SetIsChecked(true, false);
                    SuspendPropertyChangeProcess = false;
                }
                if (newNode.ParentNode != null)
                {
                    if (treeView?.CheckBoxMode == TreeNodeCheckBoxMode.Recursive)
                        UpdateIsCheckedBasedOnChildNodes(newNode.ParentNode);
                }
            }
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                if (oldNode.ParentNode != null)
                {
                    if (treeView?.CheckBoxMode == TreeNodeCheckBoxMode.Recursive)
                        UpdateIsCheckedBasedOnChildNodes(oldNode.ParentNode);
                }
                RemoveCheckedItemsRecursivly(oldNode);
            }
            else if (action == NotifyCollectionChangedAction.Replace)
            {
                if (CheckedItems != null && CheckedItems.Contains(newNode.Content))
                {
                    SuspendPropertyChangeProcess = true;
                    newNode.SetIsChecked(true, false);
                    SuspendPropertyChangeProcess = false;
                }
                // On Replace, the parent is recomputed only when the old and new nodes differ in
                // check state.
                if (oldNode.IsChecked != newNode.IsChecked)
                {
                    if (newNode.ParentNode != null)
                    {
                        if (treeView?.CheckBoxMode == TreeNodeCheckBoxMode.Recursive)
                            UpdateIsCheckedBasedOnChildNodes(newNode.ParentNode);
                    }
                }
                RemoveCheckedItemsRecursivly(oldNode);
            }
        }

        /// <summary>
        /// Pushes a node's state into CheckedItems. Only IsChecked == true adds, and without
        /// duplicates; false or null removes. The suspend flag makes CheckedItems_CollectionChanged
        /// ignore these edits.
        /// </summary>
        internal override void UpdateCheckedItems(TreeViewNode node)
        {
            if (CheckedItems == null)
                return;
            SuspendCheckedItemsChangeProcess = true;
            if (node.IsChecked == true)
            {
                if (!CheckedItems.Contains(node.Content))
                    CheckedItems.Add(node.Content);
            }
            else
            {
                CheckedItems.Remove(node.Content);
            }
            SuspendCheckedItemsChangeProcess = false;
        }

        /// <summary>
        /// Removes the node's Content and then, depth first, the Content of every descendant.
        /// </summary>
        internal void RemoveCheckedItemsRecursivly(TreeViewNode node)
        {
            if (CheckedItems == null)
                return;
            SuspendCheckedItemsChangeProcess = true;
            CheckedItems.Remove(node.Content);
            for (int i = 0; i < node.ChildNodes.Count; i++)
                RemoveCheckedItemsRecursivly(node.ChildNodes[i]);
            SuspendCheckedItemsChangeProcess = false;
        }

        /// <summary>
        /// Removes the item only when the source resolves to a list that contains it; otherwise
        /// nothing changes.
        /// </summary>
        internal void Remove(object item)
        {
            var list = SfTreeViewHelper.GetSourceListCollection(Source);
            if (list != null && list.Contains(item))
                list.Remove(item);
        }

        /// <summary>
        /// Rebuilds the tree from scratch. Any previous node collection is disposed before a new
        /// one is created and its handlers are attached. Nodes are expanded per AutoExpandMode; in
        /// any other mode, child items are only requested for the root nodes.
        /// </summary>
        internal protected override void EnsureInitialized()
        {
            this.refreshMode = TreeViewRefreshMode.None;
            if (this.NodeCollection != null)
            {
                this.NodeCollection.Dispose();
                this.NodeCollection = null;
            }
            this.NodeCollection = new TreeViewNodeCollection(null);
            this.NodeCollection.NodePropertyChanged += new TreeViewNodePropertyChangedEventHandler(Nodes_PropertyChanged);
            this.NodeCollection.NodeCollectionChanged += new TreeViewNodeChildNodesCollectionChangedEventHandler(Nodes_CollectionChanged);
            PopulateTree();
            if (treeView != null)
            {
                if (treeView.AutoExpandMode == TreeViewAutoExpandMode.AllNodesExpanded)
                    ExpandNodes(-1);
                else if (treeView.AutoExpandMode == TreeViewAutoExpandMode.RootNodesExpanded)
                    ExpandNodes(0);
                else
                    RequestTreeItems(Nodes);
            }
        }

        /// <summary>
        /// Builds the tree lazily on first access, or again after a deferred refresh.
        /// </summary>
        internal protected override TreeViewNodeCollection GetNodes()
        {
            if (this.NodeCollection == null || this.refreshMode == TreeViewRefreshMode.DeferRefresh)
            {
                EnsureInitialized();
            }
            return base.GetNodes();
        }

        /// <summary>
        /// Sets a new node's initial check state. In Recursive mode, under a parent flagged
        /// ShouldUpdateChildNodes with a non-null IsChecked, the node inherits that state and
        /// CheckedItems is updated to match. For example, an unchecked parent yields an unchecked
        /// child whose content is removed. Otherwise the node is checked only if its item is in
        /// CheckedItems.
        /// </summary>
        internal protected override TreeViewNode CreateTreeNode(object item, int level, bool isExpanded, TreeViewNode parentNode, int order)
        {
            var node = new TreeViewNode(item, level, isExpanded, parentNode, order);
            if (treeView?.CheckBoxMode == TreeNodeCheckBoxMode.Recursive && parentNode != null && parentNode.ShouldUpdateChildNodes)
            {
                if (parentNode.IsChecked.HasValue)
                {
                    SuspendPropertyChangeProcess = true;
                    node.SetIsChecked(parentNode.IsChecked, true);
                    SuspendPropertyChangeProcess = false;
                    UpdateCheckedItems(node);
                }
            }
            else if (CheckedItems != null && CheckedItems.Contains(item))
            {
                SuspendPropertyChangeProcess = true;
                node.SetIsChecked(true, false);
                SuspendPropertyChangeProcess = false;
            }
            return node;
        }

        protected virtual void SetSource(IEnumerable source)
        {
            Source = source;
        }

        /// <summary>
        /// Detaches both collection handlers and drops the root's child items before the base
        /// dispose runs. Source and the tree view are released afterwards.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (CheckedItems != null)
            {
                CheckedItems.CollectionChanged -= CheckedItems_CollectionChanged;
                CheckedItems = null;
            }
            if (NodeCollection != null)
            {
                NodeCollection.NodePropertyChanged -= Nodes_PropertyChanged;
                this.NodeCollection.NodeCollectionChanged -= Nodes_CollectionChanged;
                Nodes.ChildItems = null;
            }
            base.Dispose(isDisposing);
            this.Source = null;
            DetachTreeView();
        }

        /// <summary>
        /// Applies external CheckedItems edits to nodes and ignores edits this class makes itself.
        /// Only the first item of NewItems or OldItems is applied. Reset unchecks every node
        /// enumerated from RootNode and pushes that state down through nodes that have children.
        /// </summary>
        void CheckedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SuspendCheckedItemsChangeProcess)
                return;
            SuspendPropertyChangeProcess = true;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        UpdateCheckedState(e.NewItems[0]!, true);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                        UpdateCheckedState(e.OldItems[0]!, false);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.OldItems != null)
                        UpdateCheckedState(e.OldItems[0]!, false);
                    if (e.NewItems != null)
                        UpdateCheckedState(e.NewItems[0]!, true);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    if (RootNode != null)
                    {
                        foreach (var item in RootNode)
                        {
                            item.SetIsChecked(false, false);
                            if (item.HasChildNodes)
                                UpdateChildNodes(item, item.IsChecked, true);
                        }
                    }
                    break;
            }
            SuspendPropertyChangeProcess = false;
        }

        /// <summary>
        /// The item's node, if found, is set to the given state and then propagated in Recursive
        /// mode.
        /// </summary>
        void UpdateCheckedState(object node, bool isChecked)
        {
            var treeNode = GetTreeNode(node);
            if (treeNode != null)
            {
                treeNode.SetIsChecked(isChecked, false);
                UpdateTreeViewNodesForRecursiveChecking(treeNode);
            }
        }

        /// <summary>
        /// Returns null without a tree view or root node. The search flag passed to GetNode is true
        /// only when NodePopulationMode is Instant.
        /// </summary>
        TreeViewNode GetTreeNode(object data)
        {
            if (this.treeView == null || this.RootNode == null)
                return null;
            var isNodeExpandMode = treeView.NodePopulationMode == TreeNodePopulationMode.Instant;
            return this.RootNode.GetNode(data, isNodeExpandMode);
        }

        /// <summary>
        /// In Recursive mode, a node's new state is pushed down to its children and then up through
        /// its ancestors.
        /// </summary>
        void UpdateTreeViewNodesForRecursiveChecking(TreeViewNode treeViewNode)
        {
            if (treeView != null && treeView.CheckBoxMode == TreeNodeCheckBoxMode.Recursive)
            {
                if (treeViewNode.HasChildNodes)
                    UpdateChildNodes(treeViewNode, treeViewNode.IsChecked, true);
                if (treeViewNode.ParentNode != null)
                    UpdateParentNodesBasedonChildIsCheckedChanged(treeViewNode, treeViewNode.IsChecked, true);
            }
        }
    }
}
