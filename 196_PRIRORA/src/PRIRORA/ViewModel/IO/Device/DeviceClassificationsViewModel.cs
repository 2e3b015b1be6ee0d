/*
 * Keeps the list of routing classifications the server reports, exposed as a read-only observable
 * collection that bindings can follow. Each report comes in through HandleDisplay and replaces the
 * whole collection with Classification.None first, followed by the reported entries. Reports of
 * the wrong type are written to the console and ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO.Device
{
    /// <summary>
    /// Receives status of server, for its supported routing classifications.
    /// </summary>
    public class DeviceClassificationsViewModel : AssignerControlViewModel
    {
        public DeviceClassificationsViewModel()
        {
        }
        
        public ReadOnlyObservableCollection<Classification> Classifications
        {
            // The setter raises PropertyChanged, so bindings pick up each replaced collection
            // rather than watching changes inside one collection.
            get => serverClassificationsCache;
            private set
            {
                serverClassificationsCache = value;
                OnPropertyChanged(nameof(Classifications));
            }
        }

        /// <summary>
        /// The collection starts out empty instead of null, so bindings have a collection to read
        /// before the first report arrives.
        /// </summary>
        private ReadOnlyObservableCollection<Classification> serverClassificationsCache = new ReadOnlyObservableCollection<Classification>(
            new ObservableCollection<Classification>());

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // A report of the wrong type writes a console message and returns, and the previous
            // classifications stay in place.
            if (!(e is ClassificationsValueEventArgs args))
            {
                Console.WriteLine($@"{GetType()} expected {typeof(ClassificationsValueEventArgs)}");
                return;
            }
            HandleReportedServerClassifications(args.Classifications);
        }

        private void HandleReportedServerClassifications(IEnumerable<Classification> classifications)
        {
            //Combine classifications with None, like in the Route Name selection button
            var list = new List<Classification>
            {
                Classification.None
            };
            list.AddRange(classifications);
            //Establish as ReadOnlyObservableCollection
            Classifications = new ReadOnlyObservableCollection<Classification>(
                new ObservableCollection<Classification>(list));
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Clearing this through the property setter raises PropertyChanged with a null
                    // collection.
                    Classifications = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
