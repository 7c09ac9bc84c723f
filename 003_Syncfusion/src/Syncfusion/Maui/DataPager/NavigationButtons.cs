namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Defines what a pager button does when tapped.
    /// </summary>
    internal enum NavigationButtons
    {
        NumericButton,
        FirstPageButton,
        PreviousPageButton,
        NextPageButton,
        LastPageButton,
    }
}
