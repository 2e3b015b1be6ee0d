using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace PRIRORA.UIFramework
{
    /// <summary>
    /// Adds bulk add and replace on top of ObservableCollection, raising one Reset for the whole
    /// batch instead of one Add event per item.
    /// </summary>
    public class RangeEnabledObservableCollection<T> : ObservableCollection<T>
    {
        private bool isNotificationsEnabled = true;

        public RangeEnabledObservableCollection()
        {
        }

        /// <summary>
        /// Disables the collection changed notifications.
        /// </summary>
        public void DisableCollectionChangedNotifications()
        {
            // While disabled, AddRange and ClearAndAddRange change the items silently; listeners
            // see nothing until notifications are enabled again.
            isNotificationsEnabled = false;
        }

        /// <summary>
        /// Enables the collection changed notifications.
        /// </summary>
        public void EnableCollectionChangedNotifications()
        {
            isNotificationsEnabled = true;
            // Always raises a Reset on re-enable, so listeners resynchronise with any changes made
            // while notifications were off.
            OnReset();
        }

        /// <summary>
        /// Adds a range of items to the collection.
        /// </summary>
        /// <param name="items">The items.</param>
        public void AddRange(IEnumerable<T> items)
        {
            // Throws if called from inside a CollectionChanged handler that other listeners are
            // also handling.
            CheckReentrancy();

            foreach (var item in items)
            {
                // Writing to Items directly bypasses the per-item notifications of
                // ObservableCollection.
                Items.Add(item);
            }

            // An empty range still raises a Reset.
            OnReset();
        }

        /// <summary>
        ///  Clears and adds a range of items to the collection.
        /// </summary>
        /// <param name="items">The items.</param>
        public void ClearAndAddRange(IEnumerable<T> items)
        {
            CheckReentrancy();

            // The clear and the refill are reported together as a single Reset, so listeners never
            // see the empty state.
            Items.Clear();
            foreach (var item in items)
            {
                Items.Add(item);
            }

            OnReset();
        }

        /// <summary>
        /// Performs a full reset of the collection for listeners.
        /// </summary>
        private void OnReset()
        {
            if (isNotificationsEnabled)
            {
                // Count and the indexer change too, so PropertyChanged is raised for them as well.
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
