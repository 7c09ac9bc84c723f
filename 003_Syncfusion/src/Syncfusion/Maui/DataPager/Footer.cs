using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Core;

namespace Syncfusion.Maui.DataPager;

/// <summary>
/// Represents the Footer in DataPager.
/// </summary>
internal class Footer : SfView
{
    #region Fields

    /// <summary>
    /// The data pager.
    /// </summary>
    private SfDataPager dataPager;

    /// <summary>
    /// The default item size.
    /// </summary>
    private Size defaultItemSize;

    /// <summary>
    /// The visibility.
    /// </summary>
    private bool visibility = true;

    /// <summary>
    /// The NextPageButton.
    /// </summary>
    internal NumericButton NextPageButton;

    /// <summary>
    /// The LastPageButton.
    /// </summary>
    internal NumericButton LastPageButton;

    /// <summary>
    /// The LastPageButton icon.
    /// </summary>
    internal View LastPageIcon;

    /// <summary>
    /// The NextPageButton icon.
    /// </summary>
    internal View NextPageIcon;

    /// <summary>
    /// The is items generated.
    /// </summary>
    internal bool isItemsGenerated;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="Footer" /> class.
    /// </summary>
    /// <param name="pager">The pager.</param>
    public Footer(SfDataPager pager)
    {
        this.dataPager = pager;
        this.defaultItemSize = new Size(pager.ButtonSize, pager.ButtonSize);
    }

    #endregion

    #region Internal properties

    /// <summary>
    /// Gets or Sets a value indicating whether visibility.
    /// </summary>
    internal bool Visibility
    {
        get
        {
            return visibility;
        }

        set
        {
            this.visibility = value;
            this.OnPropertyChanged("Visibility");
        }
    }

    /// <summary>
    /// Gets or sets the spacing.
    /// </summary>
    internal double FooterPadding
    {
        get
        {
            return this.DataPager != null ? this.DataPager.ButtonSpacing : 0;
        }

        set
        {
            if (this.DataPager != null)
            {
                this.DataPager.ButtonSpacing = value;
            }
        }
    }

    /// <summary>
    /// Gets or sets the size of the default item size.
    /// </summary>
    internal Size DefaultItemSize
    {
        get { return this.defaultItemSize; }
        set { this.defaultItemSize = value; }
    }

    /// <summary>
    /// Gets the data pager.
    /// </summary>
    internal SfDataPager DataPager
    {
        get
        {
            return this.dataPager;
        }
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Content arrange method.
    /// </summary>
    /// <param name="bounds">Bounds</param>
    /// <returns>Size</returns>
    protected override Size ArrangeContent(Rect bounds)
    {
        var positionX = 0d;
        var positionY = 0d;

        if (this.Children != null)
        {
            foreach (var file in this.Children)
            {
                var view = file as NumericButton;

                if (view != null && view.Visibility)
                {
                    view.Arrange(new Rect(positionX, positionY, this.DefaultItemSize.Width, this.DefaultItemSize.Width));

                    if (this.DataPager != null && this.DataPager.Orientation == DataPagerScrollOrientation.Horizontal)
                    {
                        positionX += this.DefaultItemSize.Width + FooterPadding;
                    }
                    else
                    {
                        positionY += this.DefaultItemSize.Height + FooterPadding;
                    }
                }
            }
        }

        return new Size(this.DefaultItemSize.Width, this.DefaultItemSize.Height);
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Creates next and last view buttons and items are added.
    /// </summary>
    internal void CreateFooterContent()
    {
        if (!isItemsGenerated)
        {
            this.NextPageButton = new NumericButton();
            this.LastPageButton = new NumericButton();

            if (this.NextPageButton != null)
            {
                this.NextPageButton.NavigationButtons = NavigationButtons.NextPageButton;
                this.NextPageButton.DataPager = this.dataPager;
                this.NextPageButton.Content = GetNextPageTemplate();
            }

            if (this.LastPageButton != null)
            {
                this.LastPageButton.NavigationButtons = NavigationButtons.LastPageButton;
                this.LastPageButton.DataPager = this.dataPager;
                this.LastPageButton.Content = GetLastPageTemplate();
            }

            this.isItemsGenerated = true;
            this.Children.Add(this.NextPageButton);
            this.Children.Add(this.LastPageButton);
        }
    }

    /// <summary>
    /// Get the template for LastPageButton.
    /// </summary>
    /// <returns>View</returns>
    internal View GetLastPageTemplate()
    {
        if (this.DataPager != null && this.DataPager.DefaultStyle != null)
        {
            if (this.DataPager.DefaultStyle.LastPageButtonTemplate != null)
            {
                return (View)this.DataPager.DefaultStyle.LastPageButtonTemplate.CreateContent();
            }
            else
            {
                this.LastPageIcon = new Label()
                {
                    HeightRequest = 24,
                    WidthRequest = 24,
                    FontSize = 24,
                    HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                    FontFamily = this.DataPager.DefaultStyle.GetFontFamily(),
#else
                    FontFamily = DataPager.FontIconFontFamily,
#endif
                    // This adjustment is necessary due to font-specific vertical alignment behavior.
                    // The custom font's metrics require a small downward offset to be properly centered.
                    Padding = new Thickness(0, 2, 0, 0), // For vertical alignment issue, have given padding - Framework limitation
                };

#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                this.DataPager.DefaultStyle.GetNavigationButtonIcon(this.DataPager.IsRTL() ? "FirstPage" : "LastPage", (Label)this.LastPageIcon);
#else
                FontIcons.GetNavigationButtonIcons(this.DataPager.IsRTL() ? "FirstPage" : "LastPage", (Label)this.LastPageIcon);
#endif
                return this.LastPageIcon;
            }
        }

        return new ContentView();
    }

    /// <summary>
    /// Get the template for NextPageButton.
    /// </summary>
    /// <returns>View</returns>
    internal View GetNextPageTemplate()
    {
        if (this.DataPager != null && this.DataPager.DefaultStyle != null)
        {
            if (this.DataPager.DefaultStyle.NextPageButtonTemplate != null)
            {
                return (View)this.DataPager.DefaultStyle.NextPageButtonTemplate.CreateContent();
            }
            else
            {
                this.NextPageIcon = new Label()
                {
                    HeightRequest = 24,
                    WidthRequest = 24,
                    FontSize = 24,
                    HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                    FontFamily = this.DataPager.DefaultStyle.GetFontFamily(),
#else
                    FontFamily = DataPager.FontIconFontFamily,
#endif
                    // This adjustment is necessary due to font-specific vertical alignment behavior.
                    // The custom font's metrics require a small downward offset to be properly centered.
                    Padding = new Thickness(0, 2, 0, 0), // For vertical alignment issue, have given padding - Framework limitation
                };

#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                this.DataPager.DefaultStyle.GetNavigationButtonIcon(this.DataPager.IsRTL() ? "PreviousPage" : "NextPage", (Label)this.NextPageIcon);
#else
                FontIcons.GetNavigationButtonIcons(this.DataPager.IsRTL() ? "PreviousPage" : "NextPage", (Label)this.NextPageIcon);
#endif
                return this.NextPageIcon;
            }
        }

        return new ContentView();
    }
    #endregion
}
