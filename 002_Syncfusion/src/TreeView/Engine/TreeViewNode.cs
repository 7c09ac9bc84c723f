using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Syncfusion.TreeView.Engine
{
    /// <summary>
    /// A node of the tree: holds one data item (or, unbound, any content), its child nodes and its
    /// expanded, checked and filtered state.
    /// </summary>
    public class TreeViewNode : INotifyPropertyChanged, IDisposable
    {
        private object content;
        private bool isExpanded;
        private bool? isChecked = false;
        private bool hasChildNodes;
        private bool showExpanderAnimation;
        private bool isFilteredOut;
        private TreeViewNode parentNode;
        internal IEnumerable childItemSource;
        /// <summary>
        /// Visible rows of this node's branch, -1 while it must be counted again.
        /// </summary>
        private int yAmountCache = -1;

        public TreeViewNode()
        {
            ChildNodes = new TreeViewNodeCollection(this);
        }

        internal TreeViewNode(object content, int level, bool isExpanded, TreeViewNode parentNode, int order) : this()
        {
            this.Content = content;
            this.Level = level;
            this.isExpanded = isExpanded;
            this.parentNode = parentNode;
            this.Order = order;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on a top node for a property change of any node of its branch.
        /// </summary>
        internal event TreeViewNodePropertyChangedEventHandler TreeViewNodePropertyChanged;

        /// <summary>
        /// Raised on a top node for a change of any child collection of its branch.
        /// </summary>
        internal event TreeViewNodeChildNodesCollectionChangedEventHandler TreeViewNodeChildNodesCollectionChanged;

        public object Content
        {
            get { return content; }
            set
            {
                if (content == value)
                    return;
                UnSubscribeContentPropertyChange();
                content = value;
                if (content is INotifyPropertyChanged notifier)
                    notifier.PropertyChanged += Content_PropertyChanged;
                OnPropertyChanged();
            }
        }

        public TreeViewNodeCollection ChildNodes { get; }

        public TreeViewNode ParentNode
        {
            get { return parentNode; }
            internal set
            {
                parentNode = value;
                UpdateLevel(value == null ? 0 : value.Level + 1);
            }
        }

        public int Level { get; private set; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded == value)
                    return;
                isExpanded = value;
                SetDirtyOnExpandOrCollapse();
                OnPropertyChanged();
            }
        }

        public bool? IsChecked
        {
            get { return isChecked; }
            set { SetIsChecked(value, true); }
        }

        public bool HasChildNodes
        {
            get { return hasChildNodes; }
            set
            {
                if (hasChildNodes == value)
                    return;
                hasChildNodes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shows a busy indicator in place of the expander while the children load on demand.
        /// </summary>
        public bool ShowExpanderAnimation
        {
            get { return showExpanderAnimation; }
            set
            {
                if (showExpanderAnimation == value)
                    return;
                showExpanderAnimation = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Child items given on demand; the bound view turns them into child nodes.
        /// </summary>
        public IEnumerable ChildItemSource
        {
            get { return childItemSource; }
            set
            {
                childItemSource = value;
                RaiseToRoot(PropertyChangeNotificationSource.ChildItemSource, new PropertyChangedEventArgs(nameof(ChildItemSource)));
            }
        }

        internal bool IsSelected { get; set; }

        /// <summary>
        /// The item's place in its source, which clearing a sort goes back to.
        /// </summary>
        internal int Order { get; }

        internal bool IsFilteredOut
        {
            get { return isFilteredOut; }
            set
            {
                if (isFilteredOut == value)
                    return;
                isFilteredOut = value;
                SetDirtyOnExpandOrCollapse();
            }
        }

        /// <summary>
        /// Whether a check state given to this node is handed on to children created later.
        /// </summary>
        internal bool ShouldUpdateChildNodes { get; set; } = true;

        /// <summary>
        /// Sets the check state; <paramref name="shouldUpdateChildNodes"/> tells whether children
        /// created later take it over.
        /// </summary>
        internal void SetIsChecked(bool? value, bool shouldUpdateChildNodes)
        {
            ShouldUpdateChildNodes = shouldUpdateChildNodes;
            if (isChecked == value)
                return;
            isChecked = value;
            OnPropertyChanged(nameof(IsChecked));
        }

        /// <summary>
        /// Rows this node's branch takes: its own (unless filtered out) and, when expanded, its
        /// children's.
        /// </summary>
        internal int GetYAmountCache()
        {
            if (yAmountCache < 0)
            {
                var count = IsFilteredOut ? 0 : 1;
                if (IsExpanded)
                {
                    foreach (var child in ChildNodes)
                        count += child.GetYAmountCache();
                }
                yAmountCache = count;
            }
            return yAmountCache;
        }

        internal int GetMaxLevel()
        {
            var level = Level;
            if (IsExpanded)
            {
                foreach (var child in ChildNodes)
                    level = Math.Max(level, child.GetMaxLevel());
            }
            return level;
        }

        internal void SetDirty()
        {
            yAmountCache = -1;
        }

        /// <summary>
        /// Drops the row counts of this node and its ancestors.
        /// </summary>
        internal void SetDirtyOnExpandOrCollapse()
        {
            for (var node = this; node != null; node = node.ParentNode)
                node.SetDirty();
        }

        internal void NotifyCollectionChangedToRootNode(TreeViewNode node, int count, NotifyCollectionChangedEventArgs args)
        {
            TreeViewNodeChildNodesCollectionChanged?.Invoke(node, count, args);
        }

        internal void UnSubscribeContentPropertyChange()
        {
            if (content is INotifyPropertyChanged notifier)
                notifier.PropertyChanged -= Content_PropertyChanged;
        }

        public void Dispose()
        {
            UnSubscribeContentPropertyChange();
            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            return content?.ToString() ?? base.ToString();
        }

        private void UpdateLevel(int level)
        {
            if (Level == level)
                return;
            Level = level;
            foreach (var child in ChildNodes)
                child.UpdateLevel(level + 1);
        }

        private void Content_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseToRoot(PropertyChangeNotificationSource.Content, e);
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var args = new PropertyChangedEventArgs(propertyName);
            PropertyChanged?.Invoke(this, args);
            RaiseToRoot(PropertyChangeNotificationSource.Node, args);
        }

        private void RaiseToRoot(PropertyChangeNotificationSource source, PropertyChangedEventArgs args)
        {
            var root = this;
            while (root.ParentNode != null)
                root = root.ParentNode;
            root.TreeViewNodePropertyChanged?.Invoke(this, source, args);
        }
    }
}
