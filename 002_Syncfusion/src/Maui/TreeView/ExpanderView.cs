/*
 * Handles input for a tree node's expander and draws its feedback. Touch and pointer actions set
 * hover and pressed flags, mark the node's element as being over the expander, and request a
 * redraw. OnDraw then paints a rounded hover fill and a clipped ripple from those flags. Taps go
 * to the TreeNodeView as a tap gesture unless the content is a ProgressIndicator. The background
 * color comes from a dynamic resource through a bindable property whose change handler copies it
 * to BackgroundColor. Ripple bounds are set on press and cleared when the effects renderer's
 * animation completes.
 */
using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using static Syncfusion.Maui.TreeView.SfTreeView;
namespace Syncfusion.Maui.TreeView
{

    internal class ExpanderView : SfContentView, ITouchListener, ITapGestureListener
    {

        /// <summary>
        /// Shared by the hover fill and the ripple clip path, so both use the same rounded shape.
        /// </summary>
        float cornerRadius = 4f;

        /// <summary>
        /// Matched to the Label content in UpdateBackgroundRectF. It keeps its previous value when
        /// the content is not a Label.
        /// </summary>
        RectF expanderViewRectF;

        bool isPressed = false;

        bool isMouseHover = false;

        internal static readonly BindableProperty ExpanderBackgroundColorProperty =
           BindableProperty.Create(nameof(ExpanderBackgroundColor), typeof(Color), typeof(ExpanderView), Colors.Transparent, propertyChanged: OnExpanderBackgroundColorChanged);

        EffectsRenderer? effectsRenderer;

        /// <summary>
        /// When false, the next tap is ignored and the flag is set back to true, so only one tap is
        /// skipped.
        /// </summary>
        bool canProcessTouch = true;

        public ExpanderView(TreeNodeView treeNodeView)
        {
            this.AddGestureListener(this);
            this.AddTouchListener(this);
            DrawingOrder = DrawingOrder.AboveContent;
            TreeNodeView = treeNodeView;
            BackgroundColor = ExpanderBackgroundColor;
            this.effectsRenderer = new EffectsRenderer(this);
            VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
            HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
            effectsRenderer.AnimationCompleted += EffectsRenderer_AnimationCompleted;
            // Binds the background color to a theme resource key. The property-change handler then
            // pushes the value to BackgroundColor.
            this.SetDynamicResource(ExpanderBackgroundColorProperty, "SfTreeViewNormalExpanderBackground");
        }

        internal TreeNodeView TreeNodeView { get; set; }

        internal Color ExpanderBackgroundColor
        {
            get { return (Color)GetValue(ExpanderBackgroundColorProperty); }
            set { SetValue(ExpanderBackgroundColorProperty, value); }
        }

        public void OnTap(TapEventArgs e)
        {
            if (Content is not ProgressIndicator)
            {
                if (canProcessTouch)
                {
                    this.TreeNodeView.ProcessTreeViewTouchEvents(true, TreeViewTouchGesture.Tap, e);
                    TreeNodeView.TreeViewItemInfo.Element.IsExpanderView = true;
                }
                else
                {
                    canProcessTouch = true;
                }
            }
        }

        public void OnTouch(PointerEventArgs e)
        {
            var treeViewInfo = this.TreeNodeView.TreeViewItemInfo;
            // Because && binds tighter than ||, Moved counts as hover on every platform, while
            // Entered counts only on WinUI and Mac Catalyst.
            if (e.Action == PointerActions.Moved || e.Action == PointerActions.Entered && (DeviceInfo.Platform == DevicePlatform.WinUI || DeviceInfo.Platform == DevicePlatform.MacCatalyst))
            {
                treeViewInfo.Element.IsExpanderView = true;
                isMouseHover = true;
            }
            else if (e.Action == PointerActions.Exited)
            {
                treeViewInfo.Element.IsExpanderView = false;
                isMouseHover = false;
            }
            else if (e.Action == PointerActions.Pressed)
            {
                treeViewInfo.Element.IsExpanderView = true;
                if (effectsRenderer != null)
                {
                    // Resets the ripple to one rectangle that covers the whole view from 0,0. For
                    // example, a 24 by 24 view gives a ripple area of 0,0,24,24.
                    effectsRenderer.RippleBoundsCollection.Clear();
                    effectsRenderer.RippleBoundsCollection.Add(new RectF(0, 0, (float)Bounds.Width, (float)Bounds.Height));
                }
                isPressed = true;
            }
            else if (e.Action == PointerActions.Released)
            {
                treeViewInfo.Element.IsExpanderView = false;
                isPressed = false;
            }
            else if (e.Action == PointerActions.Cancelled)
            {
                isMouseHover = false;
                isPressed = false;
            }
            // Runs after every action, including unhandled ones, so changes to the hover and
            // pressed flags show at once.
            InvalidateDrawable();
        }

        void ITapGestureListener.ShouldHandleTap(object view)
        {
            // This is for interface implementation
        }

        protected override void OnDraw(ICanvas canvas, RectF rect)
        {
            UpdateBackgroundRectF(rect);
            TreeViewItemInfoBase item = TreeNodeView.TreeViewItemInfo;
            // No hover fill is drawn for a selected item, even while the pointer is over the
            // expander.
            if (isMouseHover && !item.IsSelectedItem)
            {
                var pointOverColor = (Paint)item.TreeView!.PointOverColor;
                canvas.SetFillPaint(pointOverColor, expanderViewRectF);
                canvas.FillRoundedRectangle(expanderViewRectF, cornerRadius);
            }
            if (isPressed)
            {
                var path = new PathF();
#pragma warning disable CS0618 // Type or member is obsolete
                effectsRenderer!.RippleAnimationDuration = item.TreeView.RippleAnimationDuration;
                path.AppendRoundedRectangle(expanderViewRectF, cornerRadius, false);
                // The ripple is clipped to the same rounded rectangle as the hover fill.
                // ResetState afterwards removes the clip and fill settings.
                canvas.ClipPath(path);
#pragma warning restore CS0618 // Type or member is obsolete
                effectsRenderer!.RippleColorBrush = item.TreeView.RippleColor;
                effectsRenderer?.DrawEffects(canvas, false);
                canvas.ResetState();
            }
        }

        static void OnExpanderBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ExpanderView)!.BackgroundColor = (bindable as ExpanderView)!.ExpanderBackgroundColor;
        }

        void UpdateBackgroundRectF(RectF rect)
        {
            if (Content is Microsoft.Maui.Controls.Label label)
            {
                expanderViewRectF.X = (float)label.X;
                expanderViewRectF.Y = (float)label.Y;
                expanderViewRectF.Width = (float)label.Width;
                expanderViewRectF.Height = (float)label.Height;
            }
        }
        private void EffectsRenderer_AnimationCompleted(object? sender, EventArgs e)
        {
            if (effectsRenderer != null)
            {
                // The bounds are added again on the next press, so the ripple is only drawn for
                // the current press.
                effectsRenderer.RippleBoundsCollection.Clear();
            }
        }
    }
}
