using System.Collections;
using System.Linq;

namespace Syncfusion.Maui.Data
{
    public class PagedCollectionView : QueryableCollectionView
    {
        /// <summary>
        /// Gets the number of items to display on each page.
        /// </summary>
        /// <value>Integer value that defines the number of items to display on a single page.</value>
        /// <remarks>
        /// The default value is 20.
        /// </remarks>
        public int PageSize { get; } = 20;

        /// <summary>
        /// Gets the internal List used bypasses the filtered collection.
        /// </summary>
        /// <returns>The source collection being paged.</returns>
        public IList GetInternalList()
        {
            if (SourceCollection is IEnumerable enumerable)
            {
                // An IList source is returned as is, so changes through it reach the source; any
                // other sequence is copied into a new List, so changes to the result do not reach
                // the source.
                return enumerable is IList list ? list : enumerable.Cast<object>().ToList();
            }

            // Reached only when SourceCollection is not an IEnumerable, which includes null; the
            // cast then yields null.
            return SourceCollection as IList;
        }
    }
}
