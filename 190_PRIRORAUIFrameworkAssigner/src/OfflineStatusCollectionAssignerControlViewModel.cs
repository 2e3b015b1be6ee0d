/*
 * Holds the per-item offline flags shown by an assigner control as a read-only bool collection,
 * and raises both a property-changed notification and its own event whenever the collection is
 * replaced. Prepare events that are not valid reset the collection to a shared empty instance.
 * Display events carrying a bool list replace it with a read-only wrapper over that list.
 */
using System;
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.UIFramework.Assigner
{
    public sealed class OfflineStatusCollectionAssignerControlViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Shared empty collection, so the property never holds null, whether at start, after an
        /// invalid prepare or after a null list.
        /// </summary>
        private static readonly ReadOnlyCollection<bool> EmptyBitCollection = new ReadOnlyCollection<bool>(new bool[0]);
        private ReadOnlyCollection<bool> _offlineStatusCollection = EmptyBitCollection;
        public event EventHandler OfflineStatusCollectionChanged;

        public ReadOnlyCollection<bool> OfflineStatusCollection
        {
            get
            {
                PriroraAssert.Assert(_offlineStatusCollection != null);
                return _offlineStatusCollection;
            }
            // Raises both notifications on every assignment, even when the same instance is
            // assigned again.
            private set
            {
                _offlineStatusCollection = value;
                OnPropertyChanged("OfflineStatusCollection");
                OnOfflineStatusCollectionChanged();
            }
        }

        private void OnOfflineStatusCollectionChanged()
        {
            var copy = OfflineStatusCollectionChanged;
            if (copy != null)
                copy(this, EventArgs.Empty);
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Any validity other than Valid clears the flags, so the view stops showing stale
            // values.
            if (e.OutputValid != OutputValidity.Valid)
                OfflineStatusCollection = EmptyBitCollection;
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Other value argument types are ignored and leave the current collection in place.
            var eventArgs = e as BoolListValueEventArgs;
            if (eventArgs != null)
            {
                var displayedCollection = eventArgs.BoolListValue;
                var newCollection = displayedCollection != null
                    ? new ReadOnlyCollection<bool>(displayedCollection)
                    : EmptyBitCollection;
                OfflineStatusCollection = newCollection;
            }
        }
    }
}
