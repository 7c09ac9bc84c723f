/*
 * Tests the data pager over an EnumerablePagedSource of integers. Each test binds a pager to a
 * source and drives it either through its move methods or by tapping the labels it renders. It
 * then checks PageIndex, the source's CurrentPage and the row of texts shown. The helpers find a
 * button by walking the pager's visual tree for labels and taking a label's parent as the button,
 * so they rely on each button keeping its text in a child label.
 */
using Syncfusion.Maui.Core.Internals;
using Syncfusion.Maui.Data;

namespace Syncfusion.Maui.DataPager.Tests;

public class DataPagerTests
{
    /// <summary>
    /// Texts carried by the navigation and ellipsis labels; the helpers match labels by these exact
    /// strings.
    /// </summary>
    private const string First = "\u00AB", Previous = "\u2039", Next = "\u203A", Last = "\u00BB", Ellipsis = "\u2026";

    /// <summary>
    /// With 25 items and page size 10 the source holds three pages, the last one holding only 21 to
    /// 25.
    /// </summary>
    private static (SfDataPager Pager, EnumerablePagedSource Source) Pager(int items, int pageSize)
    {
        var source = new EnumerablePagedSource(Enumerable.Range(1, items).ToList(), pageSize);
        return (new SfDataPager { Source = source }, source);
    }

    private static IEnumerable<Label> Labels(SfDataPager pager) => ((IVisualTreeElement)pager).GetVisualTreeDescendants().OfType<Label>();

    // The texts the pager shows, in order: navigation glyphs, page numbers and ellipses.
    private static string Shown(SfDataPager pager) => string.Join(" ", Labels(pager).Select(l => l.Text));

    /// <summary>
    /// Last takes the final matching label, so when two ellipses show, a tap lands on the
    /// right-hand one, where Single would throw.
    /// </summary>
    private static VisualElement Button(SfDataPager pager, string text) => (VisualElement)Labels(pager).Last(l => l.Text == text).Parent;

    /// <summary>
    /// Calls the button's tap handler directly, as a gesture would, at a zero point.
    /// </summary>
    private static void Tap(SfDataPager pager, string text) => ((ITapGestureListener)Button(pager, text)).OnTap(new TapEventArgs(Point.Zero));

    [Fact]
    public void MovingToAPageShowsThatPagesItems()
    {
        var (pager, source) = Pager(25, 10);

        // Page indices are zero-based, so index 2 is the third page, the five items 21 to 25.
        pager.MoveToPage(2);

        Assert.Equal(2, pager.PageIndex);
        Assert.Equal(new object[] { 21, 22, 23, 24, 25 }, source.CurrentPage);
    }

    [Fact]
    public void NavigationButtonsMoveAndStopAtEitherEnd()
    {
        var (pager, source) = Pager(25, 10);

        // Already on the first page, so moving back keeps PageIndex at 0 and leaves both backward
        // buttons disabled.
        pager.MoveToPreviousPage();
        Assert.Equal(0, pager.PageIndex);
        Assert.False(Button(pager, Previous).IsEnabled);
        Assert.False(Button(pager, First).IsEnabled);

        Tap(pager, Next);
        Assert.Equal(1, pager.PageIndex);
        Assert.True(Button(pager, Previous).IsEnabled);

        Tap(pager, Last);
        // Last has already reached index 2, so MoveToNextPage has nowhere to go and the index
        // stays 2.
        pager.MoveToNextPage();
        Assert.Equal(2, pager.PageIndex);
        Assert.False(Button(pager, Next).IsEnabled);
        Assert.False(Button(pager, Last).IsEnabled);

        Tap(pager, Previous);
        Assert.Equal(1, pager.PageIndex);
        Tap(pager, First);
        Assert.Equal(0, pager.PageIndex);
        Assert.Equal(Enumerable.Range(1, 10).Cast<object>(), source.CurrentPage);
    }

