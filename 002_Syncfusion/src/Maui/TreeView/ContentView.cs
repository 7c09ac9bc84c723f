/*
 * Draws the selection, the item border and the touch effects for a tree node's content by passing
 * each layer to the parent TreeViewItem during OnDraw, and only when the owning tree view is not
 * in full-row-select mode.
 */
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.TreeView
{


    internal class ContentView : SfContentView
    {
        public ContentView(TreeNodeView treeNodeView)
        {
            DrawingOrder = DrawingOrder.AboveContent;
            this.TreeNodeView = treeNodeView;
        }

        internal TreeNodeView TreeNodeView { get; set; }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            var treeView = TreeNodeView.TreeViewItemInfo?.TreeView;
            var parent = TreeNodeView.Parent as TreeViewItem;

            // Nothing is drawn in full-row-select mode or when the node is not hosted in a
            // TreeViewItem. Bounds are updated first, before any of the render calls below.
            if (treeView != null && parent != null && !treeView.FullRowSelect)
            {
                parent.UpdateBounds(dirtyRect);
                if (TreeNodeView.TreeViewItemInfo!.IsSelectedItem)
                {
                    parent.RenderSelection(canvas, dirtyRect);
                }
                if (TreeNodeView.TreeViewItemInfo!.IsBorderSelected)
                {
                    parent.RenderItemBorder(canvas, dirtyRect);
                }
                if (parent.EffectsRenderer != null)
                {
                    // The effects renderer takes this content's width before it draws.
                    parent.EffectsRenderer.ControlWidth = dirtyRect.Width;
                    parent.EffectsRenderer.DrawEffects(canvas, false);
                }
            }
        }
    }
}
