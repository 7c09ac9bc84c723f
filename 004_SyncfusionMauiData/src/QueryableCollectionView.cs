using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Syncfusion.Maui.Data
{
    /// <summary>
    /// A view over a source collection: enumerates it and passes its change notifications on.
    /// </summary>
    public class QueryableCollectionView : IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable
    {
        private IEnumerable sourceCollection;

        /// <summary>
        /// Occurs when the source collection changes or is replaced.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the collection this view shows.
        /// </summary>
        public IEnumerable SourceCollection
        {
            get => sourceCollection;
            set
            {
                if (ReferenceEquals(sourceCollection, value))
                {
                    return;
                }

                Unhook();
                sourceCollection = value;
                if (value is INotifyCollectionChanged notify)
                {
                    notify.CollectionChanged += OnSourceCollectionChanged;
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SourceCollection)));
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Returns an enumerator over the source collection; an empty one when there is none.
        /// </summary>
        public IEnumerator GetEnumerator() => (sourceCollection ?? Array.Empty<object>()).GetEnumerator();

        /// <summary>
        /// Stops following the source collection and lets it go.
        /// </summary>
        public void Dispose()
        {
            Unhook();
            sourceCollection = null;
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => CollectionChanged?.Invoke(this, e);

        private void Unhook()
        {
            if (sourceCollection is INotifyCollectionChanged notify)
            {
                notify.CollectionChanged -= OnSourceCollectionChanged;
            }
        }
    }
}
