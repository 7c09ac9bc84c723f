using System;
using System.ComponentModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Moves an <see cref="IPagedSource"/> from page to page through first, previous, numeric, next
    /// and last page buttons.
    /// </summary>
    public class SfDataPager : SfView
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(IPagedSource), typeof(SfDataPager), null, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty NumericButtonCountProperty =
            BindableProperty.Create(nameof(NumericButtonCount), typeof(int), typeof(SfDataPager), 5, propertyChanged: (bindable, oldValue, newValue) => ((SfDataPager)bindable).Sync(true));

        public static readonly BindableProperty OrientationProperty = CreateLayoutProperty(nameof(Orientation), typeof(DataPagerScrollOrientation), DataPagerScrollOrientation.Horizontal);
        public static readonly BindableProperty ButtonSizeProperty = CreateLayoutProperty(nameof(ButtonSize), typeof(double), 40d);
        public static readonly BindableProperty ButtonSpacingProperty = CreateLayoutProperty(nameof(ButtonSpacing), typeof(double), 8d);
        public static readonly BindableProperty ButtonCornerRadiusProperty = CreateLayoutProperty(nameof(ButtonCornerRadius), typeof(double), 8d);
        public static readonly BindableProperty ButtonShapeProperty = CreateLayoutProperty(nameof(ButtonShape), typeof(DataPagerButtonShape), DataPagerButtonShape.Circle);

        /// <summary>
        /// The style of this pager; its Parent is this pager.
        /// </summary>
        internal DataPagerStyle dataPagerStyle;

        private readonly Header header;
        private readonly NumericButtonPanel numericButtonPanel;
        private readonly Footer footer;
        private bool isEllipsisMove;
        private int pageIndex;
        private int pageCount;

        public SfDataPager()
        {
            this.dataPagerStyle = new DataPagerStyle() { Parent = this };
            this.header = new Header(this);
            this.numericButtonPanel = new NumericButtonPanel(this);
            this.footer = new Footer(this);
            this.header.CreateHeaderContent();
            this.footer.CreateFooterContent();
            this.Children.Add(this.header);
            this.Children.Add(this.numericButtonPanel);
            this.Children.Add(this.footer);
            this.Sync(false);
        }

        /// <summary>
        /// Gets or sets the paged source this pager moves, for example an <see cref="EnumerablePagedSource"/>.
        /// </summary>
        public IPagedSource Source
        {
            get => (IPagedSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Gets the zero-based index of the page shown.
        /// </summary>
        public int PageIndex
        {
            get => pageIndex;
            private set
            {
                if (pageIndex != value)
                {
                    pageIndex = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the number of pages of the source.
        /// </summary>
        public int PageCount
        {
            get => pageCount;
            private set
            {
                if (pageCount != value)
                {
                    pageCount = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets how many numeric buttons are shown at a time (5 by default).
        /// </summary>
        public int NumericButtonCount
        {
            get => (int)GetValue(NumericButtonCountProperty);
            set => SetValue(NumericButtonCountProperty, value);
        }

        public DataPagerScrollOrientation Orientation
        {
            get => (DataPagerScrollOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Gets or sets the width and height of each button.
        /// </summary>
        public double ButtonSize
        {
            get => (double)GetValue(ButtonSizeProperty);
            set => SetValue(ButtonSizeProperty, value);
        }

        /// <summary>
        /// Gets or sets the space between buttons.
        /// </summary>
        public double ButtonSpacing
        {
            get => (double)GetValue(ButtonSpacingProperty);
            set => SetValue(ButtonSpacingProperty, value);
        }

        /// <summary>
        /// Gets or sets the corner radius of <see cref="DataPagerButtonShape.Rectangle"/> buttons.
        /// </summary>
        public double ButtonCornerRadius
        {
            get => (double)GetValue(ButtonCornerRadiusProperty);
            set => SetValue(ButtonCornerRadiusProperty, value);
        }

        public DataPagerButtonShape ButtonShape
        {
            get => (DataPagerButtonShape)GetValue(ButtonShapeProperty);
            set => SetValue(ButtonShapeProperty, value);
        }

        /// <summary>
        /// Gets the colours and navigation-button templates of this pager.
        /// </summary>
        public DataPagerStyle DefaultStyle => this.dataPagerStyle;

        /// <summary>
        /// Gets the font of the navigation glyphs: none, as they are plain text characters.
        /// </summary>
        internal string FontIconFontFamily => null;

        /// <summary>
        /// Moves to the given zero-based page; nothing happens outside the pages or on the page shown.
        /// </summary>
        /// <param name="pageIndex">The page to show.</param>
        /// <param name="isEllipsisElement">True when an ellipsis element asks: the numeric buttons then move by a whole NumericButtonCount.</param>
        public void MoveToPage(int pageIndex, bool isEllipsisElement = false)
        {
            if (this.Source == null || pageIndex < 0 || pageIndex >= this.PageCount || pageIndex == this.PageIndex)
            {
                return;
            }

            this.isEllipsisMove = isEllipsisElement;
            if (this.Source.MoveToPage(pageIndex))
            {
                this.Sync(false);
            }

            this.isEllipsisMove = false;
        }

        public void MoveToFirstPage() => this.MoveToPage(0);

        public void MoveToPreviousPage() => this.MoveToPage(this.PageIndex - 1);

        public void MoveToNextPage() => this.MoveToPage(this.PageIndex + 1);

        public void MoveToLastPage() => this.MoveToPage(this.PageCount - 1);

        /// <summary>
        /// Gets whether the pager flows right to left.
        /// </summary>
        internal bool IsRTL() => ((IView)this).FlowDirection == FlowDirection.RightToLeft;

        /// <summary>
        /// Shows the style's navigation-button templates (or the default glyphs) on the buttons.
        /// </summary>
        internal void UpdateNavigationButtonTemplates()
        {
            this.header.FirstPageButton.Content = this.header.GetFirstPageTemplate();
            this.header.PreviousPageButton.Content = this.header.GetPreviousPageTemplate();
            this.footer.NextPageButton.Content = this.footer.GetNextPageTemplate();
            this.footer.LastPageButton.Content = this.footer.GetLastPageTemplate();
        }

        /// <inheritdoc/>
        protected override Size MeasureContent(double widthConstraint, double heightConstraint)
        {
            var length = 0d;
            foreach (var part in this.Children)
            {
                part.Measure(this.ButtonSize, this.ButtonSize);
                length += this.GetLength((SfView)part) + this.ButtonSpacing;
            }

            length -= this.ButtonSpacing;
            return this.Orientation == DataPagerScrollOrientation.Horizontal ? new Size(length, this.ButtonSize) : new Size(this.ButtonSize, length);
        }

        /// <inheritdoc/>
        protected override Size ArrangeContent(Rect bounds)
        {
            var position = 0d;
            foreach (var part in this.Children)
            {
                var length = this.GetLength((SfView)part);
                part.Arrange(this.Orientation == DataPagerScrollOrientation.Horizontal ? new Rect(position, 0, length, this.ButtonSize) : new Rect(0, position, this.ButtonSize, length));
                position += length + this.ButtonSpacing;
            }

            return bounds.Size;
        }

        private static BindableProperty CreateLayoutProperty(string name, Type type, object defaultValue)
            => BindableProperty.Create(name, type, typeof(SfDataPager), defaultValue, propertyChanged: (bindable, oldValue, newValue) => ((SfDataPager)bindable).OnLayoutChanged());

        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pager = (SfDataPager)bindable;
            if (oldValue is INotifyPropertyChanged oldSource)
            {
                oldSource.PropertyChanged -= pager.OnSourcePropertyChanged;
            }

            if (newValue is INotifyPropertyChanged newSource)
            {
                newSource.PropertyChanged += pager.OnSourcePropertyChanged;
            }

            // Asks the source for its current page, so an on-demand source loads its first page.
            (newValue as IPagedSource)?.MoveToPage(((IPagedSource)newValue).PageIndex);
            pager.Sync(false);
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A loaded page or a new page count (as after a new page size) shows on the buttons.
            if (e.PropertyName == nameof(this.PageCount) || e.PropertyName == nameof(EnumerablePagedSource.CurrentPage))
            {
                this.Sync(false);
            }
        }

        /// <summary>
        /// Takes the page index and count from the source and shows them on the buttons.
        /// </summary>
        private void Sync(bool force)
        {
            var index = this.Source?.PageIndex ?? 0;
            var count = this.Source?.PageCount ?? 0;
            if (!force && index == this.PageIndex && count == this.PageCount && this.numericButtonPanel.Children.Count > 0)
            {
                return;
            }

            this.PageCount = count;
            this.PageIndex = index;
            this.numericButtonPanel.Refresh(this.isEllipsisMove);
            this.header.FirstPageButton.SetIsEnabled(index > 0);
            this.header.PreviousPageButton.SetIsEnabled(index > 0);
            this.footer.NextPageButton.SetIsEnabled(index < count - 1);
            this.footer.LastPageButton.SetIsEnabled(index < count - 1);
            ((IView)this).InvalidateMeasure();
        }

        private double GetLength(SfView part) => Math.Max(0, (part.Children.Count * (this.ButtonSize + this.ButtonSpacing)) - this.ButtonSpacing);

        private void OnLayoutChanged()
        {
            // Header and Footer keep the button size they were made with; they follow changes here.
            if (this.header != null)
            {
                this.header.DefaultItemSize = this.footer.DefaultItemSize = new Size(this.ButtonSize, this.ButtonSize);
                ((IView)this).InvalidateMeasure();
                foreach (var part in this.Children)
                {
                    foreach (var button in ((SfView)part).Children)
                    {
                        (button as SfView)?.InvalidateDrawable();
                    }
                }
            }
        }
    }
}
