using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.TreeView.Engine;
using System;

namespace Syncfusion.Maui.TreeView
{
#nullable disable
    /// <summary>
    /// Represents an item of TreeView.
    /// </summary>
    public class TreeViewItemInfoBase: ITreeItemView
    {
        #region Fields

        private bool isSelectedItem;

        private int itemIndex = -1;

        private bool isMouseHover;

        private bool isBorderSelected;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance is selected item.
        /// </summary>
        public bool IsSelectedItem
        {
            get
            {
                return isSelectedItem;
            }

            internal set
            {
                if (value == isSelectedItem)
                {
                    return;
                }

                // The setter writes the backing field and Node.IsSelected together so the node
                // model and the item view never disagree about selection; equal values return
                // early and raise no notification.
                Node.IsSelected = isSelectedItem = value;
                // Text color is updated here only when ItemsSource is null, the case where the
                // item's view comes from TreeNodeView rather than a bound template.
                if (TreeView.ItemsSource == null)
                {
                    this.TreeNodeView.UpdateTextColor(IsSelectedItem);
                }

                this.Element?.UpdatePropertyChanged("IsSelectedItem");
            }
        } 

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <value>The node.</value>
        public TreeViewNode Node { get; internal set; }
        
        /// <summary>
        /// Gets the tree view.
        /// </summary>
        /// <value>The tree view.</value>
        public SfTreeView TreeView { get; internal set; }

