// Stand-in for Syncfusion.Maui.Core.SfView: a MAUI Layout whose subclasses measure, arrange and draw their children themselves.
using Microsoft.Maui.Layouts;

namespace Syncfusion.Maui.Core
{
    public partial class SfView : Layout, IDrawable
    {
        /// <summary>Whether <see cref="OnDraw"/> paints below or above the children.</summary>
        public DrawingOrder DrawingOrder { get; set; }

        /// <summary>Marks a view that only lays out children.</summary>
        protected bool IsLayoutControl { get; set; }

        /// <summary>Measures every child; the size asked for is the largest child's.</summary>
        protected virtual Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            var size = Size.Zero;
            foreach (var child in Children)
            {
                var desired = child.Measure(widthConstraint, heightConstraint);
                size = new Size(Math.Max(size.Width, desired.Width), Math.Max(size.Height, desired.Height));
            }

            return size;
        }

        /// <summary>Gives every child the whole bounds.</summary>
        protected virtual Size ArrangeContent(Rect bounds)
        {
            foreach (var child in Children)
            {
                child.Arrange(bounds);
            }

            return bounds.Size;
        }

        protected virtual void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
        }

        /// <summary>Asks the platform view to draw again; a handler maps the command to its redraw.</summary>
        public void InvalidateDrawable() => Handler?.Invoke(nameof(InvalidateDrawable));

        void IDrawable.Draw(ICanvas canvas, RectF dirtyRect) => OnDraw(canvas, dirtyRect);

        protected override ILayoutManager CreateLayoutManager() => new ContentLayoutManager(this);

        private sealed class ContentLayoutManager : ILayoutManager
        {
            private readonly SfView view;

            public ContentLayoutManager(SfView view) => this.view = view;

            public Size Measure(double widthConstraint, double heightConstraint) => view.MeasureContent(widthConstraint, heightConstraint);

            public Size ArrangeChildren(Rect bounds) => view.ArrangeContent(bounds);
        }
    }
}
