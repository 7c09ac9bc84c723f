using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.TreeView.Engine
{
    using global::System.Collections.ObjectModel;

    /// <summary>
    /// TreeViewNodeCollection holds all the collection of child nodes. 
    /// All the updates to be logged by implementing all the methods of Collection type.
    /// </summary>
    public class TreeViewNodeCollection : Collection<TreeViewNode>, IDisposable
    {
        protected internal TreeViewNode? ParentNode;

        /// <summary>
        /// Flag to suspend all the processes
        /// </summary>
        private bool isInSuspend;

        #region ctor
        /// <summary>
        /// Initiate class instance
        /// </summary>
        public TreeViewNodeCollection()
        {
        }

        /// <summary>
        /// Initiate class instance with the node as parent. Child nodes for the node should be set to this collection instance.
        /// </summary>
        /// <param name="parentNode">Node as parent node</param>
        public TreeViewNodeCollection(TreeViewNode parentNode)
        {
            // Only collections with a parent update that parent's HasChildNodes and forward
            // changes to the root node.
            ParentNode = parentNode;
        }

        #endregion

        #region Events

        /// <summary>
        /// Event will be raised when the collection has been updated. Example: Add/Remove/Insert to collection have been done.
        /// </summary>
        internal event TreeViewNodeChildNodesCollectionChangedEventHandler? NodeCollectionChanged;

        /// <summary>
        /// Event will be raised when the property get updated for the node.
        /// </summary>
        internal event TreeViewNodePropertyChangedEventHandler? NodePropertyChanged;

        /// <summary>
        /// If we bind collection of child items to the node, raise the added and removed events to this collection instance
        /// </summary>
        private object? childItems;
        internal object? ChildItems
        {
            get
            {
                return this.childItems;
            }

            set
            {
                // The old source is detached before the new one is stored, so it stops adding or
                // removing nodes here.
                if (this.childItems != null)
                {
                    var oldCollection = childItems as INotifyCollectionChanged;
                    if (oldCollection != null)
                    {
                        oldCollection.CollectionChanged -= this.ChildItems_CollectionChanged;
                    }
                }

                if (value != null)
                {
                    var newCollection = value as INotifyCollectionChanged;
                    if (newCollection != null)
                    {
                        // A value that does not raise change notifications is never stored, and
                        // the old source remains in childItems.
                        this.childItems = value;
                        newCollection.CollectionChanged += this.ChildItems_CollectionChanged;
                    }
                }
            }
        }

        private void SetHasChildNodes(TreeViewNode node)
        {
            if (node.ParentNode == null || node.ParentNode.ChildNodes == null)
            {
                return;
            }

            if (node.ParentNode.ChildNodes.Count > 0)
            {
                node.ParentNode.HasChildNodes = true;
            }
            else
            {
                node.ParentNode.HasChildNodes = false;
            }
        }

        private void RaiseNodePropertyChanged(TreeViewNode node, PropertyChangeNotificationSource notificationSource, PropertyChangedEventArgs e)
        {
            NodePropertyChanged?.Invoke(node, notificationSource, e);
        }

        private void Node_TreeViewNodeChildNodesCollectionChanged(TreeViewNode treeViewNode, int count, NotifyCollectionChangedEventArgs e)
        {
            RaiseCollectionChanged(treeViewNode, count, e);
        }

        /// <summary>
        /// Node property changed event listener from the node
        /// Node's ItemsSource, HasChildNodes, and Content property invokes this event listener
        /// </summary>
        /// <param name="node"></param>
        /// <param name="notificationSource"></param>
        /// <param name="e"></param>
        private void Node_PropertyChanged(TreeViewNode node, PropertyChangeNotificationSource notificationSource, PropertyChangedEventArgs e)
        {
            RaiseNodePropertyChanged(node, notificationSource, e);
        }

        /// <summary>
        /// If we bind child items to this collection instance, raise the added, removed, replaced and moved events to this collection instance
        /// </summary>
        /// <param name="sender">ChildItems</param>
        /// <param name="e">Collection changed event args</param>
        private void ChildItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Suspend is used while this collection changes itself, so those changes are not
            // applied twice.
            if (isInSuspend)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems != null)
                {
                    var insertIndex = e.NewStartingIndex;
                    foreach (object item in e.NewItems)
                    {
                        // New child nodes sit one level below the parent; nodes with no parent are
                        // roots at level 0.
                        var level = ParentNode == null ? 0 : ParentNode.Level + 1;
                        var node = new TreeViewNode(item, level, false, this.ParentNode, insertIndex);
                        // Items in a multi-item add are inserted at consecutive indexes from the starting index.
                        this.Insert(insertIndex++, node);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null)
                {
                    foreach (object item in e.OldItems)
                    {
                        var node = this.GetNode(item);
                        // A removed item with no matching node passes null to Remove.
                        this.Remove(node!);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                var level = ParentNode == null ? 0 : ParentNode.Level + 1;
                // Only the first new item of a replace is used.
                var node = new TreeViewNode(e.NewItems != null ? e.NewItems[0] : null, level, false, this.ParentNode, e.NewStartingIndex);
                this[e.NewStartingIndex] = node;
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                Move(e.OldStartingIndex, e.NewStartingIndex);
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset clears all nodes; the source's current items are not reloaded here.
                Clear();
            }
        }

        internal void RaiseCollectionChanged(TreeViewNode? node, int count, NotifyCollectionChangedEventArgs e)
        {
            if (!isInSuspend)
            {
                if (ParentNode != null)
                {
                    // An add that brings Count up to the number of added items means the
                    // collection was empty before, so the parent now has children.
                    if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems?.Count == Count)
                    {
                        ParentNode.HasChildNodes = true;
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Remove && Count == 0)
                    {
                        ParentNode.HasChildNodes = false;
                    }
                    else if (e.Action == NotifyCollectionChangedAction.Reset)
                    {
                        ParentNode.HasChildNodes = false;
                    }

                    // Every change under a parent is forwarded to the top node of its branch.
                    this.NotifyCollectionChangedToRootNode(node, count, e);
                }

                if (NodeCollectionChanged != null)
                {
                    NodeCollectionChanged.Invoke(node!, count, e);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Finds the index of node which holds such data as record in its Content property
        /// </summary>
        /// <param name="record">Data to be found</param>
        /// <returns>Index of the node which contains data as the Content property value</returns>
        public int IndexOfNode(object record)
        {
            var node = this.FirstOrDefault(tnode => tnode.Content == record);
            if (node == null)
            {
                return -1;
            }

            return this.IndexOf(node);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes range of nodes available in the nodes in the given range
        /// </summary>
        /// <param name="index">Starting point to remove nodes</param>
        /// <param name="count">Number of nodes to remove</param>
        public void RemoveRange(int index, int count)
        {
            // Removes from the highest index down so the indexes still to remove do not shift.
            // Example: index 2, count 3 removes 4, then 3, then 2.
            for (int i = index + count - 1; i > index - 1; i--)
            {
                RemoveAt(i);
            }
        }

        public void Move(int oldIndex, int index)
        {
            var node = this[oldIndex];
            if (node == null)
            {
                throw new InvalidOperationException("There is no node in the given index to move");
            }

            // Suspended so the remove and insert raise no separate events; a single Move is raised
            // after Resume.
            Suspend();
            RemoveAt(oldIndex);
            InsertItem(index, node);
            Resume();

            RaiseCollectionChanged(this.ParentNode, -1, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, node, index, oldIndex));
        }

        /// <summary>
        /// Gets the TreeViewNode which holds record as its Content property value.
        /// </summary>
        /// <param name="record">Record to be found in nodes</param>
        /// <returns>TreeViewNode which holds record as Content property value</returns>
        public TreeViewNode? GetNode(object record)
        {
            return this.FirstOrDefault(tnode => tnode.Content == record);
        }

        /// <summary>
        /// Dispose all resources occupied by this node and all child nodes under this node.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        internal void Suspend()
        {
            isInSuspend = true;
        }

        internal void Resume()
        {
            isInSuspend = false;
        }

        internal void NotifyCollectionChangedToRootNode(TreeViewNode? node, int count, NotifyCollectionChangedEventArgs args)
        {
            TreeViewNode? rootNode = node;
            // Walks up to the top ancestor of the node; a null node throws here.
            while (rootNode!.ParentNode != null)
            {
                rootNode = rootNode.ParentNode;
            }

            rootNode.NotifyCollectionChangedToRootNode(node, count, args);
        }

        #region Overrided methods

        protected override void InsertItem(int index, TreeViewNode node)
        {
            if (node != null)
            {
                // Assigning the owner's parent makes the node's ParentNode match the collection it
                // is in.
                node.ParentNode = this.ParentNode;
                base.InsertItem(index, node);

                // Setting the values to zero so that it will be recalculated when .Count/.MaxLevel called next time
                node.SetDirtyOnExpandOrCollapse();
                // Only root collections subscribe to node events; child changes reach them through
                // NotifyCollectionChangedToRootNode.
                if (this.ParentNode == null)
                {
                    WireEvents(node);
                }

                this.RaiseCollectionChanged(this.ParentNode, -1, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, node, index));
            }
        }

        protected override void ClearItems()
        {
            if (this.Any())
            {
                var count = 0;
                TreeViewNode? node = null;
                if (this.ParentNode == null)
                {
                    for (int i = 0; i < Count; i++)
                    {
                        node = this[i];
                        // For roots, the number of rows removed is the sum of each node's cached
                        // row count.
                        count += node.GetYAmountCache();
                        UnWireEvents(node);
                        node.UnSubscribeContentPropertyChange();
                        node = null;
                    }
                }
                else
                {
                    // For children, the parent's cached count minus the parent's own row gives the
                    // rows removed.
                    count = this.ParentNode.GetYAmountCache() - 1;
                    ParentNode.SetDirtyOnExpandOrCollapse();
                }

                // Row counts are read before the base clear, while the items still exist.
                base.ClearItems();
                RaiseCollectionChanged(this.ParentNode, count, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void RemoveItem(int index)
        {
            var node = this[index];
            base.RemoveItem(index);

            if (ParentNode == null)
            {
                UnWireEvents(node);
            }
            else
            {
                ParentNode.SetDirtyOnExpandOrCollapse();
            }

            RaiseCollectionChanged(this.ParentNode, -1, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, node, index));
        }

        protected override void SetItem(int index, TreeViewNode item)
        {
            var replaceNode = this[index];
            if (item == null)
            {
                throw new InvalidOperationException("Replace node should not be null");
            }

            // Uses Remove and Insert, which raise Remove and Add through the overrides, before the
            // base SetItem places the item.
            base.Remove(replaceNode);
            base.Insert(index, item);

            base[index].ParentNode = this.ParentNode;
            if (this.ParentNode == null)
            {
                UnWireEvents(item);
                WireEvents(item);
            }

            base[index].SetDirtyOnExpandOrCollapse();
            base.SetItem(index, item);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (ChildItems != null)
            {
                var collection = childItems as INotifyCollectionChanged;
                if (collection != null)
                {
                    collection.CollectionChanged -= this.ChildItems_CollectionChanged;
                }
            }

            // Only root collections unsubscribe here, because only they subscribed in WireEvents.
            foreach (var node in this)
            {
                if (ParentNode == null)
                {
                    UnWireEvents(node);
                }

                node.Dispose();
            }

            Clear();
            ParentNode = null;
        }

        #endregion

        #region Subscribing And Unsubscribing Events

        /// <summary>
        /// Wire all the events
        /// </summary>
        /// <param name="node"></param>
        private void WireEvents(TreeViewNode node)
        {
            node.TreeViewNodePropertyChanged += new TreeViewNodePropertyChangedEventHandler(Node_PropertyChanged);
            node.TreeViewNodeChildNodesCollectionChanged += new TreeViewNodeChildNodesCollectionChangedEventHandler(Node_TreeViewNodeChildNodesCollectionChanged);
        }

        /// <summary>
        /// Unwire all the events
        /// </summary>
        /// <param name="node"></param>
        private void UnWireEvents(TreeViewNode node)
        {
            node.TreeViewNodePropertyChanged -= new TreeViewNodePropertyChangedEventHandler(Node_PropertyChanged);
            node.TreeViewNodeChildNodesCollectionChanged -= new TreeViewNodeChildNodesCollectionChangedEventHandler(Node_TreeViewNodeChildNodesCollectionChanged);
        }

        #endregion
    }
}
