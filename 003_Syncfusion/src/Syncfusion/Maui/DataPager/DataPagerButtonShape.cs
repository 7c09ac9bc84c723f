namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Defines the shape of the pager's buttons.
    /// </summary>
    public enum DataPagerButtonShape
    {
        /// <summary>A circle of the button size.</summary>
        Circle,

        /// <summary>A rectangle with the button corner radius.</summary>
        Rectangle,
    }
}
