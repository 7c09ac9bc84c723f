using System;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Asks for the items of a page that is loaded on demand.
    /// </summary>
    public class OnDemandItemsLoadingEventArgs : EventArgs
    {
        /// <summary>Gets or sets the index of the first item asked for.</summary>
        public int StartIndex { get; set; }

        /// <summary>Gets or sets the number of items asked for.</summary>
        public int PageSize { get; set; }
    }
}
