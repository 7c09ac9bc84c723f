/*
 * Acts as its own layout manager for the panel that holds the row items. A measure pass sets the
 * scroll viewport to the available height, then has the tree view's layout manager count the rows,
 * ensure items for the visible lines and measure them. An arrange pass places the items and then
 * calls ValidateAndScroll on the layout manager. Scrolling stores the offset in ScrollBar and
 * reruns both passes directly through LayoutRows. RowHeights, ScrollBar and ScrollRows share one
 * set of line sizes and one offset.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Syncfusion.Maui.GridCommon.ScrollAxis;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// The panel inside the scroll view that holds the row items. Rows take their heights from
    /// <see cref="RowHeights"/> (the item height unless sized otherwise); only the rows in view get
    /// items, which the layout manager creates and reuses.
    /// </summary>
    internal class TreeNodeContainer : Layout, ILayoutManager
    {
        /// <summary>
        /// This is the width from the last arrange; it stays 0 until the first arrange, and
        /// InvalidateForceLayout does nothing while it is 0.
        /// </summary>
        private double layoutWidth;

        public TreeNodeContainer()
        {
            RowHeights = new LineSizeCollection();
            ScrollBar = new ScrollInfo();
            // ScrollRows works out the visible lines from ScrollBar's value and view size together
            // with the sizes in RowHeights.
            ScrollRows = new ScrollAxisBase(ScrollBar, RowHeights);
        }

        internal ScrollAxisBase ScrollRows { get; }

        internal LineSizeCollection RowHeights { get; }

        internal ScrollInfo ScrollBar { get; }

        /// <summary>
        /// The row count is the line count of RowHeights, so setting it changes how many lines the
        /// size collection holds.
        /// </summary>
        internal int RowCount
        {
            get { return RowHeights.LineCount; }
            set { RowHeights.LineCount = value; }
        }

        internal double ScrollOffset => ScrollBar.Value;

        internal double TotalExtent => RowHeights.TotalExtent;

        /// <summary>
        /// True during the layout manager's measure and arrange passes, so that
        /// InvalidateForceLayout does not start a nested layout when a handler calls it during a
        /// pass.
        /// </summary>
        internal bool InLayout { get; private set; }

        internal TreeViewScrollView ScrollOwner { get; set; }

        internal LayoutBase TreeViewLayoutManager { get; set; }

        internal double GetCumulativeDistance(int index)
        {
            return RowHeights.GetCumulativeSize(index);
        }

        internal void SetDefaultLineSize(double size)
        {
            RowHeights.DefaultLineSize = size;
        }

        internal void ResetRowHeights()
        {
            RowHeights.ResetSizes();
        }

        internal void WireEvents()
        {
            if (ScrollOwner != null)
                ScrollOwner.Scrolled += OnScrolled;
        }

        internal void UnWireEvents()
        {
            if (ScrollOwner != null)
                ScrollOwner.Scrolled -= OnScrolled;
        }

        /// <summary>
        /// Brings the rows in view up to date now and, when <paramref name="canMeasure"/> is set
        /// (the rows may have changed in number or size), asks the platform to measure again.
        /// </summary>
        internal void InvalidateForceLayout(bool canMeasure = true)
        {
            // Skipped during a pass and before the first arrange, when there is no width to lay
            // out with.
            if (InLayout || layoutWidth <= 0)
                return;
            LayoutRows(layoutWidth);
            // OnScrolled passes false, so scrolling lays out the rows again without asking the
            // platform to measure.
            if (canMeasure)
                InvalidateMeasure();
        }

        protected override ILayoutManager CreateLayoutManager()
        {
            // Returning this makes the ILayoutManager methods below serve as this layout's own
            // measure and arrange.
            return this;
        }

        protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
        {
            base.MeasureOverride(widthConstraint, heightConstraint);
            // The base result is discarded; the desired size is the one computed by the layout
            // manager.
            var size = ((ILayoutManager)this).Measure(widthConstraint, heightConstraint);
            DesiredSize = size;
            return size;
        }

        protected override Size ArrangeOverride(Rect bounds)
        {
            base.ArrangeOverride(bounds);
            ((ILayoutManager)this).ArrangeChildren(new Rect(Point.Zero, bounds.Size));
            return bounds.Size;
        }

        Size ILayoutManager.Measure(double widthConstraint, double heightConstraint)
        {
            var treeView = TreeViewLayoutManager?.TreeView;
            if (treeView == null)
                return Size.Zero;
            // An unbounded width falls back to the tree view's available width.
            var width = double.IsInfinity(widthConstraint) ? treeView.AvailableWidth : widthConstraint;
            InLayout = true;
            // The view size is set before GetVisibleLines, so the visible range matches the
            // current viewport.
            ScrollBar.ViewSize = treeView.AvailableHeight;
            TreeViewLayoutManager.UpdateRowCount();
            TreeViewLayoutManager.EnsureItems(ScrollRows.GetVisibleLines());
            TreeViewLayoutManager.MeasureChildren();
            InLayout = false;
            // With no rows the panel fills the available height so the empty view has room;
            // otherwise its height is the total of all row heights, which sets how far the scroll
            // view can scroll.
            return new Size(width, RowCount == 0 ? treeView.AvailableHeight : TotalExtent);
        }

        Size ILayoutManager.ArrangeChildren(Rect bounds)
        {
            if (TreeViewLayoutManager == null)
                return bounds.Size;
            // Stored for InvalidateForceLayout, which lays out again at this width.
            layoutWidth = bounds.Width;
            InLayout = true;
            TreeViewLayoutManager.ArrangeItems(bounds.Size);
            InLayout = false;
            // ValidateAndScroll runs after InLayout has been reset.
            TreeViewLayoutManager.ValidateAndScroll();
            return bounds.Size;
        }

        private void LayoutRows(double width)
        {
            // Measures with unbounded height, then arranges at the measured height without going
            // through the platform's layout cycle.
            var size = ((ILayoutManager)this).Measure(width, double.PositiveInfinity);
            ((ILayoutManager)this).ArrangeChildren(new Rect(0, 0, width, size.Height));
        }

        private void OnScrolled(object sender, ScrolledEventArgs e)
        {
            // The new offset goes into ScrollBar, so the next GetVisibleLines starts from it.
            ScrollBar.Value = e.ScrollY;
            InvalidateForceLayout(false);
        }
    }
}
