using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

using PRIRORA.Severity;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Maintains a collection of view models for each Dante device discovered on the network. Listens for changes to
    /// device validity and informs listeners when the collection of valid devices changes.
    /// </summary>
    public class DanteDevicesRegistryViewModel : ViewModel
    {
        #region Private Fields

        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("DanteDevicesRegistryViewModel");

        /// <summary>
        /// The available devices collection lock.
        /// </summary>
        private readonly object availableDevicesCollectionLock = new object();

        /// <summary>
        /// The singleton instance of this class
        /// </summary>
        private static readonly Lazy<DanteDevicesRegistryViewModel> DanteDevicesRegistryViewModelLazy =
            new Lazy<DanteDevicesRegistryViewModel>(() => new DanteDevicesRegistryViewModel());

        /// <summary>
        /// The internal collection of all Dante devices
        /// </summary>
        private readonly ObservableCollection<DanteDeviceViewModel> allDevicesObservableCollection =
            new ObservableCollection<DanteDeviceViewModel>();

        /// <summary>
        /// The read only collection of all Dante devices.
        /// </summary>
        private readonly ReadOnlyObservableCollection<DanteDeviceViewModel> definedDevicesReadOnly;

        /// <summary>
        /// The valid devices collection.
        /// </summary>
        private readonly HashSet<DanteDeviceViewModel> validDevicesCollection = new HashSet<DanteDeviceViewModel>();

        /// <summary>
        /// Handler for the ValidDevicesCollectionChanged event.
        /// </summary>
        private EventHandler validDevicesCollectionChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Prevents a default instance of the <see cref="DanteDevicesRegistryViewModel"/> class from being created.
        /// </summary>
        private DanteDevicesRegistryViewModel()
        {
            // The read-only wrapper shares the inner collection, so listeners see every add and
            // remove without being able to modify it.
            definedDevicesReadOnly = new ReadOnlyObservableCollection<DanteDeviceViewModel>(allDevicesObservableCollection);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the singleton instance of this class
        /// </summary>
        public static DanteDevicesRegistryViewModel Instance
        {
            get
            {
                // Lazy gives a thread-safe, one-time construction on first access.
                return DanteDevicesRegistryViewModelLazy.Value;
            }
        }

        /// <summary>
        /// Gets the read-only collection of all dante devices.
        /// </summary>
        public ReadOnlyObservableCollection<DanteDeviceViewModel> All
        {
            get
            {
                return definedDevicesReadOnly;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds this instance.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="preparationAction">Forms part of the asynchronous adding, this is a delegate that will
        /// be called during asynchronous adding part of the process, it is executed before the view model is
        /// added to the collection. If it is delegate is not provided the new view model will be added to the
        /// collection without delay. Similarly if the delegate returns false the view model will not be added
        /// to the collection. If this is not wanted then a null delegate should be provided. If not called
        /// on the UI thread it will be invoked on the UI thread.</param>
        public void Add(DanteDeviceViewModel device, Func<DanteDeviceViewModel, bool> preparationAction = null)
        {
            PriroraAssert.Assert(device != null);
            // All mutation is marshalled to the UI thread so the observable collection only
            // changes there.
            UpdateUI(() => AddActivity(device, preparationAction), false);
        }

        /// <summary>
        /// Removes the indexed device from the collection
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="continuationAction">Forms part of the asynchronous removal, this is an action that will
        /// be called during the asynchronous removal part of the process, in place of the Dispose. If a delegate is not provided the ViewModel Dispose will be called on the
        /// most convenient thread. If not called on the UI thread it will be dispatched to the UI thread.</param>
        public void RemoveIndexedDevice(int index, Action<DanteDeviceViewModel> continuationAction = null)
        {
            // Removal goes through the UI thread like Add, so both are ordered on the same thread.
            UpdateUI(() => RemoveIndexedDeviceActivity(index, continuationAction), false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the collection of valid Dante devices has changed.
        /// </summary>
        public event EventHandler ValidDevicesCollectionChanged
        {
            add
            {
                // Lock-free subscribe: the combined delegate is swapped in only if the field still
                // holds the value it was built from; otherwise the loop retries with the new value
                // so no concurrent subscription is lost.
                var orig = validDevicesCollectionChanged;
                EventHandler assumed;

                do
                {
                    assumed = orig;
                    var sum = assumed + value;
                    orig = Interlocked.CompareExchange(ref validDevicesCollectionChanged, sum, assumed);
                }
                while (orig != assumed);
            }

            remove
            {
                // Same compare-and-swap loop as add, so a concurrent add or remove cannot be
                // overwritten.
                var orig = validDevicesCollectionChanged;
                EventHandler assumed;

                do
                {
                    assumed = orig;
                    var sum = assumed - value;
                    orig = Interlocked.CompareExchange(ref validDevicesCollectionChanged, sum, assumed);
                }
                while (orig != assumed);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when [validity changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnValidityChanged(object sender, EventArgs e)
        {
            var device = (DanteDeviceViewModel)sender;

            bool modified;
            // This takes the same lock as Add, Remove and Dispose, so this update is serialised
            // with them.
            lock (availableDevicesCollectionLock)
            {
                // The HashSet result makes this idempotent: repeated validity events for the same
                // state return false and raise no notification.
                modified = device.IsValid ? AddToValidDevicesCollection(device) : RemoveFromValidDevicesCollection(device);
            }

            if (modified)
            {
                // Exactly one of the lists is non-null: added when the device became valid,
                // removed when it became invalid.
                UpdateValidDevices(device.IsValid ? new List<DanteDeviceViewModel> { device } : null, device.IsValid ? null : new List<DanteDeviceViewModel> { device });
            }
        }

        /// <summary>
        /// Updates the valid devices.
        /// </summary>
        /// <param name="added">The added.</param>
        /// <param name="removed">The removed.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This method is required to handle exceptions in a generic manner.")]

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "Is necessary for equality comparison in this case.")]
        private void UpdateValidDevices(List<DanteDeviceViewModel> added = null, List<DanteDeviceViewModel> removed = null)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // invoke cannot cause a null reference.
            var validDevicesCollectionChangedCopy = validDevicesCollectionChanged;
            if (validDevicesCollectionChangedCopy != null)
            {
                // Added and removed devices are merged into one list with nothing marking which is
                // which, so receivers must work out each device's state themselves.
                List<DanteDeviceInformation> packData = (added ?? Enumerable.Empty<DanteDeviceViewModel>()).Concat(removed ?? Enumerable.Empty<DanteDeviceViewModel>()).Select(device => new DanteDeviceInformation(device.Index, device.Name.InputText, device.Classification)).ToList();
                validDevicesCollectionChangedCopy.Invoke(this, new DanteDeviceListValueEventArgs(packData));
            }
        }

        /// <summary>
        /// Adds a device to the valid devices collection.
        /// </summary>
        /// <param name="validDevice">The valid device.</param>
        /// <returns>
        /// If the addition was successful true otherwise false.
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "Is necessary for equality comparison in this case.")]
        private bool AddToValidDevicesCollection(DanteDeviceViewModel validDevice)
        {
            PriroraAssert.Assert(validDevice != null);
            return validDevicesCollection.Add(validDevice);
        }

        /// <summary>
        /// Removes a device from the valid devices collection.
        /// </summary>
        /// <param name="invalidDevice">The invalid device.</param>
        /// <returns>
        /// If the removal was successful true otherwise false
        /// </returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", Justification = "Is necessary for equality comparison in this case.")]
        private bool RemoveFromValidDevicesCollection(DanteDeviceViewModel invalidDevice)
        {
            PriroraAssert.Assert(invalidDevice != null);
            return validDevicesCollection.Remove(invalidDevice);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification
            = "If a call is made to Dispose on a class that is not disposable then this needs to be")]
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification
            = "If Dispose is called on a class that is not disposable, then this needs to be")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This method is required to handle exceptions in a generic manner.")]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Dropping all subscribers first stops the clearing below from notifying
                    // anyone.
                    validDevicesCollectionChanged = null;
                    
                    lock (availableDevicesCollectionLock)
                    {
                        // Each device is unsubscribed so it no longer references this registry or
                        // calls back into a cleared set.
                        foreach (var element in allDevicesObservableCollection)
                        {
                            element.IsValidChanged -= OnValidityChanged;
                        }

                        allDevicesObservableCollection.Clear();
                        validDevicesCollection.Clear();
                    }
                }
            }
            finally
            {
                // Base disposal runs in finally so it happens even if the cleanup throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Adds to device map.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="preparationAction">The preparation action.</param>
        private void AddActivity(DanteDeviceViewModel device, Func<DanteDeviceViewModel, bool> preparationAction)
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "Add: {0} ({1})", device.Index, device.Classification.Name);

            if (preparationAction != null)
            {
                // A false result from the preparation delegate cancels the add; nothing is
                // subscribed or stored.
                if (!preparationAction(device))
                {
                    return;
                }

                Tracer.TraceEvent(TraceEventType.Verbose, 0, "Add: Loading ViewModel ({0})", device.GetType().Name);
            }

            bool modified = false;

            lock (availableDevicesCollectionLock)
            {
                // Duplicates are ignored so a device is never subscribed twice to IsValidChanged.
                if (allDevicesObservableCollection.Contains(device))
                {
                    return;
                }

                allDevicesObservableCollection.Add(device);

                // Subscribing inside the lock, after adding, means a validity change cannot arrive
                // for a device that is not yet in the collection.
                device.IsValidChanged += OnValidityChanged;

                // A device that is already valid when added would raise no validity change, so it
                // is counted here.
                if (device.IsValid)
                {
                    modified = AddToValidDevicesCollection(device);
                }
            }

            if (modified)
            {
                // The event is raised outside the lock so handlers cannot deadlock against the
                // registry.
                UpdateValidDevices(new List<DanteDeviceViewModel> { device });
            }
        }

        /// <summary>
        /// Removes the indexed device activity.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="continuationAction">The continuation action.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This method is required to handle exceptions in a generic manner.")]
        private void RemoveIndexedDeviceActivity(int index, Action<DanteDeviceViewModel> continuationAction)
        {
            List<DanteDeviceViewModel> removedDevices = new List<DanteDeviceViewModel>();
            bool modified = false;

            lock (availableDevicesCollectionLock)
            {
                Tracer.TraceEvent(TraceEventType.Verbose, 0, "RemoveIndexedDevice: {0}", index);

                // Returning early for an unknown index skips both the notification and the
                // continuation.
                if (allDevicesObservableCollection.All(d => d.Index != index))
                {
                    return;
                }

                // ToList takes a snapshot, because removing items while enumerating the live
                // collection would throw.
                var devices = allDevicesObservableCollection.Where(d => d.Index == index).ToList();
                foreach (DanteDeviceViewModel e in devices)
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, 0, "RemoveIndexedDevice: Device Found ({0})", e.Classification.Name);

                    // The device is unsubscribed before removal so a late validity event cannot
                    // re-add it to the valid set.
                    e.IsValidChanged -= OnValidityChanged;

                    if (!allDevicesObservableCollection.Remove(e))
                    {
                        PriroraAssert.Assert(false);
                    }

                    // Only devices that were valid set modified; removing only invalid devices
                    // raises no event.
                    modified |= RemoveFromValidDevicesCollection(e);
                    removedDevices.Add(e);
                }
            }

            if (modified)
            {
                // removedDevices can include devices that were never valid, so listeners may
                // receive entries that were never announced as added.
                UpdateValidDevices(null, removedDevices);
            }

            if (continuationAction != null)
            {
                foreach (DanteDeviceViewModel e in removedDevices)
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, 0, "RemoveIndexedDevice: Unloading ViewModel ({0})", e.GetType().Name);
                    // The continuation runs after the notification and outside the lock, once for
                    // each removed device.
                    continuationAction(e);
                }
            }
            else
            {
                foreach (DanteDeviceViewModel e in removedDevices)
                {
                    e.Dispose();
                }
            }
        }
        #endregion
    }
}