    [Fact]
    public void NumericButtonsShowPagesAroundTheCurrentOneWithEllipses()
    {
        var (pager, _) = Pager(100, 10);
        // Ten pages but only five numeric buttons at first, followed by one ellipsis standing for
        // the pages beyond.
        Assert.Equal($"{First} {Previous} 1 2 3 4 5 {Ellipsis} {Next} {Last}", Shown(pager));

        Tap(pager, "4");
        Assert.Equal(3, pager.PageIndex);
        pager.MoveToPage(5);
        Assert.Equal($"{First} {Previous} {Ellipsis} 2 3 4 5 6 {Ellipsis} {Next} {Last}", Shown(pager));
        // The selected page's label takes the selection text colour, while its neighbours keep the
        // plain one.
        Assert.Equal(pager.DefaultStyle.NumericButtonSelectionTextColor, Labels(pager).Single(l => l.Text == "6").TextColor);
        Assert.Equal(pager.DefaultStyle.NumericButtonTextColor, Labels(pager).Single(l => l.Text == "5").TextColor);

        // The right ellipsis goes NumericButtonCount pages on (at most to the last), the left one back.
        Tap(pager, Ellipsis);
        // From index 5, five pages on would be 10, which is kept to the last index, 9; the window
        // then ends at page 10 with no right ellipsis.
        Assert.Equal(9, pager.PageIndex);
        Assert.Equal($"{First} {Previous} {Ellipsis} 6 7 8 9 10 {Next} {Last}", Shown(pager));
        Tap(pager, Ellipsis);
        // Five back from 9 gives index 4, and the window returns to pages 1 to 5.
        Assert.Equal(4, pager.PageIndex);
        Assert.Equal($"{First} {Previous} 1 2 3 4 5 {Ellipsis} {Next} {Last}", Shown(pager));
    }

    [Fact]
    public void ANewPageSizeRecomputesThePageCount()
    {
        var (pager, source) = Pager(25, 10);
        pager.MoveToPage(2);

        // Setting the size on the source alone is enough: the pager recomputes 25 / 5 = 5 pages
        // and goes back to index 0.
        source.PageSize = 5;

        Assert.Equal(5, pager.PageCount);
        Assert.Equal(0, pager.PageIndex);
        Assert.Equal($"{First} {Previous} 1 2 3 4 5 {Next} {Last}", Shown(pager));
    }

    [Fact]
    public void OnDemandPagesAskForTheirStartIndexAndSize()
    {
        // The list starts empty and MaxItemsCount sets the total, so 95 items at 10 per page round
        // up to 10 pages.
        var source = new EnumerablePagedSource(new List<object>(), 10) { UseOnDemandPaging = true, MaxItemsCount = 95 };
        var asked = new List<(int, int)>();
        // Each request is recorded and answered with PageSize integers starting at StartIndex, so
        // a page's first item equals its start index.
        source.OnDemandItemsLoading += (s, e) =>
        {
            asked.Add((e.StartIndex, e.PageSize));
            source.LoadDynamicItems(e.StartIndex, Enumerable.Range(e.StartIndex, e.PageSize).Cast<object>());
        };

        var pager = new SfDataPager { Source = source };
        pager.MoveToLastPage();

        Assert.Equal(10, pager.PageCount);
        // One request for page 0 when the pager is bound and one for the last page at 90, still
        // asking for 10 items although only 5 of the 95 remain.
        Assert.Equal(new[] { (0, 10), (90, 10) }, asked);
        Assert.Equal(9, pager.PageIndex);
        Assert.Equal(90, source.CurrentPage[0]);

        // A longer answer fills one page only.
        source.LoadDynamicItems(0, Enumerable.Range(0, 50).Cast<object>());
        // Loading fifty items still leaves CurrentPage holding ten.
        Assert.Equal(10, source.CurrentPage.Count);
    }

    [Fact]
    public void PagedCollectionViewHandsOnAListAndCopiesALazySequence()
    {
        var list = new List<int> { 1, 2, 3 };
        // A List is handed back as the same instance.
        Assert.Same(list, new PagedCollectionView { SourceCollection = list }.GetInternalList());

        var lazy = new PagedCollectionView { SourceCollection = Enumerable.Range(1, 3).Select(i => i * 2) };
        // A deferred Select is gathered into a list of its items, compared here as objects.
        Assert.Equal(new object[] { 2, 4, 6 }, lazy.GetInternalList());
    }
}
