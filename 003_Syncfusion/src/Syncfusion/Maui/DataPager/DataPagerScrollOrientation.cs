namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Defines the direction the pager lays its buttons out in.
    /// </summary>
    public enum DataPagerScrollOrientation
    {
        Horizontal,
        Vertical,
    }
}
