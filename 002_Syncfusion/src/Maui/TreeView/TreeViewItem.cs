using PointerEventArgs = Syncfusion.Maui.Core.Internals.PointerEventArgs;
using Microsoft.Maui;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;
using Syncfusion.TreeView.Engine;
using System.Diagnostics.CodeAnalysis;
using System;
#if WINUI
using Microsoft.Maui.Platform;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
#endif

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Represents the individual tree view node that contains children.
    /// </summary>
    public class TreeViewItem : SfContentView, ITouchListener, ITapGestureListener, IGestureListener,  IRightTapGestureListener, IDoubleTapGestureListener, ILongPressGestureListener, INotifyMeasureInvalidated
    {
        #region Fields

        bool canProcessTouch = true;
        private Microsoft.Maui.Graphics.RectF rippleRect;
        internal bool IsExpanderView;
        internal bool IsHoldingTriggered;
        internal EffectsRenderer EffectsRenderer;
        internal IDispatcherTimer LongPressTimer;
        internal bool IsInDragging;
        internal Point RawPoints;
        private double downX;
        private double downY;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewItem"/> class.
        /// </summary>
        public TreeViewItem()
        {
            this.AddGestureListener(this);
            this.AddTouchListener(this);
            this.EffectsRenderer = new EffectsRenderer(this);
            this.EffectsRenderer.AnimationCompleted += EffectsRenderer_AnimationCompleted;
            this.DrawingOrder = Core.DrawingOrder.AboveContent;
            
            LongPressTimer = this.Dispatcher.CreateTimer();
            LongPressTimer.Interval = TimeSpan.FromMilliseconds(400);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the TreeViewItemInfo used for item.
        /// </summary>
        public TreeViewItemInfoBase? TreeViewItemInfo { get; internal set; }

        bool ITouchListener.IsTouchHandled
        {
            get
            {
                if (IsInDragging)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region Interface Implementation

        #region INotifyMeasureInvalidate

        void INotifyMeasureInvalidated.MeasureInvaidated()
        {
#if WINUI
            if (Content != null && TreeViewItemInfo != null && TreeViewItemInfo.TreeView.LayoutManager != null && TreeViewItemInfo.IsEnsured)
                TreeViewItemInfo.IsDirty = true;
#endif
        }

        #endregion

        #region Gesture Listener

        /// <summary>
        /// Processes the tap events.
        /// </summary>
        /// <param name="e">Event arguments</param>
        public void OnTap(TapEventArgs e)
        {
            if (TreeViewItemInfo != null && TreeViewItemInfo.ItemType == TreeViewItemType.EmptyView)
            {
                return;
            }

            if (TreeViewItemInfo?.TreeNodeView?.ExpanderView?.Content is ProgressIndicator)
                return;

            if (!canProcessTouch)
            {
                canProcessTouch = true;
                return;
            }

#if WINUI
            if ((TreeViewItemInfo?.TreeView) != null)
            {
                (((IView)(TreeViewItemInfo.TreeView)).Handler?.PlatformView as Core.Platform.LayoutPanelExt)?.Focus(FocusState.Programmatic);
            }
#endif

            var treeNodeView = TreeViewItemInfo?.TreeNodeView;
            if (IsExpanderView)
            {
                IsExpanderView = false;
                return;
            }

            if (IsHoldingTriggered)
            {
                return;
            }

            if (!this.TreeViewItemInfo.TreeView.FullRowSelect)
            {
                if (IsTouchInContentView(e.TapPoint) && treeNodeView != null)
                {
                    treeNodeView.ProcessTreeViewTouchEvents(false, TreeViewTouchGesture.Tap, e);
                }
            }
            else
            {
                this.ProcessTreeViewTouchEvents(TreeViewTouchGesture.Tap, e);
            }
        }

        /// <summary>
        /// Processes the tap right.
        /// </summary>
        /// <param name="e">Event arguments</param>
        public void OnRightTap(RightTapEventArgs e)
        {
            if (TreeViewItemInfo != null && TreeViewItemInfo.ItemType == TreeViewItemType.EmptyView)
            {
                return;
            }

            if (!canProcessTouch)
            {
                canProcessTouch = true;
                return;
            }

            if (IsHoldingTriggered)
            {
                return;
            }

            var point = new Point(e.TapPoint.X, e.TapPoint.Y);

            if (Handler != null && TreeViewItemInfo != null && TreeViewItemInfo.TreeView != null)
            {
                var rawPoints = this.GetRawPoints(point, Handler.PlatformView!);
                TreeViewItemInfo.TreeView.RaiseItemRightTapped(TreeViewItemInfo.Node, rawPoints);
            }
        }

        /// <summary>
        /// Processes the double tap events.
        /// </summary>
        /// <param name="e">Event arguments</param>
        public void OnDoubleTap(TapEventArgs e)
        {
            if (TreeViewItemInfo != null && TreeViewItemInfo.ItemType == TreeViewItemType.EmptyView)
            {
                return;
            }

            if (!canProcessTouch)
            {
                canProcessTouch = true;
                return;
            }

            var treeNodeView = TreeViewItemInfo?.TreeNodeView;
            if (!this.TreeViewItemInfo.TreeView.FullRowSelect)
            {
                if (IsTouchInContentView(e.TapPoint) && treeNodeView != null)
                {
                    treeNodeView.ProcessTreeViewTouchEvents(false, TreeViewTouchGesture.DoubleTap, e);
                }
            }
            else
            {
                this.ProcessTreeViewTouchEvents(TreeViewTouchGesture.DoubleTap, e);
            }
        }

        /// <summary>
        /// Processes the long press events.
        /// </summary>
        /// <param name="e">Event arguments</param>
        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        [UnconditionalSuppressMessage("AOT", "IL3050:Using member 'Syncfusion.Maui.TreeView.DragAndDropController.HandleTouchInteraction(TreeViewItemInfoBase, GestureStatus, Point, Point)' which has 'RequiresDynamicCodeAttribute' can break functionality when AOT compiling. May invoke dynamic IL generation in child methods.", Justification = "<Pending>")]
        public void OnLongPress(LongPressEventArgs e)
        {
            if (TreeViewItemInfo != null && TreeViewItemInfo.ItemType == TreeViewItemType.EmptyView)
            {
                return;
            }

            TreeViewItemInfoBase? treeViewItemInfo = this.TreeViewItemInfo;
            SfTreeView? args = treeViewItemInfo?.TreeView;
            if (args != null && args.AllowDragging && (args.DragAndDropController != null) && args.LoadOnDemandCommand == null)
            {
                args.DragAndDropController.HandleTouchInteraction(
                    treeViewItemInfo!,
                    GestureStatus.Started,                
                    new Point(
                        this.downX,                           
                        this.downY
                    ),
                    new Point(
                        this.RawPoints.X,
                        this.RawPoints.Y
                ));
            }

            if (!this.TreeViewItemInfo.TreeView.FullRowSelect)
            {
                if (!IsTouchInContentView(new Point(e.TouchPoint.X, e.TouchPoint.Y)))
                {
                    return;
                }
            }

            args.SelectionController?.HandleTouchInteraction(TreeViewTouchGesture.LongPress, treeViewItemInfo, new Point(e.TouchPoint.X, e.TouchPoint.Y), false);
        }

        #endregion

        #region Pointer Listener

        /// <summary>
        /// Processes touch events on <see cref="TreeViewItem"/>.
        /// </summary>
        /// <param name="e">Event arguments</param>
        public void OnTouch(PointerEventArgs e)
        {
            if (TreeViewItemInfo != null && TreeViewItemInfo.ItemType == TreeViewItemType.EmptyView)
            {
                return;
            }

            var treeViewItemInfo = this.TreeViewItemInfo;
            SfTreeView? args = treeViewItemInfo?.TreeView;
            if (treeViewItemInfo != null && args != null && args.AllowDragging && args.LoadOnDemandCommand == null)
            {
                this.ProcessDragDropInteraction(e);
            }

            if (args!.ExpandActionTarget == TreeViewExpandActionTarget.None)
            {
                return;
            }

            if ((DeviceInfo.Platform == DevicePlatform.Android) && (args.SelectionMode != TreeViewSelectionMode.None) && (e.Action == PointerActions.Pressed) && (!args.IsFocused))
            {
                args.Focus();
            }

            if (!this.IsExpanderView)
            {
                if (e.Action == PointerActions.Entered || (e.Action == PointerActions.Moved && (DeviceInfo.Platform == DevicePlatform.WinUI || DeviceInfo.Platform == DevicePlatform.MacCatalyst)))
                {
                    treeViewItemInfo.IsMouseHover = true;
                    return;
                }

                if (e.Action == PointerActions.Exited)
                {
                    treeViewItemInfo.IsMouseHover = false;
                    return;
                }

                if (e.Action == PointerActions.Pressed)
                {
                    if (EffectsRenderer != null)
                    {
                        this.EffectsRenderer.RippleBoundsCollection.Clear();
                        if (args.FullRowSelect)
                        {
                            this.EffectsRenderer.RippleBoundsCollection.Add(new RectF((float)0, (float)0, (float)this.Bounds.Width, (float)this.Bounds.Height));
                            return;
                        }
                        else if (IsTouchInContentView(e.TouchPoint))
                        {
                            this.EffectsRenderer.RippleBoundsCollection.Add(new RectF((float)0, (float)0, (float)this.rippleRect.Width, (float)this.rippleRect.Height));
                            return;
                        }
                    }
                }
                else if (e.Action == PointerActions.Cancelled)
                {
                    treeViewItemInfo.IsMouseHover = false;
                    return;
                }
            }
            else
            {
                treeViewItemInfo.IsMouseHover = false;
            }
        }

        #endregion

        #region Tap Listener

        void ITapGestureListener.ShouldHandleTap(object view)
        {
        }

        //This method is invoked when recycling element.
        internal virtual void AddChild(View child)
        {
            if (child != null)
            {
                this.Content = child;
            }
        }

        //Sets item visibility.
        internal void SetItemVisibility(bool visibile)
        {
            if (IsVisible != visibile)
                IsVisible = visibile;
        }

        internal bool CheckItemVisibility()
        {
            return this.IsVisible;
        }

        #endregion

        #endregion

        #region Methods


        /*

        TreeViewItem Children Hierarchy

        TreeViewItem
           |
           |
           |__ContentView
           |   |
           |   |
           |   |__TreeNodeView
           |       |
           |       |
           |       |__ExpanderView
           |       |     |
           |       |   Content
           |       |
           |       |__ContentView
           |            |
           |            |
           |          Content
           |
         Content       

        */



        private double CalculateFilteredChildIndentation(TreeViewNode node)
        {
            if (node == null || TreeViewItemInfo?.TreeView == null)
                return 0;

            // Handle root nodes (no parent)
            if (node.ParentNode == null)
                return node.Level * TreeViewItemInfo.TreeView.Indentation;

            // Find the nearest visible parent (skip filtered parents)
            TreeViewNode visibleParent = node.ParentNode;
            int visibleLevel = 0;

            // Skip filtered parents to find actual visible parent
            while (visibleParent != null && visibleParent.IsFilteredOut)
            {
                visibleParent = visibleParent.ParentNode;
            }

            // Calculate child level based on visible parent level
            if (visibleParent != null)
            {
                visibleLevel = visibleParent.Level + 1;
            }

            return visibleLevel * TreeViewItemInfo.TreeView.Indentation;
        }

        private Size OnLayoutView(Size size, bool isMeasure)
        {
            if (size.Height == 0 || size.Width == 0)
                return Size.Zero;

            SfTreeView? args = TreeViewItemInfo?.TreeView;
            double indentation = 0;

            if (TreeViewItemInfo != null && TreeViewItemInfo.Node != null)
            {
                // Special handling for children of filtered-out nodes
                TreeViewNode parentNode = TreeViewItemInfo.Node.ParentNode;
                if (parentNode != null && parentNode.IsFilteredOut)
                {
                    // Calculate indentation based on visible parent's hierarchy
                    indentation = CalculateFilteredChildIndentation(TreeViewItemInfo.Node);
                }
                else
                {
                    indentation = TreeViewItemInfo.Node.Level * args!.Indentation;
                }
            }

            if (isMeasure)
            {
                size.Width = (size.Width - indentation) > 0 ? (size.Width - indentation) : 0;
                size = Content.Measure(size.Width, size.Height);
                size.Width += indentation;

                return size;
            }

            Content.Arrange(new Rect(indentation, 0, size.Width - indentation, size.Height));

            return size;
        }
        private void ProcessTreeViewTouchEvents(TreeViewTouchGesture touchGesture, TapEventArgs e)
        {
            if (this.TreeViewItemInfo == null || !this.TreeViewItemInfo.TreeView.FullRowSelect)
            {
                return;
            }

            var view = this.TreeViewItemInfo.TreeView;
            var tapPoint = new Point(e.TapPoint.X, e.TapPoint.Y);
            if (view == null)
            {
                return;
            }

            view.SelectionController?.HandleTouchInteraction(touchGesture, this.TreeViewItemInfo, tapPoint, false);
        }

        private bool IsTouchInContentView(Point tapPoint)
        {
            ContentView? contentView = this.TreeViewItemInfo?.TreeNodeView?.ContentView;

            double[] xy = new double[2];
#if WINUI
            FrameworkElement? parent = this.ToPlatform(this.Handler?.MauiContext);
            FrameworkElement? element = contentView?.ToPlatform(contentView.Handler?.MauiContext);
            Microsoft.UI.Xaml.Media.GeneralTransform gt = element!.TransformToVisual(parent);
            var point = gt.TransformPoint(new Windows.Foundation.Point(0, 0));
            xy[0] = point.X;
            point = gt.TransformPoint(new Windows.Foundation.Point(0, 0));
            xy[1] = point.Y;
#else
            // The content view's place in this item: the node view's offset plus its own.
            xy[0] = (this.TreeViewItemInfo?.TreeNodeView?.X ?? 0) + (contentView?.X ?? 0);
#endif

            if (tapPoint.X >= xy[0])
            {
                var pointX = tapPoint.X - xy[0];
                if (pointX <= contentView?.Bounds.Width)
                {
                    return true;
                }
            }

            return false;
        }

        private void EffectsRenderer_AnimationCompleted(object? sender, EventArgs e)
        {
            if (this.EffectsRenderer != null)
            {
                this.EffectsRenderer.RippleBoundsCollection.Clear();
            }
        }

        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        [UnconditionalSuppressMessage("AOT", "IL3050:Using member 'Syncfusion.Maui.TreeView.DragAndDropController.HandleTouchInteraction(TreeViewItemInfoBase, GestureStatus, Point, Point)' which has 'RequiresDynamicCodeAttribute' can break functionality when AOT compiling. May invoke dynamic IL generation in child methods.", Justification = "<Pending>")]
        private void ProcessDragDropInteraction(PointerEventArgs e)
        {
            if (this.TreeViewItemInfo == null || this.TreeViewItemInfo.TreeView == null)
            {
                return;
            }

            if (e.Action == PointerActions.Pressed)
            {
                this.downX = e.TouchPoint.X;
                this.downY = e.TouchPoint.Y;
            }

            if (Handler != null)
            {
                this.RawPoints = this.GetRawPoints(e.TouchPoint, Handler.PlatformView!);
            }

            var dragController = this.TreeViewItemInfo.TreeView.DragAndDropController;
            if (e.PointerDeviceType == PointerDeviceType.Mouse)
            {
                this.ProcessDragDrop(e.Action);
            }

            if (dragController != null)
            {
                if (e.Action == PointerActions.Moved)
                {
                    var rawPoint = new Point(this.RawPoints.X, this.RawPoints.Y);
                    var touchPoint = new Point(e.TouchPoint.X, e.TouchPoint.Y);
                    dragController.HandleTouchInteraction(this.TreeViewItemInfo, GestureStatus.Running, touchPoint, rawPoint);
                    return;
                }

                if (e.Action == PointerActions.Released || e.Action == PointerActions.Cancelled)
                {
                    dragController.HandleTouchInteraction(this.TreeViewItemInfo, GestureStatus.Completed, Point.Zero, Point.Zero);
                }
            }
        }



        /// <summary>
        /// A mouse held down on the item for the long-press time starts a drag, as a long press
        /// does on touch.
        /// </summary>
        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        private void ProcessDragDrop(PointerActions action)
        {
            if (action == PointerActions.Pressed)
            {
                IsHoldingTriggered = false;
                LongPressTimer.Tick -= OnLongPressTimerTick;
                LongPressTimer.Tick += OnLongPressTimerTick;
                LongPressTimer.Start();
            }
            else if (action != PointerActions.Moved)
            {
                LongPressTimer.Stop();
            }
        }

        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "<Pending>")]
        private void OnLongPressTimerTick(object? sender, EventArgs e)
        {
            LongPressTimer.Stop();
            IsHoldingTriggered = true;
            TreeViewItemInfo?.TreeView?.DragAndDropController?.HandleTouchInteraction(TreeViewItemInfo, GestureStatus.Started, new Point(downX, downY), RawPoints);
        }

        #region Item Rendering

        //Renders selection.
        internal void RenderSelection(ICanvas canvas, RectF dirtyRect)
        {
            var itemInfo = this.TreeViewItemInfo;
            var view = itemInfo.TreeView;

            if (view != null && itemInfo.IsSelectedItem)
            {
                var brush = (Paint)view.SelectionBackground;
                var selectionBound = dirtyRect;
                if (itemInfo.IsBorderSelected && view.SelectionController.IsInKeyFocus)
                {
                    float isx = (float)view.FocusBorderThickness;
                    float isy = (float)view.FocusBorderThickness / 2;
                    selectionBound = new RectF(isy, isy, dirtyRect.Width - isx, dirtyRect.Height - isx);
                }

                var dragController = view.DragAndDropController;

                bool isDragging = false;
                bool isBelow    = false;

                if (dragController != null)
                {
                    isDragging = dragController.IsInDragging && itemInfo == dragController.TargetNode;

                    DropPosition pos = dragController.ItemDropPosition;
                    isBelow = pos == DropPosition.DropBelow ||
                              pos == DropPosition.DropAbove ||
                              pos == DropPosition.None;
                }

                if (!isDragging || isBelow)
                {
                    canvas.SetFillPaint(brush, selectionBound);
                    canvas.FillRectangle(selectionBound);
                }              

                if (dragController != null && dragController.ItemDropPosition != DropPosition.DropAsChild && dragController.ItemDropPosition != DropPosition.None && isDragging && !view.FullRowSelect)
                {
                    DrawDropIndicator(canvas, dirtyRect, isSelected: true);
                }
            }
        }

        internal void DrawDropIndicator(ICanvas canvas, RectF dirtyRect, bool isSelected = false)
        {
            if (this.TreeViewItemInfo != null && this.TreeViewItemInfo.TreeView != null && this.TreeViewItemInfo.TreeView.DragAndDropController != null)
            {
                var controller = this.TreeViewItemInfo.TreeView.DragAndDropController;
                var nodeview = this.TreeViewItemInfo.TreeNodeView;
                var view = this.TreeViewItemInfo.TreeView;
                if (this.TreeViewItemInfo == controller.TargetNode && controller.IsInDragging)
                {
                    canvas.ResetStroke();

                    if (controller.ItemDropPosition == DropPosition.DropAsChild && this.TreeViewItemInfo.Node != null && this.TreeViewItemInfo.Node.ChildNodes != null)
                    {
                        var brush = (Paint)view.TargetNodeBackgroundColor;
                        Rect newRect = new Rect(dirtyRect.X + 1, 1, dirtyRect.Width - 2 - dirtyRect.X, dirtyRect.Height - 2);
                        canvas.SetFillPaint(brush, (RectF)newRect);
                        canvas.StrokeColor = view.DrawLineColor;
                        canvas.StrokeSize = 2;
                        canvas.StrokeDashPattern = new[] { 2f, 2f };
                        canvas.FillRectangle(newRect);
                        canvas.DrawRectangle(newRect);
                    }
                    else if (controller.ItemDropPosition == DropPosition.DropAbove)
                    {
                        canvas.StrokeColor = view.DrawLineColor;
                        canvas.StrokeSize = 2;
                        if (nodeview != null && nodeview.ContentView != null)
                        {
                            var nodeviewRect = isSelected ? 0 : nodeview.X + nodeview.ContentView.X;
                            var localXA = view.IsRTL ? 0 : nodeviewRect;
                            var localXB = view.IsRTL ? dirtyRect.Width - nodeviewRect : dirtyRect.Width;
                            canvas.DrawLine(new PointF((float)localXA, 1), new PointF((float)localXB, 1));
                        }
                    }
                    else if (controller.ItemDropPosition == DropPosition.DropBelow)
                    {
                        canvas.StrokeColor = view.DrawLineColor;
                        canvas.StrokeSize = 2;
                        if (nodeview != null && nodeview.ContentView != null)
                        {
                            var nodeviewRect = isSelected ? 0 : nodeview.X + nodeview.ContentView.X;
                            var localXA = view.IsRTL ? 0 : nodeviewRect;
                            var localXB = view.IsRTL ? dirtyRect.Width - nodeviewRect : dirtyRect.Width;
                            canvas.DrawLine(new PointF((float)localXA, (float)dirtyRect.Height - 1), new PointF((float)localXB, (float)dirtyRect.Height - 1));
                        }
                    }
                }
            }
        }

        //Updates PropertyChanged.
        internal void UpdatePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        //Renders selected item border.
        internal void RenderItemBorder(ICanvas canvas, RectF dirtyRect)
        {
            var info = this.TreeViewItemInfo;
            var view = info?.TreeView;
            if (info == null || view == null)
            {
                return;
            }

            bool selected = this != null ? info.IsBorderSelected : false;
            bool focus = view.SelectionController.IsInKeyFocus;

            // draw border only when item is selected and it has focus
            if (info.IsBorderSelected && selected && focus)
            {
                canvas.StrokeColor = view.FocusBorderColor;
                canvas.StrokeSize = (float)view.FocusBorderThickness;
                canvas.DrawRectangle(dirtyRect);
            }
        }

        //Updates Bounds.
        internal void UpdateBounds(RectF dirtyRect)
        {
            var view = this.TreeViewItemInfo.TreeView;
            var treeNodeView = this.TreeViewItemInfo?.TreeNodeView;
            var position = view.ExpanderPosition;
            if (view.IsRTL)
            {
                position = position == TreeViewExpanderPosition.Start ? TreeViewExpanderPosition.End : TreeViewExpanderPosition.Start;
            }

            if (position == TreeViewExpanderPosition.Start)
            {
                rippleRect = new RectF((float)(treeNodeView!.Bounds.X + view.ExpanderWidth), (float)treeNodeView.Bounds.Y, dirtyRect.Width, dirtyRect.Height);
            }
            else
            {
                rippleRect = new RectF((float)treeNodeView!.Bounds.X, (float)treeNodeView.Bounds.Y, dirtyRect.Width, dirtyRect.Height);
            }
        }

        #endregion Item Rendering

        #endregion

        #region Override Methods

        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            var size = new Size(widthConstraint, heightConstraint);
            size.Width = this.OnLayoutView(size, true).Width;

            return size;
        }

        protected override Size ArrangeContent(Rect bounds)
        {
            var size = new Size(bounds.Width, bounds.Height);
            this.OnLayoutView(size, false);
            return size;
        }

        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (TreeViewItemInfo != null && TreeViewItemInfo!.TreeView != null)
            {
                var treeView = TreeViewItemInfo.TreeView;

                if (treeView.FullRowSelect)
                {
                    if (TreeViewItemInfo.IsSelectedItem)
                        this.RenderSelection(canvas, dirtyRect);
                    if (TreeViewItemInfo.IsBorderSelected)
                        this.RenderItemBorder(canvas, dirtyRect);
                }
                
                var dragController = treeView.DragAndDropController;
                if(dragController != null && dragController.IsInDragging)
                    DrawDropIndicator(canvas, dirtyRect);

                if(IsExpanderView)
                    return;

                this.RenderEffects(canvas, dirtyRect);
            }
        }
        private void RenderEffects(ICanvas canvas, RectF dirtyRect)
        {
            var itemInfo = this.TreeViewItemInfo;
            var view = itemInfo?.TreeView;
            var treeNodeView = itemInfo?.TreeNodeView;
            var contentView = treeNodeView?.ContentView;
            if (itemInfo!.IsMouseHover && !itemInfo.IsSelectedItem)
            {
                var brush = (Paint)view!.PointOverColor;
                dirtyRect = view.FullRowSelect ? dirtyRect : rippleRect;
                canvas.SetFillPaint(brush, dirtyRect);
                canvas.FillRectangle(dirtyRect);
            }

            if (this.EffectsRenderer != null && view != null)
            {
                this.EffectsRenderer.RippleAnimationDuration = view.RippleAnimationDuration;
                this.EffectsRenderer.RippleColorBrush = view.RippleColor;

                if (view.FullRowSelect)
                {
                    this.EffectsRenderer.ControlWidth = dirtyRect.Width;
                    this.EffectsRenderer.DrawEffects(canvas, false);
                    return;
                }

                contentView?.InvalidateDrawable();
            }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "IsSelectedItem" || propertyName == "IsBorderSelected")
            {
                
                InvalidateDrawable();
                if (this.TreeViewItemInfo != null && this.TreeViewItemInfo.TreeNodeView != null && this.TreeViewItemInfo.TreeNodeView.ContentView != null)
                {
                    this.TreeViewItemInfo.TreeNodeView.ContentView.InvalidateDrawable();
                }
            }

            else if (propertyName == nameof(TreeViewItemInfo.IsMouseHover))
            {
                InvalidateDrawable();
            }
        }

        /// <summary>
        /// Invoked when a child is added to this element's logical children.
        /// </summary>
        /// <param name="child">The child element that was added to this element's logical children.This element is a descendant of this element.</param>
        protected override void OnChildAdded(Element child)
        {
            if (DeviceInfo.Platform == DevicePlatform.WinUI && TreeViewItemInfo != null && TreeViewItemInfo.TreeView != null && (TreeViewItemInfo.TreeView.NodeSizeMode == TreeViewNodeSizeMode.Dynamic))
            {    
				(child as TreeNodeView)?.HookDescendantMeasureInvalidated(child);
            }
            
            base.OnChildAdded(child);
        }

        /// <summary>
        /// Removes a child element from the content area of the tree view item.
        /// </summary>
        /// <param name="child">The child element to remove from the tree view item.</param>
        /// <param name="oldLogicalIndex">The index of the child element to be removed from the logical children collection.</param>
        protected override void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            if (DeviceInfo.Platform == DevicePlatform.WinUI && TreeViewItemInfo != null && TreeViewItemInfo.TreeView != null && (TreeViewItemInfo.TreeView.NodeSizeMode == TreeViewNodeSizeMode.Dynamic))
            {
                
                (child as TreeNodeView)?.UnHookDescendantMeasureInvalidated(child);
            }

            base.OnChildRemoved(child, oldLogicalIndex);
        }

        #endregion
    }

    /// <summary> 
    /// Represents the empty view item in the tree view. 
    /// </summary>
    internal class TreeViewEmptyViewItem : TreeViewItem
    {
        #region Constructor

        public TreeViewEmptyViewItem()
        { 
        
        }

        #endregion
    }
}
