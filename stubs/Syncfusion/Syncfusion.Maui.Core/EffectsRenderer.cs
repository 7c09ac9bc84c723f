// Stand-in for Syncfusion.Maui.Core.EffectsRenderer: draws a press ripple over a view and reports when it has run its time.
using Microsoft.Maui.Dispatching;

namespace Syncfusion.Maui.Core
{
    public partial class EffectsRenderer
    {
        private readonly View view;

        /// <summary>The canvas the ripple is drawn on; set by DrawEffects (callers may set it by reflection).</summary>
        private ICanvas currentCanvas;

        private bool animating;

        public EffectsRenderer(View view) => this.view = view;

        /// <summary>Raised once a ripple has been shown for <see cref="RippleAnimationDuration"/> milliseconds.</summary>
        public event EventHandler AnimationCompleted;

        public List<RectF> RippleBoundsCollection { get; } = new List<RectF>();

        /// <summary>The area of the latest ripple, empty when none is pending.</summary>
        public RectF RippleBounds => RippleBoundsCollection.Count > 0 ? RippleBoundsCollection[RippleBoundsCollection.Count - 1] : RectF.Zero;

        public double RippleAnimationDuration { get; set; }

        public Brush RippleColorBrush { get; set; }

        /// <summary>The width the ripple spreads over; the ripple's own width when not set.</summary>
        public double ControlWidth { get; set; }

        /// <summary>Draws every pending ripple on the canvas (no hover highlight is kept here).</summary>
        public void DrawEffects(ICanvas canvas, bool drawHighlight)
        {
            currentCanvas = canvas;
            foreach (var bounds in RippleBoundsCollection)
            {
                DrawRipple(bounds);
            }
        }

        public void RemoveRipple()
        {
            animating = false;
            (view as SfView)?.InvalidateDrawable();
        }

        public void RemoveHighlight() => (view as SfView)?.InvalidateDrawable();

        private void DrawRipple(RectF bounds)
        {
            if (currentCanvas == null || RippleColorBrush == null)
            {
                return;
            }

            var width = ControlWidth > 0 ? (float)ControlWidth : bounds.Width;
            var radius = Math.Max(width, bounds.Height) / 2;
            currentCanvas.SetFillPaint(RippleColorBrush, bounds);
            currentCanvas.FillCircle(bounds.X + width / 2, bounds.Center.Y, radius);

            if (!animating)
            {
                animating = true;
                var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.GetForCurrentThread();
                if (dispatcher == null)
                {
                    Complete();
                }
                else
                {
                    dispatcher.DispatchDelayed(TimeSpan.FromMilliseconds(RippleAnimationDuration), Complete);
                }
            }
        }

        private void Complete()
        {
            if (animating)
            {
                animating = false;
                AnimationCompleted?.Invoke(this, EventArgs.Empty);
                (view as SfView)?.InvalidateDrawable();
            }
        }
    }
}
