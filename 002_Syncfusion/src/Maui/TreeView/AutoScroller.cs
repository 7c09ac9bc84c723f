namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Scrolls the tree view while a dragged node is held near its top or bottom edge.
    /// </summary>
    public class AutoScroller
    {
        private readonly SfTreeView treeView;

        public AutoScroller(SfTreeView treeView)
        {
            this.treeView = treeView;
        }

        /// <summary>
        /// Scrolls one row towards the edge that <paramref name="viewY"/> (a point of the view) is
        /// within one row of.
        /// </summary>
        internal void AutoScroll(double viewY)
        {
            var container = treeView.TreeNodeContainer;
            var viewHeight = treeView.ExtendedScrollView?.Height ?? 0;
            if (container == null || viewHeight <= 0)
                return;
            var step = treeView.ItemHeight;
            double offset;
            if (viewY < step)
                offset = container.ScrollOffset - step;
            else if (viewY > viewHeight - step)
                offset = container.ScrollOffset + step;
            else
                return;
            treeView.UpdateScrollPosition(offset, true);
        }
    }
}
