using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace NorneVia.Helpers
{
    /// <summary>
    /// An observable collection whose whole content can be replaced with one change notification.
    /// </summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection()
        {
        }

        public ObservableRangeCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Replaces every item with the given ones and raises a single Reset.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            Items.Clear();
            foreach (var item in collection)
            {
                Items.Add(item);
            }
            RaiseCollectionChanged();
        }

        /// <summary>
        /// Raises a Reset, so bound views redraw every item.
        /// </summary>
        public void RaiseCollectionChanged()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
