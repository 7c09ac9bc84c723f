/*
 * Builds one tree view row as a layout that is its own layout manager. The constructor adds the
 * expander, check box and content as children, binds the row to its item info and calls
 * UpdateNodeView. UpdateNodeView follows the item's current node through PropertyChanged and asks
 * the SfTreeView which templates apply. It rebuilds the expander or content only while the item
 * info's reload flags are set, then clears those flags. The check box and the node's IsChecked
 * mirror each other both ways, and a flag stops the echo between them. Measure and ArrangeChildren
 * place the three children in one row, while taps go to the tree view's selection controller and
 * descendant measure changes go to the parent.
 */
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.TreeView.Engine;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// The view of one node's row: the expander, the check box and the content (the item
    /// template's view, or the node's text), side by side in the row.
    /// </summary>
    internal class TreeNodeView : Layout, ILayoutManager
    {
        /// <summary>
        /// The node this row listens to; it can lag behind TreeViewItemInfo.Node until
        /// UpdateNodeView runs, and it goes back to null once the row loses its parent.
        /// </summary>
        private TreeViewNode node;
        /// <summary>
        /// True while UpdateCheckBox sets the box from the node, so OnCheckBoxCheckedChanged
        /// doesn't write the same value back to the node.
        /// </summary>
        private bool isUpdatingCheckBox;

        public TreeNodeView(TreeViewItemInfoBase itemInfo)
        {
            TreeViewItemInfo = itemInfo;
            ExpanderView = new ExpanderView(this);
            ContentView = new ContentView(this);
            CheckBoxView = new CheckBox();
            CheckBoxView.CheckedChanged += OnCheckBoxCheckedChanged;
            Children.Add(ExpanderView);
            Children.Add(CheckBoxView);
            Children.Add(ContentView);
            // Both flags are set so that the UpdateNodeView call below creates both views; it
            // clears each flag once its view is built.
            itemInfo.NeedToReloadExpanderView = true;
            itemInfo.NeedToReloadContentView = true;
            // The templates are looked up through the item's node view, which is this one from now on.
            itemInfo.TreeNodeView = this;
            // The item info must already hold a node here, because UpdateNodeView reads
            // node.HasChildNodes without a null check.
            UpdateNodeView();
        }

        internal TreeViewItemInfoBase TreeViewItemInfo { get; set; }

        internal ExpanderView ExpanderView { get; }

        internal ContentView ContentView { get; }

        internal CheckBox CheckBoxView { get; }

        internal DataTemplate ExpanderTemplate { get; private set; }

        internal DataTemplate ContentViewTemplate { get; private set; }

        /// <summary>
        /// Reloads the expander and content when marked (or their template changed) and shows the
        /// node's current expanded, checked and selected state.
        /// </summary>
        internal void UpdateNodeView()
        {
            var itemInfo = TreeViewItemInfo;
            var treeView = itemInfo.TreeView;
            // Moving to another node removes the handler from the old one, so check changes there
            // no longer reach this row.
            if (node != itemInfo.Node)
            {
                if (node != null)
                    node.PropertyChanged -= OnNodePropertyChanged;
                node = itemInfo.Node;
                node.PropertyChanged += OnNodePropertyChanged;
            }
            treeView.ValidateExpanderView(itemInfo);
            // The same call gives the expander template (true) or the content template (false); a
            // null result means the built-in view is used.
            var expanderTemplate = treeView.ValidateExpanderAndContentViewToRefresh(itemInfo, true);
            if (itemInfo.NeedToReloadExpanderView)
            {
                ExpanderTemplate = expanderTemplate;
                ExpanderView.Content = CreateExpanderContent(treeView, expanderTemplate);
                itemInfo.NeedToReloadExpanderView = false;
            }
            // With no expander template, the label's glyph follows IsExpanded on every update, not
            // only on reload; a ProgressIndicator or templated view is left as it is.
            if (ExpanderView.Content is Label glyph && expanderTemplate == null)
                glyph.Text = node.IsExpanded ? "\u25BE" : "\u25B8";
            // A hidden expander still takes ExpanderWidth in Measure and ArrangeChildren, unlike
            // the check box, whose width drops to 0 when it is hidden.
            ExpanderView.IsVisible = node.HasChildNodes;
            var contentTemplate = treeView.ValidateExpanderAndContentViewToRefresh(itemInfo, false);
            if (itemInfo.NeedToReloadContentView)
            {
                ContentViewTemplate = contentTemplate;
                ContentView.Content = CreateContent(treeView, contentTemplate);
                itemInfo.NeedToReloadContentView = false;
            }
            // With CheckBoxMode None the box is hidden, GetCheckBoxWidth gives 0, and the content
            // takes that room.
            CheckBoxView.IsVisible = treeView.CheckBoxMode != TreeNodeCheckBoxMode.None;
            UpdateCheckBox();
            if (treeView.ItemsSource == null)
                UpdateTextColor(itemInfo.IsSelectedItem);
        }

        /// <summary>
        /// A selected row takes SelectionForeground and an unselected one clears the colour;
        /// templated content that isn't a Label is not touched.
        /// </summary>
        internal void UpdateTextColor(bool isSelected)
        {
            if (ContentView.Content is Label label)
                label.TextColor = isSelected ? TreeViewItemInfo.TreeView.SelectionForeground : null;
        }

        /// <summary>
        /// Passes on whether the tap hit the expander, along with the tap point; nothing happens
        /// when the tree view has no selection controller.
        /// </summary>
        internal void ProcessTreeViewTouchEvents(bool isExpanderView, TreeViewTouchGesture gesture, TapEventArgs e)
        {
            TreeViewItemInfo.TreeView.SelectionController?.HandleTouchInteraction(gesture, TreeViewItemInfo, e.TapPoint, isExpanderView);
        }

        /// <summary>
        /// Tells the row item whenever a view inside <paramref name="element"/> must be measured again.
        /// </summary>
        internal void HookDescendantMeasureInvalidated(Element element)
        {
            // Hooks the element and its current visual descendants only, so views added later
            // aren't hooked; calling this twice on the same tree adds the handler twice.
            if (element is VisualElement visual)
                visual.MeasureInvalidated += OnDescendantMeasureInvalidated;
            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren())
            {
                if (child is Element childElement)
                    HookDescendantMeasureInvalidated(childElement);
            }
        }

        /// <summary>
        /// Unhooks the element and its current descendants; a view that left the tree before this
        /// call keeps its handler.
        /// </summary>
        internal void UnHookDescendantMeasureInvalidated(Element element)
        {
            if (element is VisualElement visual)
                visual.MeasureInvalidated -= OnDescendantMeasureInvalidated;
            foreach (var child in ((IVisualTreeElement)element).GetVisualChildren())
            {
                if (child is Element childElement)
                    UnHookDescendantMeasureInvalidated(childElement);
            }
        }

        /// <summary>
        /// A row view that is replaced (taken out of its item) stops following its node.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Runs only on removal (Parent null); a row that gets a new parent keeps its node
            // subscription.
            if (Parent == null && node != null)
            {
                node.PropertyChanged -= OnNodePropertyChanged;
                node = null;
            }
        }

        /// <summary>
        /// Returning itself makes MAUI call the explicit ILayoutManager members below.
        /// </summary>
        protected override ILayoutManager CreateLayoutManager()
        {
            return this;
        }

        protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
        {
            base.MeasureOverride(widthConstraint, heightConstraint);
            // The size from the base call is discarded; DesiredSize comes from the explicit
            // Measure.
            DesiredSize = ((ILayoutManager)this).Measure(widthConstraint, heightConstraint);
            return DesiredSize;
        }

        protected override Size ArrangeOverride(Rect bounds)
        {
            base.ArrangeOverride(bounds);
            // Children are arranged in the row's own coordinates, at the origin with the same
            // size.
            return ((ILayoutManager)this).ArrangeChildren(new Rect(Point.Zero, bounds.Size));
        }

        Size ILayoutManager.Measure(double widthConstraint, double heightConstraint)
        {
            // Example: width 300, ExpanderWidth 40 and a visible 40-wide check box leave 220 for
            // the content; a negative remainder is clamped to 0.
            var contentWidth = Math.Max(0, widthConstraint - GetExpanderWidth() - GetCheckBoxWidth());
            var contentSize = ((IView)ContentView).Measure(contentWidth, heightConstraint);
            // A finite constraint is taken whole; only an infinite one falls back to the content's
            // size plus the two fixed widths.
            var height = double.IsInfinity(heightConstraint) ? contentSize.Height : heightConstraint;
            var width = double.IsInfinity(widthConstraint) ? contentSize.Width + GetExpanderWidth() + GetCheckBoxWidth() : widthConstraint;
            return new Size(width, height);
        }

        /// <summary>
        /// Places the expander and the check box at the start or end the tree view asks for
        /// (swapped right to left) and gives the content the room between them.
        /// </summary>
        Size ILayoutManager.ArrangeChildren(Rect bounds)
        {
            var treeView = TreeViewItemInfo.TreeView;
            double start = 0, end = bounds.Width, height = bounds.Height;
            // Comparing with IsRTL flips the side: Start with IsRTL true gives false, which puts
            // the expander at the end.
            var expanderAtStart = (treeView.ExpanderPosition == TreeViewExpanderPosition.Start) != treeView.IsRTL;
            var checkBoxAtStart = (treeView.CheckBoxPosition == TreeViewCheckBoxPosition.Start) != treeView.IsRTL;
            // The expander is placed first, so it is the outer one when both share a side: both at
            // start with widths 40 put the expander at x 0, the check box at x 40 and the content
            // from 80.
            Place(ExpanderView, GetExpanderWidth(), expanderAtStart, ref start, ref end, height);
            Place(CheckBoxView, GetCheckBoxWidth(), checkBoxAtStart, ref start, ref end, height);
            ((IView)ContentView).Arrange(new Rect(start, 0, Math.Max(0, end - start), height));
            return bounds.Size;
        }

        /// <summary>
        /// Takes width from the start edge (start moves right) or from the end edge (end moves
        /// left), so successive calls pack the views inward.
        /// </summary>
        private static void Place(IView view, double width, bool atStart, ref double start, ref double end, double height)
        {
            if (atStart)
            {
                view.Arrange(new Rect(start, 0, width, height));
                start += width;
            }
            else
            {
                end -= width;
                view.Arrange(new Rect(end, 0, width, height));
            }
        }

        private double GetExpanderWidth()
        {
            return TreeViewItemInfo.TreeView.ExpanderWidth;
        }

        private double GetCheckBoxWidth()
        {
            return CheckBoxView.IsVisible ? TreeViewItemInfo.TreeView.CheckBoxWidth : 0;
        }

        private View CreateExpanderContent(SfTreeView treeView, DataTemplate template)
        {
            // While the node shows its expander animation, a ProgressIndicator replaces both the
            // template and the glyph label.
            if (node.ShowExpanderAnimation)
                return new ProgressIndicator(treeView);
            if (template != null && template.CreateContent() is View view)
            {
                // The expander template always binds to the node; the content's context depends on
                // ItemTemplateContextType.
                view.BindingContext = node;
                return view;
            }
            return new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
        }

        private View CreateContent(SfTreeView treeView, DataTemplate template)
        {
            // Node mode binds the template to the TreeViewNode itself; any other mode binds it to
            // the node's Content.
            var context = treeView.ItemTemplateContextType == ItemTemplateContextType.Node ? node : node.Content;
            if (template != null && template.CreateContent() is View view)
            {
                view.BindingContext = context;
                return view;
            }
            // A template that is missing or doesn't produce a View gives a label of Content's
            // text, which is empty when Content is null.
            return new Label { Text = node.Content?.ToString(), VerticalTextAlignment = TextAlignment.Center };
        }

        private void UpdateCheckBox()
        {
            isUpdatingCheckBox = true;
            // A null IsChecked shows as unchecked, because the CheckBox has only two states.
            CheckBoxView.IsChecked = node.IsChecked == true;
            isUpdatingCheckBox = false;
        }

        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked is followed here; any other node change waits for the next
            // UpdateNodeView.
            if (e.PropertyName == nameof(TreeViewNode.IsChecked))
                UpdateCheckBox();
        }

        private void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Skips the echo from UpdateCheckBox, rows detached from their node, and values the
            // node already has; a null IsChecked differs from either value, so it is overwritten.
            if (!isUpdatingCheckBox && node != null && node.IsChecked != e.Value)
                node.IsChecked = e.Value;
        }

        /// <summary>
        /// The change is passed up only when the parent implements INotifyMeasureInvalidated;
        /// otherwise it is dropped.
        /// </summary>
        private void OnDescendantMeasureInvalidated(object sender, EventArgs e)
        {
            (Parent as INotifyMeasureInvalidated)?.MeasureInvaidated();
        }
    }
}
