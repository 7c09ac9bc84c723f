namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// A source that shows one page of its items at a time; the pager moves it from page to page.
    /// </summary>
    public interface IPagedSource
    {
        /// <summary>Gets the number of pages.</summary>
        int PageCount { get; }

        /// <summary>Gets the zero-based index of the page shown.</summary>
        int PageIndex { get; }

        /// <summary>Moves to the given zero-based page; false when the source cannot page.</summary>
        bool MoveToPage(int pageIndex);
    }
}
