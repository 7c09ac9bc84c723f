using Microsoft.Maui.Controls;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// The label that shows a numeric button's page number or ellipsis.
    /// </summary>
    internal class SfPagerLabel : Label
    {
    }
}
