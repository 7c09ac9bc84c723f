/*
 * Draws and handles input for one pager button, which is either a numbered page button or a first,
 * previous, next or last navigation button, as chosen by NavigationButtons. Touch input sets the
 * hover and pressed state, and a press queues a ripple region in EffectsRenderer. A tap either
 * calls the matching move method on DataPager or works out a target page index in
 * SetAsCurrentPage. OnDraw picks a fill color from that state, binding each color to the pager's
 * DefaultStyle unless it was set locally, and then fills a circle or rounded rectangle according
 * to the pager's ButtonShape. DataPager must be assigned for taps, the ripple and the shape fill
 * to take effect.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Represents the navigation and numeric element in the SfDataPager.
    /// </summary>
    internal class NumericButton : PanelElement, ITapGestureListener, IGestureListener, ITouchListener
    {
        #region fields
        /// <summary>
        /// Tracks whether the pointer is over the button; it is changed only through IsHovered so
        /// that each change triggers a redraw.
        /// </summary>
        private bool isHovered;

        /// <summary>
        /// Gets the data pager object.
        /// </summary>
        private SfDataPager dataPager;

        /// <summary>
        /// Defines the navigationButtons.
        /// </summary>
        private NavigationButtons navigationButtons = NavigationButtons.NumericButton;

        /// <summary>
        /// Defines the effectRenderer.
        /// </summary>
        private EffectsRenderer effectsRenderer;

        /// <summary>
        /// Defines then value of IsPressed.
        /// </summary>
        private bool isPressed;

        /// <summary>
        /// Defines the corner radius value.
        /// </summary>
        private float cornerRadius;
        #endregion

        #region private properties
        /// <summary>
        /// Marks the button for the pager's current page. A change goes to OnCurrentPageChanged,
        /// which rebinds the label text color and redraws. For numeric buttons, OnDraw gives this
        /// state precedence over hover.
        /// </summary>
        public static readonly BindableProperty IsCurrentPageProperty =
            BindableProperty.Create(
            nameof(IsCurrentPage),
            typeof(bool),
            typeof(NumericButton),
            false,
            BindingMode.TwoWay,
            propertyChanged: OnCurrentPageChanged);

        private static readonly BindableProperty ButtonShapeProperty =
            BindableProperty.Create(nameof(ButtonShape),
            typeof(DataPagerButtonShape),
            typeof(NumericButton),
            DataPagerButtonShape.Circle,
            BindingMode.TwoWay);

        /// <summary>
        /// The five color properties below all use OnStylePropertyChanged, so any new value redraws
        /// the button, whether it is set locally or pushed by a style binding. Their defaults apply
        /// until a Set...Color method binds them to DefaultStyle.
        /// </summary>
        internal static readonly BindableProperty NumericButtonSelectionBackgroundColorProperty =
           BindableProperty.Create(nameof(NumericButtonSelectionBackgroundColor),
           typeof(Color),
           typeof(NumericButton),
           Color.FromArgb("#EADDFF"),
           BindingMode.Default,
           propertyChanged: OnStylePropertyChanged);

        internal static readonly BindableProperty NavigationButtonBackgroundColorProperty =
           BindableProperty.Create(nameof(NavigationButtonBackgroundColor),
           typeof(Color),
           typeof(NumericButton),
           Color.FromArgb("#00000000"),
           BindingMode.Default,
           propertyChanged: OnStylePropertyChanged);

        internal static readonly BindableProperty NumericButtonBackgroundColorProperty =
           BindableProperty.Create(nameof(NumericButtonBackgroundColor),
           typeof(Color),
           typeof(NumericButton),
           Color.FromArgb("#00000000"),
           BindingMode.Default,
           propertyChanged: OnStylePropertyChanged);

        internal static readonly BindableProperty NavigationButtonDisableBackgroundColorProperty =
            BindableProperty.Create(nameof(NavigationButtonDisableBackgroundColor),
            typeof(Color),
            typeof(NumericButton),
            Color.FromArgb("#00000000"),
            BindingMode.Default,
            propertyChanged: OnStylePropertyChanged);

        internal static readonly BindableProperty HoveredBackgroundColorProperty =
           BindableProperty.Create(nameof(HoveredBackgroundColor),
           typeof(Color),
           typeof(NumericButton),
           Color.FromArgb("#1c1b1f14"),
           BindingMode.Default,
           propertyChanged: OnStylePropertyChanged);

        /// <summary>
        /// One-based page number for the button. SetAsCurrentPage and OnTouch subtract one to get
        /// the pager's zero-based index, so a button with PageIndex 3 stands for pager index 2.
        /// </summary>
        internal static readonly BindableProperty PageIndexProperty =
            BindableProperty.Create(nameof(PageIndex),
            typeof(int),
            typeof(NumericButton),
            0,
            BindingMode.TwoWay);
        #endregion
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericButton"/> class.
        /// </summary>
        public NumericButton()
        {
            this.DrawingOrder = DrawingOrder.AboveContent;
            // Registering itself as both gesture and touch listener routes taps to OnTap and
            // pointer events to OnTouch.
            this.AddGestureListener(this);
            this.AddTouchListener(this);
            // The renderer must exist before InitEffectsRenderer runs, because that method
            // configures it and subscribes to its completion event.
            effectsRenderer = new EffectsRenderer(this);
            InitEffectsRenderer();
        }

        #endregion

        #region internal properties

        /// <summary>
        /// Gets or sets the value that defines the color of the numericButtonSelection background.
        /// </summary>
        internal Color NumericButtonSelectionBackgroundColor
        {
            get => (Color)this.GetValue(NumericButtonSelectionBackgroundColorProperty);
            set => this.SetValue(NumericButtonSelectionBackgroundColorProperty, value);
        }

        /// <summary>
        /// Defines the numeric button background color.
        /// </summary>
        internal Color NumericButtonBackgroundColor
        {
            get => (Color)this.GetValue(NumericButtonBackgroundColorProperty);
            set => this.SetValue(NumericButtonBackgroundColorProperty, value);
        }

        /// <summary>
        /// Defines the hovered background color.
        /// </summary>
        internal Color HoveredBackgroundColor
        {
            get => (Color)this.GetValue(HoveredBackgroundColorProperty);
            set => this.SetValue(HoveredBackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the value that defines the color of the navigationButton background.
        /// </summary>
        internal Color NavigationButtonBackgroundColor
        {
            get => (Color)this.GetValue(NavigationButtonBackgroundColorProperty);
            set => this.SetValue(NavigationButtonBackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets or sets the value that defines the color of the disabled navigationButton background.
        /// </summary>
        internal Color NavigationButtonDisableBackgroundColor
        {
            get => (Color)this.GetValue(NavigationButtonDisableBackgroundColorProperty);
            set => this.SetValue(NavigationButtonDisableBackgroundColorProperty, value);
        }

        /// <summary>
        /// Gets a value indicating whether gets or sets the datapager navigation look and position.
        /// </summary>
        internal DataPagerButtonShape ButtonShape
        {
            get => (DataPagerButtonShape)this.GetValue(ButtonShapeProperty);
            set => this.SetValue(ButtonShapeProperty, value);
        }

        /// <summary>
        /// Gets or sets the value that defines the DataPager of the numeric.
        /// </summary>
        internal SfDataPager DataPager
        {
            get { return dataPager; }
            set { this.dataPager = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the current page is active.
        /// </summary>
        internal bool IsCurrentPage
        {
            get { return (bool)this.GetValue(IsCurrentPageProperty); }
            set { this.SetValue(IsCurrentPageProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that defines the types of navigation button.
        /// </summary>
        internal NavigationButtons NavigationButtons
        {
            get { return this.navigationButtons; }
            set { this.navigationButtons = value; }
        }

        /// <summary>
        /// Defines the PageIndex of the item.
        /// </summary>
        internal int PageIndex
        {
            get { return (int)this.GetValue(PageIndexProperty); }
            set { this.SetValue(PageIndexProperty, value); }
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Set on press and cleared on release or cancel; OnDraw reads it to decide whether to draw
        /// the ripple first.
        /// </summary>
        private bool IsPressed
        {
            get => isPressed;
            set
            {
                if (isPressed != value)
                {
                    isPressed = value;
                    this.OnPropertyChanged(nameof(IsPressed));
                }
            }
        }

        private bool IsHovered
        {
            get
            {
                return isHovered;
            }
            set
            {
                if (isHovered != value)
                {
                    isHovered = value;
                    // Redraws only on an actual change, so repeated Entered or Exited events cause
                    // no extra draws.
                    InvalidateDrawable();
                }
            }
        }

        #endregion

        #region Overrides
        /// <inheritdoc/>
        [UnconditionalSuppressMessage("Trimming", "IL2026:Members annotated with 'RequiresUnreferencedCodeAttribute' require dynamic access otherwise can break functionality when trimming application code", Justification = "The DrawEffects method is not trim compatible")]
        protected override void OnDraw(ICanvas canvas, RectF dirtyRect)
        {
            if (this.IsPressed && this.DataPager != null)
            {
                // Only an explicit UserAppTheme of Dark selects the first ripple color; Light or
                // Unspecified selects the second.
                bool isAndroidAndDark = (Application.Current?.UserAppTheme == AppTheme.Dark);
                var pressedColor = isAndroidAndDark ? Color.FromArgb("#1fe6e1e5") : Color.FromArgb("#1f1c1b1f");
                effectsRenderer.RippleColorBrush = new SolidColorBrush(pressedColor);
                // The ripple is clipped to the button's shape. For a circle the radius is half of
                // ButtonSize, so size 40 gives 20; any other shape uses ButtonCornerRadius. This
                // must be set before DrawEffects, because GetCornerRadiusCanvas reads the field.
                cornerRadius = this.DataPager.ButtonShape == DataPagerButtonShape.Circle ? ((float)this.DataPager.ButtonSize / 2) : ((float)this.DataPager.ButtonCornerRadius);
                DrawEffects(canvas);
            }

            // Navigation buttons rank hover over enabled over disabled. Numeric buttons rank
            // current page over hover over the plain color, so the selected page keeps its color
            // while hovered. Each branch calls its Set method first so the color is bound to
            // DefaultStyle before it is read.
            if (this.NavigationButtons != NavigationButtons.NumericButton)
            {
                if (IsHovered)
                {
                    this.SetHoveredBackgroundColor();
                    canvas.FillColor = HoveredBackgroundColor;
                }
                else if (this.IsEnabled)
                {
                    this.SetNavigationButtonBackgroundColor();
                    canvas.FillColor = NavigationButtonBackgroundColor;
                }
                else
                {
                    this.SetNavigationButtonDisableBackgroundColor();
                    canvas.FillColor = NavigationButtonDisableBackgroundColor;
                }
            }
            else
            {
                if (this.IsCurrentPage)
                {
                    this.SetNumericButtonSelectionBackgroundColor();
                    canvas.FillColor = NumericButtonSelectionBackgroundColor;
                }
                else if (IsHovered)
                {
                    this.SetHoveredBackgroundColor();
                    canvas.FillColor = HoveredBackgroundColor;
                }
                else
                {
                    this.SetNumericButtonBackgroundColor();
                    canvas.FillColor = NumericButtonBackgroundColor;
                }
            }

            // Without a DataPager no shape is filled, since the size and corner radius come from
            // it.
            if (this.DataPager != null)
            {
                if (this.DataPager.ButtonShape == DataPagerButtonShape.Circle)
                {
                    // The circle is centered at half of ButtonSize with that same radius, so it
                    // does not depend on dirtyRect; ButtonSize 40 gives center (20, 20) and radius
                    // 20.
                    canvas.FillCircle((float)(this.DataPager.ButtonSize / 2), (float)(this.DataPager.ButtonSize / 2), (float)(this.DataPager.ButtonSize / 2));
                }
                else
                {
                    // Any other shape fills the whole dirty rectangle with ButtonCornerRadius on
                    // all four corners.
                    canvas.FillRoundedRectangle(dirtyRect, this.DataPager.ButtonCornerRadius, this.DataPager.ButtonCornerRadius, this.DataPager.ButtonCornerRadius, this.DataPager.ButtonCornerRadius);
                }
            }

            // Base drawing runs last, after the ripple and the background fill.
            base.OnDraw(canvas, dirtyRect);
        }
        #endregion
        #region public methods
        /// <inheritdoc/>
        public void OnTouch(PointerEventArgs e)
        {
            // Disabled buttons ignore every pointer action, Exited included, which is why
            // SetIsEnabled clears hover itself.
            if (!IsEnabled)
                return;

            if (e.Action == PointerActions.Entered)
            {
                IsHovered = true;
            }
            else if (e.Action == PointerActions.Exited)
            {
                IsHovered = false;
            }
            else if (e.Action == PointerActions.Pressed)
            {
                // The button for the page already shown gets no ripple: with pager PageIndex 2,
                // the button whose PageIndex is 3 returns here.
                if (this.DataPager != null && (PageIndex - 1) == this.DataPager.PageIndex)
                    return;

                // Clearing first leaves a single ripple region covering the whole button, from (0,
                // 0) to its width and height. IsPressed is raised only when the collection exists.
                if (effectsRenderer.RippleBoundsCollection != null)
                {
                    effectsRenderer.RippleBoundsCollection.Clear();
                    effectsRenderer.RippleBoundsCollection.Add(new RectF(0, 0, (float)this.Bounds.Width, (float)this.Bounds.Height));
                    this.IsPressed = true;
                }
            }
            else if (e.Action == PointerActions.Released || e.Action == PointerActions.Cancelled)
            {
                // Cancelled is treated like Released, so the pressed state does not stay on after
                // an interrupted press.
                this.IsPressed = false;
            }
        }

        /// <summary>
        /// Invokes when user sets current page.
        /// </summary>
        public void SetAsCurrentPage()
        {
            // Acts only when the parent is a NumericButtonPanel, and uses that panel's DataPager
            // rather than this button's field.
            if (this.Parent is NumericButtonPanel panel)
            {
                // A numbered button maps its one-based PageIndex to the zero-based target index.
                var index = PageIndex - 1;
                if (this.IsEllipsisElement)
                {
                    // An ellipsis jumps by a whole block of NumericButtonCount pages, clamped to
                    // the valid range. Right: pager index 4 with count 5 and PageCount 7 gives 9,
                    // clamped to 6. Left: 4 minus 5 gives -1, clamped to 0.
                    if (this.EllipsisPosition == EllipsisPosition.Right)
                    {
                        index = panel.DataPager.PageIndex + panel.DataPager.NumericButtonCount;
                        index = Math.Min(index, panel.DataPager.PageCount - 1);
                    }
                    else
                    {
                        index = panel.DataPager.PageIndex - panel.DataPager.NumericButtonCount;
                        index = Math.Max(index, 0);
                    }
                }

                panel.DataPager.MoveToPage(index, this.IsEllipsisElement);

            }
        }
        #endregion

        #region Implements
        /// <inheritdoc/>
        public void OnTap(TapEventArgs e)
        {
            // Taps do nothing until DataPager is assigned.
            if (this.DataPager != null)
            {
                // Before navigating, a style whose Parent is some other object is re-parented to
                // this pager; a style with no parent is left as it is.
                if (this.DataPager.dataPagerStyle != null && this.DataPager.dataPagerStyle.Parent != null && !this.DataPager.dataPagerStyle.Parent.Equals(dataPager))
                {
                    this.DataPager.dataPagerStyle.Parent = dataPager;
                }

                // Navigation buttons call the pager's move methods directly, while numeric and
                // ellipsis buttons go through SetAsCurrentPage. Any other NavigationButtons value
                // does nothing.
                switch (this.NavigationButtons)
                {
                    case NavigationButtons.NextPageButton:
                        this.DataPager.MoveToNextPage();
                        break;
                    case NavigationButtons.PreviousPageButton:
                        this.DataPager.MoveToPreviousPage();
                        break;
                    case NavigationButtons.FirstPageButton:
                        this.DataPager.MoveToFirstPage();
                        break;
                    case NavigationButtons.LastPageButton:
                        this.DataPager.MoveToLastPage();
                        break;
                    case NavigationButtons.NumericButton:
                        this.SetAsCurrentPage();
                        break;
                }
            }
        }
        #endregion

        #region internal methods

        /// <summary>
        /// Disabling also drops hover and any queued or running ripple and highlight. OnTouch
        /// ignores Exited while the button is disabled, so otherwise these effects would stay on.
        /// </summary>
        internal void SetIsEnabled(bool isEnabled)
        {
            this.IsEnabled = isEnabled;

            if (!isEnabled)
            {
                this.IsHovered = false;
                this.effectsRenderer.RippleBoundsCollection.Clear();
                this.effectsRenderer.RemoveRipple();
                this.effectsRenderer.RemoveHighlight();
            }
        }

        /// <summary>
        /// Sets the default background color for navigation buttons when they are disabled.
        /// This color is applied when the navigation button is not in the hovered state.
        /// </summary>
        internal void SetNavigationButtonDisableBackgroundColor()
        {
            // Each Set...Color method binds its color to the pager's DefaultStyle only while IsSet
            // reports no value for the property, so a color assigned directly wins. While
            // DataPager or its DefaultStyle is missing, the method does nothing and the property
            // default stays in place.
            if (!this.IsSet(NavigationButtonDisableBackgroundColorProperty))
            {
                if (this.DataPager is not null && this.DataPager.DefaultStyle is DataPagerStyle style)
                {
                    this.SetBinding(NavigationButtonDisableBackgroundColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.NavigationButtonDisableBackgroundColor, null, null, style));
                }
            }
        }

        /// <summary>
        /// Sets the default background color for navigation buttons.
        /// This color is applied when the navigation button is not in the hovered, selected, enabled, or disabled state.
        /// </summary>
        internal void SetNavigationButtonBackgroundColor()
        {
            if (!this.IsSet(NavigationButtonBackgroundColorProperty))
            {
                if (this.DataPager is not null && this.DataPager.DefaultStyle is DataPagerStyle style)
                {
                    this.SetBinding(NavigationButtonBackgroundColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.NavigationButtonBackgroundColor, null, null, style));
                }
            }
        }

        /// <summary>
        /// Sets the default background color for Navigation buttons and Numeric buttons
        /// when the mouse hovers over the item.
        /// </summary>
        internal void SetHoveredBackgroundColor()
        {
            if (!this.IsSet(HoveredBackgroundColorProperty))
            {
                if (this.DataPager is not null && this.DataPager.DefaultStyle is DataPagerStyle style)
                {
                    // Hover uses the style's ButtonHoveredBackgroundColor for both numeric and
                    // navigation buttons.
                    this.SetBinding(HoveredBackgroundColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.ButtonHoveredBackgroundColor, null, null, style));
                }
            }
        }

        internal void SetNumericButtonBackgroundColor()
        {
            if (!this.IsSet(NumericButtonBackgroundColorProperty))
            {
                if (this.DataPager is not null && this.DataPager.DefaultStyle is DataPagerStyle style)
                {
                    this.SetBinding(NumericButtonBackgroundColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.NumericButtonBackgroundColor, null, null, style));
                }
            }
        }

        internal void SetNumericButtonSelectionBackgroundColor()
        {
            if (!this.IsSet(NumericButtonSelectionBackgroundColorProperty))
            {
                if (this.DataPager is not null && this.DataPager.DefaultStyle is DataPagerStyle style)
                {
                    this.SetBinding(NumericButtonSelectionBackgroundColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.NumericButtonSelectionBackgroundColor, null, null, style));
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes the ripple animation for the <see cref="EffectsRenderer"/>.
        /// </summary>
        private void InitEffectsRenderer()
        {
            // Sets the ripple animation length and arranges for the queued ripple regions to be
            // cleared when an animation completes.
            this.effectsRenderer.RippleAnimationDuration = 150;
            this.effectsRenderer.AnimationCompleted += this.EffectsRenderer_AnimationCompleted;
        }

        /// <summary>
        /// Handles the <see cref="EffectsRenderer.AnimationCompleted"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void EffectsRenderer_AnimationCompleted(object? sender, EventArgs e)
        {
            // Emptying the region list after each animation means the next press starts from an
            // empty list.
            if (effectsRenderer.RippleBoundsCollection != null)
            {
                effectsRenderer.RippleBoundsCollection.Clear();
            }
        }

        /// <summary>
        /// Shared change handler for the color properties; a redraw is enough because OnDraw reads
        /// the colors on every draw.
        /// </summary>
        private static void OnStylePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is NumericButton numericButton)
            {
                numericButton.InvalidateDrawable();
            }
        }
        #endregion

        [RequiresUnreferencedCode("The DrawEffects method is not trim compatible")]
        private void DrawEffects(ICanvas canvas)
        {
            // Nothing is drawn unless the ripple bounds have a positive width and a positive
            // height.
            if (effectsRenderer.RippleBounds.Width > 0)
            {
                if (effectsRenderer.RippleBounds.Height > 0)
                {
                    // The renderer's currentCanvas field and DrawRipple method are reached by
                    // reflection. The canvas is stored in that field and clipped before DrawRipple
                    // is invoked with RippleBounds. If the field is not found, the clip is
                    // skipped, but the method is still invoked when it exists.
                    var currentCanvasField = ReflectionHelper.GetField(effectsRenderer.GetType(), "currentCanvas");

                    // SaveState and RestoreState bracket the rounded clip so it does not confine
                    // the background fill and content drawn later in OnDraw.
                    canvas.SaveState();

                    if (currentCanvasField != null)
                    {
                        currentCanvasField.SetValue(effectsRenderer, canvas);
                        GetCornerRadiusCanvas(canvas, effectsRenderer.RippleBounds);
                    }

                    var methodInfo = ReflectionHelper.GetMethod(effectsRenderer.GetType(), "DrawRipple");
                    methodInfo?.Invoke(effectsRenderer, new object[] { effectsRenderer.RippleBounds });

                    canvas.RestoreState();
                }
            }
        }

        /// <summary>
        /// Clips to a rounded rectangle over bounds, using the cornerRadius set in OnDraw. For a
        /// circle button the radius is half of ButtonSize, so square bounds of that size become a
        /// circle.
        /// </summary>
        private ICanvas GetCornerRadiusCanvas(ICanvas canvas, RectF bounds)
        {
            PathF path = new PathF();

            path.AppendRoundedRectangle(bounds, cornerRadius, cornerRadius, cornerRadius, cornerRadius, false);
            canvas.ClipPath(path);
            return canvas;
        }

        /// <summary>
        /// Switches the label's text color binding between the style's NumericButtonTextColor and
        /// NumericButtonSelectionTextColor, then redraws so the background follows. It does nothing
        /// unless the content is an SfPagerLabel and DataPager is set, so a change made before both
        /// are in place keeps the earlier text color binding.
        /// </summary>
        private static void OnCurrentPageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is NumericButton numericButton)
            {
                if (numericButton.Content is SfPagerLabel label && numericButton.DataPager != null)
                {
                    if (!numericButton.IsCurrentPage)
                    {
                        label.SetBinding(Label.TextColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.NumericButtonTextColor, null, null, numericButton.DataPager.DefaultStyle));
                    }
                    else
                    {
                        label.SetBinding(Label.TextColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.NumericButtonSelectionTextColor, null, null, numericButton.DataPager.DefaultStyle));

                    }

                    numericButton.InvalidateDrawable();
                }
            }
        }
    }
}
