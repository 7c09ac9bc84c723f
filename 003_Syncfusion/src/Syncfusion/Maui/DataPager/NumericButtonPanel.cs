using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Core.Internals;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Shows NumericButtonCount numeric buttons around the current page, with an ellipsis element on
    /// each side that has more pages.
    /// </summary>
    internal class NumericButtonPanel : SfView
    {
        /// <summary>
        /// The zero-based page of the first numeric button shown.
        /// </summary>
        private int firstPage;

        public NumericButtonPanel(SfDataPager dataPager)
        {
            this.DataPager = dataPager;
        }

        /// <summary>
        /// Gets the data pager.
        /// </summary>
        internal SfDataPager DataPager { get; }

        /// <summary>
        /// Rebuilds the buttons so the current page is among them. A move from an ellipsis shifts the
        /// buttons by a whole NumericButtonCount; any other move shifts them only as far as needed.
        /// </summary>
        internal void Refresh(bool fromEllipsis)
        {
            var pageCount = this.DataPager.PageCount;
            var current = this.DataPager.PageIndex;
            var shown = Math.Max(1, Math.Min(this.DataPager.NumericButtonCount, pageCount));

            if (fromEllipsis && (current < firstPage || current >= firstPage + shown))
            {
                firstPage += current < firstPage ? -shown : shown;
            }

            if (current < firstPage)
            {
                firstPage = current;
            }
            else if (current >= firstPage + shown)
            {
                firstPage = current - shown + 1;
            }

            firstPage = Math.Max(0, Math.Min(firstPage, pageCount - shown));

            this.Children.Clear();
            if (firstPage > 0)
            {
                this.Children.Add(CreateButton(0, EllipsisPosition.Left));
            }

            for (var page = firstPage; page < firstPage + shown && page < pageCount; page++)
            {
                var button = CreateButton(page + 1, EllipsisPosition.None);
                button.IsCurrentPage = page == current;
                this.Children.Add(button);
            }

            if (firstPage + shown < pageCount)
            {
                this.Children.Add(CreateButton(0, EllipsisPosition.Right));
            }
        }

        /// <inheritdoc/>
        protected override Size ArrangeContent(Rect bounds)
        {
            var size = this.DataPager.ButtonSize;
            var step = size + this.DataPager.ButtonSpacing;
            var horizontal = this.DataPager.Orientation == DataPagerScrollOrientation.Horizontal;
            var position = 0d;

            foreach (var child in this.Children)
            {
                child.Arrange(horizontal ? new Rect(position, 0, size, size) : new Rect(0, position, size, size));
                position += step;
            }

            return bounds.Size;
        }

        /// <summary>
        /// Creates the numeric button of a one-based page number, or an ellipsis element.
        /// </summary>
        private NumericButton CreateButton(int pageNumber, EllipsisPosition ellipsisPosition)
        {
            var label = new SfPagerLabel()
            {
                Text = ellipsisPosition == EllipsisPosition.None ? pageNumber.ToString() : "\u2026",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            label.SetBinding(Label.TextColorProperty, BindingUtility.CreateBinding((DataPagerStyle style) => style.NumericButtonTextColor, null, null, this.DataPager.DefaultStyle));

            return new NumericButton()
            {
                DataPager = this.DataPager,
                PageIndex = pageNumber,
                IsEllipsisElement = ellipsisPosition != EllipsisPosition.None,
                EllipsisPosition = ellipsisPosition,
                Content = label,
            };
        }
    }
}
