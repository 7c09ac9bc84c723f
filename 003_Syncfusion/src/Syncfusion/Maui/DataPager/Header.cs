using Microsoft.Maui.Graphics;
using Microsoft.Maui;
using Syncfusion.Maui.Core;
using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.DataPager;

/// <summary>
/// Represents the Header in DataPager.
/// </summary>
internal class Header : SfView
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
    /// The first page button.
    /// </summary>
    internal NumericButton FirstPageButton;

    /// <summary>
    /// The PreviousPageButton.
    /// </summary>
    internal NumericButton PreviousPageButton;

    /// <summary>
    /// The first page button icon.
    /// </summary>
    internal View FirstPageIcon;

    /// <summary>
    /// The previous button label.
    /// </summary>
    internal View PreviousPageIcon;

    /// <summary>
    /// The is items generated.
    /// </summary>
    internal bool isItemsGenerated;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="Header" /> class.
    /// </summary>
    /// <param name="pager">The pager.</param>
    public Header(SfDataPager pager)
    {
        this.dataPager = pager;
        this.defaultItemSize = new Size(pager.ButtonSize, pager.ButtonSize);
    }

    #endregion

    #region Internal properties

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

    /// <summary>
    /// Gets or sets the FirstPageButton icon spacing.
    /// </summary>
    internal double HeaderPadding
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
    /// Gets or sets the size of the default item size.
    /// </summary>
    internal Size DefaultItemSize
    {
        get { return this.defaultItemSize; }
        set { this.defaultItemSize = value; }
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Content arrange method.
    /// </summary>
    /// <param name="bounds">Rect</param>
    /// <returns>Size</returns>
    protected override Size ArrangeContent(Rect bounds)
    {
        var positionX = 0d;
        var positionY = 0d;

        foreach (var file in this.Children)
        {
            var view = file as NumericButton;

            if (view != null && view.Visibility)
            {
                view.Arrange(new Rect(positionX, positionY, this.DefaultItemSize.Width, this.DefaultItemSize.Width));

                if (this.DataPager != null)
                {
                    if (this.DataPager.Orientation == DataPagerScrollOrientation.Horizontal)
                    {
                        positionX += this.DefaultItemSize.Width + HeaderPadding;
                    }
                    else
                    {
                        positionY += this.DefaultItemSize.Height + HeaderPadding;
                    }
                }
            }
        }

        return new Size(this.DefaultItemSize.Width, this.DefaultItemSize.Height);
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Creates first page and previous page buttons and items are added.
    /// </summary>
    internal void CreateHeaderContent()
    {
        if (!isItemsGenerated)
        {
            this.FirstPageButton = new NumericButton()
            {
                IsEnabled = false,
            };
            this.PreviousPageButton = new NumericButton()
            {
                IsEnabled = false,
            };

            if (this.FirstPageButton != null)
            {
                this.FirstPageButton.NavigationButtons = NavigationButtons.FirstPageButton;
                this.FirstPageButton.DataPager = this.dataPager;
                this.FirstPageButton.Content = GetFirstPageTemplate();
            }

            if (this.PreviousPageButton != null)
            {
                this.PreviousPageButton.NavigationButtons = NavigationButtons.PreviousPageButton;
                this.PreviousPageButton.DataPager = this.dataPager;
                this.PreviousPageButton.Content = GetPreviousPageTemplate();
            }

            this.isItemsGenerated = true;
            this.Children.Add(this.FirstPageButton);
            this.Children.Add(this.PreviousPageButton);
        }
    }

    /// <summary>
    /// Get the template for FirstPageButton.
    /// </summary>
    /// <returns>View</returns>
    internal View GetFirstPageTemplate()
    {
        if (this.DataPager != null && this.DataPager.DefaultStyle != null)
        {
            if (this.DataPager.DefaultStyle.FirstPageButtonTemplate != null)
            {
                return (View)this.DataPager.DefaultStyle.FirstPageButtonTemplate.CreateContent();
            }
            else
            {
                this.FirstPageIcon = new Label()
                {
                    HeightRequest = 24,
                    WidthRequest = 24,
                    FontSize = 24,
                    HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    // This adjustment is necessary due to font-specific vertical alignment behavior.
                    // The custom font's metrics require a small downward offset to be properly centered.
                    Padding = new Thickness(0, 2, 0, 0), // For vertical alignment issue, have given padding - Framework limitation
#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                    FontFamily = this.DataPager.DefaultStyle.GetFontFamily(),
#else
                    FontFamily = DataPager.FontIconFontFamily,
#endif
                };

#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                this.DataPager.DefaultStyle.GetNavigationButtonIcon(this.DataPager.IsRTL() ? "LastPage" : "FirstPage", (Label)this.FirstPageIcon);
#else
                FontIcons.GetNavigationButtonIcons(this.DataPager.IsRTL() ? "LastPage" : "FirstPage", (Label)this.FirstPageIcon);
#endif

                return this.FirstPageIcon;
            }
        }

        return new ContentView();
    }

    /// <summary>
    /// Get the template for PreviousPageButton.
    /// </summary>
    /// <returns>View</returns>
    internal View GetPreviousPageTemplate()
    {
        if (this.DataPager != null && this.DataPager.DefaultStyle != null)
        {
            if (this.DataPager.DefaultStyle.PreviousPageButtonTemplate != null)
            {
                return (View)this.DataPager.DefaultStyle.PreviousPageButtonTemplate.CreateContent();
            }
            else
            {
                this.PreviousPageIcon = new Label()
                {
                    HeightRequest = 24,
                    WidthRequest = 24,
                    FontSize = 24,
                    HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    VerticalTextAlignment = Microsoft.Maui.TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    // This adjustment is necessary due to font-specific vertical alignment behavior.
                    // The custom font's metrics require a small downward offset to be properly centered.
                    Padding = new Thickness(0, 2, 0, 0), // For vertical alignment issue, have given padding - Framework limitation
#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                    FontFamily = this.DataPager.DefaultStyle.GetFontFamily(),
#else
                    FontFamily = DataPager.FontIconFontFamily,
#endif
                };

#if NET10_0 && (ANDROID && ANDROID36_0_OR_GREATER) || (IOS && IOS26_0_OR_GREATER) || WINDOWS
                this.DataPager.DefaultStyle.GetNavigationButtonIcon(this.DataPager.IsRTL() ? "NextPage" : "PreviousPage", (Label)this.PreviousPageIcon);
#else
                FontIcons.GetNavigationButtonIcons(this.DataPager.IsRTL() ? "NextPage" : "PreviousPage", (Label)this.PreviousPageIcon);
#endif

                return this.PreviousPageIcon;
            }
        }

        return new ContentView();
    }
    #endregion
}
