using Syncfusion.Maui.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.Maui.DataPager
{
    /// <summary>
    /// Represents a paged data source implementation based on an <see cref="IEnumerable"/> collection.
    /// </summary>
    /// <remarks>
    /// This source provides paging functionality for IEnumerable collections by loading items
    /// in pages based on the configured page size. It supports both synchronous paging (all data in memory)
    /// and on-demand paging (loading data in chunks as requested).
    /// </remarks>
    public class EnumerablePagedSource : IPagedSource, INotifyCollectionChanged, INotifyPropertyChanged, IEnumerable, IEnumerable<object>
    {
        private readonly List<object> _items;
        private int _pageSize;
        private int _pageIndex;
        private int _maxItemsCount = int.MaxValue;
        private bool _useOnDemandPaging;
        private ObservableCollection<object> _currentPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerablePagedSource"/> class.
        /// </summary>
        /// <param name="source">The collection to page.</param>
        /// <param name="pageSize">The number of items per page.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="source"/> is null.</exception>
        public EnumerablePagedSource(IEnumerable source, int pageSize = 0)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Items are copied, so later changes reach the pager only through CollectionChanged.
            this._items = new List<object>(source.Cast<object>());

            if (source is INotifyCollectionChanged notifyCollection)
            {
                notifyCollection.CollectionChanged += OnSourceCollectionChanged;
            }

            // A zero or negative size is stored as 0, which leaves the first page empty.
            this._pageSize = pageSize > 0 ? pageSize : 0;
            this._currentPage = new ObservableCollection<object>();

            LoadPage(0);
        }

        /// <summary>
        /// Occurs when the on-demand load request is triggered.
        /// </summary>
        public event EventHandler<OnDemandItemsLoadingEventArgs> OnDemandItemsLoading;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Occurs when an item is added, removed, changed, moved, or the entire collection is refreshed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Gets or sets the number of items to display per page.
        /// </summary>
        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (_pageSize == value)
                {
                    return;
                }

                _pageSize = value;
                NotifyPageSizeChanged();
                // A size change always returns to the first page.
                ResetCurrentPage();
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of items that should be supported when on-demand paging is enabled.
        /// </summary>
        public int MaxItemsCount
        {
            get => _maxItemsCount;
            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (_maxItemsCount == value)
                {
                    return;
                }

                // Only PageCount in on-demand mode and the LoadDynamicItems range depend on this
                // value.
                _maxItemsCount = value;
                OnPropertyChanged(nameof(MaxItemsCount));
                OnPropertyChanged(nameof(PageCount));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether on-demand paging should be used.
        /// </summary>
        public bool UseOnDemandPaging
        {
            get => _useOnDemandPaging;
            set
            {
                if (_useOnDemandPaging == value)
                {
                    return;
                }

                _useOnDemandPaging = value;
                OnPropertyChanged(nameof(UseOnDemandPaging));
            }
        }

        /// <summary>
        /// Gets the total number of pages.
        /// </summary>
        public int PageCount
        {
            get
            {
                if (_useOnDemandPaging)
                {
                    var pageSize = _pageSize > 0 ? _pageSize : 0;
                    if (pageSize == 0 || _maxItemsCount == 0)
                    {
                        return 0;
                    }

                    // Rounds up so a partial last page counts, for example 95 items at 10 per page
                    // gives 10 pages.
                    return (int)System.Math.Ceiling(_maxItemsCount / (double)pageSize);
                }

                if (_pageSize <= 0)
                {
                    // A page size of 0 counts as a single page, although LoadPage then shows no
                    // items.
                    return 1;
                }

                // Never below 1, so an empty collection still has one empty page. For example, 25
                // items at 10 per page gives 3 pages.
                return System.Math.Max(1, (int)System.Math.Ceiling(_items.Count / (double)_pageSize));
            }
        }

        /// <summary>
        /// Gets the number of items on the current page.
        /// </summary>
        public int ItemCount => _currentPage?.Count ?? 0;

        /// <summary>
        /// Gets the current page of items.
        /// </summary>
        public ObservableCollection<object> CurrentPage
        {
            get
            {
                if (_currentPage == null)
                {
                    _currentPage = new ObservableCollection<object>();
                    OnPropertyChanged(nameof(CurrentPage));
                }

                return _currentPage;
            }
        }

        /// <summary>
        /// Gets the number of items in the current page.
        /// </summary>
        public int Count => ItemCount;

        /// <summary>
        /// Gets the current page index.
        /// </summary>
        public int PageIndex => _pageIndex;


        /// <summary>
        /// Moves to the specified page index.
        /// </summary>
        /// <param name="pageIndex">The zero-based page index.</param>
        public bool MoveToPage(int pageIndex)
        {
            // With a page size of 0 there is no paging, so every move is refused.
            if (_pageSize <= 0)
            {
                return false;
            }

            if (pageIndex < 0)
            {
                pageIndex = 0;
            }

            // On-demand paging with a PageCount of 0 still gives a max index of 0, so page 0 is
            // requested.
            var maxIndex = Math.Max(0, PageCount - 1);
            if (pageIndex > maxIndex)
            {
                pageIndex = maxIndex;
            }

            if (_useOnDemandPaging)
            {
                // The index is set before the event is raised, so handlers read the new PageIndex.
                // The page contents stay the same until LoadDynamicItems is called.
                _pageIndex = pageIndex;
                // StartIndex is at most MaxItemsCount, because pageIndex was clamped to PageCount
                // - 1, so the product does not overflow.
                OnDemandItemsLoading?.Invoke(this, new OnDemandItemsLoadingEventArgs()
                {
                    StartIndex = pageIndex * _pageSize,
                    PageSize = _pageSize
                });
            }
            else
            {
                _pageIndex = pageIndex;
                LoadPage(pageIndex);
            }

            // Returns true even when the requested index was clamped.
            return true;
        }

        /// <summary>
        /// Loads dynamic items for on-demand paging.
        /// </summary>
        /// <param name="startIndex">The index of the first item in the requested range.</param>
        /// <param name="items">The items to load.</param>
        public void LoadDynamicItems(int startIndex, IEnumerable items)
        {
            // Loaded items are dropped unless on-demand paging is on.
            if (items == null || !_useOnDemandPaging)
            {
                return;
            }

            // A start outside 0 to MaxItemsCount - 1 is ignored, leaving the current page as it
            // is.
            if (startIndex < 0 || startIndex >= _maxItemsCount)
            {
                return;
            }

            EnsureCurrentPage();
            _currentPage.Clear();
            // The page index comes from the start index, for example startIndex 25 with PageSize
            // 10 gives page 2.
            _pageIndex = _pageSize > 0 ? startIndex / _pageSize : 0;

            var enumerator = items.GetEnumerator();
            try
            {
                // At most one page of items is taken, and never past MaxItemsCount.
                var endIndex = _pageSize > 0 ? (int)Math.Min(_maxItemsCount, (long)startIndex + _pageSize) : _maxItemsCount;
                for (int index = startIndex; index < endIndex; index++)
                {
                    if (!enumerator.MoveNext())
                    {
                        break;
                    }

                    // Pads with nulls so each loaded item keeps its absolute position in _items,
                    // for example startIndex 40 into an empty list adds 40 nulls first.
                    while (_items.Count <= index)
                    {
                        _items.Add(null);
                    }

                    _items[index] = enumerator.Current;
                    _currentPage.Add(enumerator.Current);
                }
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }

            NotifyPageLoaded();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the current page.
        /// </summary>
        /// <returns>An enumerator for the current page.</returns>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<object>)this).GetEnumerator();
        }

        /// <inheritdoc />
        IEnumerator<object> IEnumerable<object>.GetEnumerator()
        {
            EnsureCurrentPage();
            // Enumeration covers only the current page, not the whole source. It is deferred, so
            // changing the page while iterating throws.
            foreach (var item in _currentPage)
            {
                yield return item;
            }
        }


        /// <summary>
        /// Resets the current page to the first page.
        /// </summary>
        private void ResetCurrentPage()
        {
            _pageIndex = 0;
            LoadPage(0);
        }

        /// <summary>
        /// Loads the specified page index.
        /// </summary>
        /// <param name="pageIndex">The zero-based page index to load.</param>
        private void LoadPage(int pageIndex)
        {
            EnsureCurrentPage();

            var startIndex = Math.Max(0, pageIndex * _pageSize);
            // Clamped to the item count, so the last page can be partial, for example 25 items at
            // 10 per page puts items 20 to 24 on page 2.
            var endIndex = Math.Min(_items.Count, startIndex + _pageSize);

            _currentPage.Clear();
            for (var index = startIndex; index < endIndex; index++)
            {
                _currentPage.Add(_items[index]);
            }

            NotifyPageLoaded();
        }

        /// <summary>
        /// Ensures that the current page collection is initialized.
        /// </summary>
        private void EnsureCurrentPage()
        {
            if (_currentPage == null)
            {
                _currentPage = new ObservableCollection<object>();
            }
        }

        private void NotifyPageLoaded()
        {
            OnPropertyChanged(nameof(ItemCount));
            OnPropertyChanged(nameof(Count));
            OnPropertyChanged(nameof(CurrentPage));
            // Reset is raised because the page is replaced as a whole rather than edited item by
            // item.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void NotifyPageSizeChanged()
        {
            OnPropertyChanged(nameof(PageSize));
            OnPropertyChanged(nameof(PageCount));
            OnPropertyChanged(nameof(ItemCount));
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The list is rebuilt from the sender whatever the change action was. Any change
            // returns to page 0.
            _items.Clear();

            if (sender is IEnumerable enumerable)
            {
                foreach (var item in enumerable)
                {
                    _items.Add(item);
                }
            }

            OnPropertyChanged(nameof(PageCount));
            ResetCurrentPage();
            OnPropertyChanged(nameof(CurrentPage));
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