        /// <summary>
        /// Gets the element.
        /// </summary>
        /// <value>The element.</value>
        public TreeViewItem Element { get; internal set; }

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets a value indicating whether [need to reload node view].
        /// </summary>
        /// <value>
        /// <c>true</c> if [need to reload node view]; otherwise, <c>false</c>.
        /// </value>
        internal bool NeedToReloadNodeView { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [need to reload expander view].
        /// </summary>
        /// <value>
        /// <c>true</c> if [need to reload expander view]; otherwise, <c>false</c>.
        /// </value>
        internal bool NeedToReloadExpanderView { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [need to reload content view].
        /// </summary>
        /// <value>
        /// <c>true</c> if [need to reload content view]; otherwise, <c>false</c>.
        /// </value>
        internal bool NeedToReloadContentView { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value><c>true</c> if this instance is dirty; otherwise, <c>false</c>.</value>
        internal bool IsDirty { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is ensured.
        /// </summary>
        /// <value><c>true</c> if this instance is ensured; otherwise, <c>false</c>.</value>
        internal bool IsEnsured { get; set; }

        /// <summary>
        /// Gets or sets the type of the item.
        /// </summary>
        /// <value>The type of the item.</value>
        internal TreeViewItemType ItemType { get; set; }

        /// <summary>
        /// Gets or sets the index of the item.
        /// </summary>
        /// <value>The index of the item.</value>
        internal int ItemIndex 
        { 
            get
            { 
                return this.itemIndex;
            }

            set
            {
                if (value == this.itemIndex)
                {
                    return;
                }

                this.itemIndex = value;
                // A node being dragged can have its Element at zero opacity; once this item gets a
                // real index and its node is the dragged node, the element is made visible again.
                // The Element and TreeView checks come first so the comparison never dereferences
                // null.
                if (this.itemIndex != -1 && Element != null && Element.Opacity == 0 && TreeView != null && TreeView.DragAndDropController != null && TreeView.DragAndDropController.DraggedNode == this)
                {
                    this.Element.Opacity = 1;
                }

                // Accessibility descriptions contain the index, so they are rebuilt whenever the
                // index changes.
                this.UpdateSemanticProperties();
            }
        }

        internal bool IsMouseHover
        {
            get
            {
                return this.isMouseHover;
            }
            set
            {
                if (this.isMouseHover == value)
                {
                    return;
                }

                this.isMouseHover = value;
                // Unlike the other setters, this one does not guard Element with a null check, so
                // hover must only be set once Element is assigned.
                this.Element.UpdatePropertyChanged("IsMouseHover");
            }
        }

        internal bool IsBorderSelected
        {
            get
            {
                return this.isBorderSelected;

            }
            set
            {
                if (value == this.isBorderSelected)
                {
                    return;
                }

                this.isBorderSelected = value;
                this.Element?.UpdatePropertyChanged("IsBorderSelected");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Calculates the height.
        /// </summary>
        /// <returns>Height of the item.</returns>
        public virtual double CalculateHeight()
        {
            return this.GetAutoFitNodeHeight(this, this.TreeView);
        }

        /// <summary>
        /// Updates the semantic properties when item index changes (or) after view is created.
        /// </summary>
        internal void UpdateSemanticProperties() 
        {
            // Descriptions are only set on the built-in expander; a custom ExpanderTemplate is
            // left to the app.
            if (TreeView.ExpanderTemplate == null && this.TreeNodeView != null)
            {
                // The text has the form " Item{index} Expander", e.g. " Item3 Expander" for index
                // 3, appended to the tree's own description.
                string expanderViewContentDescription = " Item" + this.ItemIndex.ToString() + " Expander";
                var expander = this.TreeNodeView.ExpanderView;
                SemanticProperties.SetDescription(expander, TreeView.SemanticDescription + expanderViewContentDescription);
                // The hint states the action a double tap will perform, so it depends on the
                // current expanded state.
                if (Node.IsExpanded)
                {
                    SemanticProperties.SetHint(expander, "  Double tap to Collapse");
                }
                else
                {
                    SemanticProperties.SetHint(expander, "  Double tap to expand");
                }

                // An AutomationId the app has already set is kept; one is generated only when it
                // is empty.
                if (expander != null && string.IsNullOrEmpty(((NavigableElement)expander).AutomationId))
                {
                    ((NavigableElement)expander).AutomationId = ((NavigableElement)this.TreeView).AutomationId + expanderViewContentDescription;
                }
            }

            // Checkbox descriptions are needed only when a checkbox mode is active.
            if (this.TreeView.CheckBoxMode != TreeNodeCheckBoxMode.None)
            {
                if (this.TreeNodeView?.CheckBoxView != null)
                {
                    var checkBoxViewContentDescription = " Item" + ItemIndex + " Checkbox";
                    var chkBox = this.TreeNodeView.CheckBoxView;
                    SemanticProperties.SetDescription(chkBox, TreeView.SemanticDescription + checkBoxViewContentDescription);
                    if (chkBox != null && string.IsNullOrEmpty(((NavigableElement)chkBox).AutomationId))
                    {
                        ((NavigableElement)chkBox).AutomationId = ((NavigableElement)this.TreeView).AutomationId + checkBoxViewContentDescription;
                    }
                }
            }
        }

        /// <summary>
        /// Invalidates the selected item view.
        /// </summary>
        internal void InvalidateSelectedItemView()
        {
            // Without a node view there is nothing to recolor or redraw.
            if (this.TreeNodeView == null)
            {
                return;
            }

            if (this.TreeView.ItemsSource == null)
            {
                this.TreeNodeView.UpdateTextColor(IsSelectedItem);
            }

            this.Element?.InvalidateDrawable();
            // The content view is redrawn separately because invalidating the element does not
            // cover it here.
            this.TreeNodeView?.ContentView?.InvalidateDrawable();
        }

        /// <summary>
        /// Gets the height of the auto fit node.
        /// </summary>
        /// <param name="itemInfo">The item information.</param>
        /// <param name="treeView">The tree view.</param>
        /// <returns>The Node Height value.</returns>
        internal double GetAutoFitNodeHeight(TreeViewItemInfoBase itemInfo, SfTreeView treeView)
        {
            double height = 0;
            // Zero is returned when no content has been created yet, so callers receive a height
            // of 0 rather than an exception.
            if (itemInfo.TreeNodeView == null || itemInfo.TreeNodeView.ContentView == null || itemInfo.TreeView == null)
            {
                return height;
            }

            var sfTreeView = itemInfo.TreeView;
            // The content starts after the indentation for its level plus the expander column. For
            // example, level 2, indentation 40 and expander width 30 give 2*40+30 = 110.
            double leftPosition = itemInfo.Node.Level * sfTreeView.Indentation + sfTreeView.ExpanderWidth;
            var view = itemInfo.TreeNodeView.ContentView.Content;
            if (view != null)
            {
                // Height is unconstrained so the content can report its natural height. Width is
                // the rounded available width minus the left offset, e.g. 400-110 = 290.
                Size size = new Size(Math.Round(itemInfo.TreeView.AvailableWidth) - leftPosition, double.PositiveInfinity);
                if (treeView.EnableHorizontalScrolling)
                {
                    // With horizontal scrolling the content is not wrapped, so its width is
                    // unconstrained too.
                    size.Width = double.PositiveInfinity;
                }

                height = ((IView)view).Measure(size.Width, size.Height).Height;
                return height;
            }

            return height;
        }
        #endregion

        internal TreeNodeView TreeNodeView
        {
            get;
            set;
        }

        internal AnimationType AnimationType
        {
            get;
            set;
        }
    }

    /// <summary>
    /// TreeViewItemInfo
    /// </summary>
    public class TreeViewItemInfo: TreeViewItemInfoBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewItemInfo"/> class.
        /// </summary>
        public TreeViewItemInfo()
        {
            // A new item has no view yet, so its node view must be loaded on first use.
            NeedToReloadNodeView = true;
        }
        #endregion
    }
}
