/*
 * A ScrollView that sizes and places its content itself. It always reports the space it is given
 * as its own size. It measures the content with unbounded height, and with unbounded width too
 * when horizontal scrolling is on. It then arranges the content at the origin, at least as large
 * as the viewport.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// The scroll view around the rows; it sizes and places its content itself, so the rows lay
    /// out with or without a platform scroll view.
    /// </summary>
    internal class TreeViewScrollView : ScrollView
    {
        public TreeViewScrollView(bool enableHorizontalScrolling)
        {
            // The orientation is fixed here; only the scroll bar visibilities change later.
            Orientation = enableHorizontalScrolling ? ScrollOrientation.Both : ScrollOrientation.Vertical;
        }

        internal void SetVerticalScrollBarVisibility(ScrollBarVisibility visibility)
        {
            VerticalScrollBarVisibility = visibility;
        }

        internal void SetHorizontalScrollBarVisibility(ScrollBarVisibility visibility)
        {
            HorizontalScrollBarVisibility = visibility;
        }

        protected override Size MeasureOverride(double widthConstraint, double heightConstraint)
        {
            base.MeasureOverride(widthConstraint, heightConstraint);
            // With Both, an infinite width lets wide rows report their full width, so they can
            // scroll sideways.
            var contentWidth = Orientation == ScrollOrientation.Both ? double.PositiveInfinity : widthConstraint;
            (Content as IView)?.Measure(contentWidth, double.PositiveInfinity);
            return new Size(widthConstraint, heightConstraint);
        }

        protected override Size ArrangeOverride(Rect bounds)
        {
            var size = base.ArrangeOverride(bounds);
            if (Content is IView content)
            {
                // Math.Max stretches short content to the viewport and lets long content exceed
                // it. For example, bounds of 300x400 and content of 250x900 give a 300x900
                // rectangle.
                content.Arrange(new Rect(0, 0, Math.Max(bounds.Width, content.DesiredSize.Width), Math.Max(bounds.Height, content.DesiredSize.Height)));
            }
            return size;
        }
    }
}
