using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Monitors the list of SDP devices.
    /// </summary>
    public class SdpDeviceMonitor
    {
        #region Private Fields

        /// <summary>
        /// The singleton instance of this class
        /// </summary>
        private static readonly Lazy<SdpDeviceMonitor> SdpDeviceMonitorInstance =
            new Lazy<SdpDeviceMonitor>(() => new SdpDeviceMonitor());

        /// <summary>
        /// The Device clssification
        /// </summary>
        private static readonly Classification SessionClassification = new Classification("RTP SDP", false);

        /// <summary>
        /// The dictionary of sdp device indices to models;
        /// </summary>
        private readonly Dictionary<int, SdpDeviceViewModel> sdpDeviceViewModels = new Dictionary<int, SdpDeviceViewModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SdpDeviceMonitor"/> class.
        /// </summary>
        public SdpDeviceMonitor()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the singleton instance of this class
        /// </summary>
        public static SdpDeviceMonitor Instance
        {
            get
            {
                return SdpDeviceMonitorInstance.Value;
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Handler for the SdpDevicesChanged event.
        /// </summary>
        private EventHandler sdpDevicesChanged;

        /// <summary>
        /// Raised when an SDP device has been found or updated.
        /// </summary>
        public event EventHandler SdpDevicesChanged
        {
            add
            {
                var orig = sdpDevicesChanged;
                EventHandler assumed;

                do
                {
                    assumed = orig;
                    var sum = assumed + value;
                    orig = System.Threading.Interlocked.CompareExchange(ref sdpDevicesChanged, sum, assumed);
                }
                while (orig != assumed);
            }

            remove
            {
                var orig = sdpDevicesChanged;
                EventHandler assumed;

                do
                {
                    assumed = orig;
                    var sum = assumed - value;
                    orig = System.Threading.Interlocked.CompareExchange(ref sdpDevicesChanged, sum, assumed);
                }
                while (orig != assumed);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initialise and connect all this instance to the assigner control
        /// </summary>
        public void Initialise()
        {
            // This control receives display change events carrying the remote SDP device list.
            AutoEventAssignerControl autoEventAssignerControl = new AutoEventAssignerControl("SdpDeviceListMonitor", AssignerRegularity.AssureOrdering, 0, 0);
            autoEventAssignerControl.DisplayChanged += OnSdpDevicesUpdated;
            FunctionId functionId = new FunctionId("SdpDeviceList", AssignerRegularity.Low, AssignerRegularityHelper.Min(AssignerRegularity.Low), 0);
            // The list lives remotely; nothing arrives until this assignment is made, so
            // Initialise must run before any updates.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(autoEventAssignerControl, functionId, AssignerFunctionLocation.Remote);
        }

        /// <summary>
        /// Gets the matching sdp device view model.
        /// </summary>
        /// <param name="classification">The classification.</param>
        /// <param name="name">The name.</param>
        /// <returns>The matching SDP device view model</returns>
        public SdpDeviceViewModel GetMatchingSdpDeviceViewModel(Classification classification, string name)
        {
            // Only sessions with the "RTP SDP" classification are tracked here; any other
            // classification returns null without a lookup.
            if (!classification.Equals(SessionClassification))
            {
                return null;
            }

            // Locked because OnSdpDevicesUpdated mutates the dictionary from the event thread.
            lock (sdpDeviceViewModels)
            {
                // Returns the first match if several sessions share a name; the comparison is
                // ordinal and case-sensitive.
                return sdpDeviceViewModels.Values.FirstOrDefault(sdp => sdp.Name.Equals(name));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when SDP devices have been updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="valueEventArgs">The <see cref="ValueEventArgs" /> instance containing the event data.</param>
        private void OnSdpDevicesUpdated(object sender, ValueEventArgs valueEventArgs)
        {
            // Event arguments of any other type are ignored.
            SdpDeviceListValueEventArgs args = valueEventArgs as SdpDeviceListValueEventArgs;
            if (args != null)
            {
                var modified = false;

                var sdpDeviceInformationList = args.SdpDeviceInformationValue;
                // A null list changes nothing, whereas an empty list would remove every tracked
                // session.
                if (sdpDeviceInformationList != null)
                {
                    lock (sdpDeviceViewModels)
                    {
                        foreach (var (index, sdpDeviceInformation) in sdpDeviceInformationList)
                        {
                            SdpDeviceViewModel sdpDeviceViewModel;
                            if (sdpDeviceViewModels.TryGetValue(index, out sdpDeviceViewModel))
                            {
                                // Already in dictionary so update it
                                modified |= sdpDeviceViewModel.Update(sdpDeviceInformation);
                            }
                            else
                            {
                                // Not in dictionalry so create it
                                sdpDeviceViewModel = new SdpDeviceViewModel();
                                // The result is ignored because a new entry always counts as
                                // modified.
                                sdpDeviceViewModel.Update(sdpDeviceInformation);
                                sdpDeviceViewModels.Add(index, sdpDeviceViewModel);

                                modified = true;
                            }
                        }

                        // Remove any that are no longer in list
                        var notPresentInList = sdpDeviceInformationList.Select(tuple => tuple.Item1).ToArray();
                        // The received indices act as a keep list: every key not in the incoming
                        // snapshot is removed. For example, with keys {1,2,3} and received indices
                        // {2,3,4}, key 1 is removed and 4 is added.
                        var toBeRemoved = sdpDeviceViewModels.Keys.Except(notPresentInList).ToArray();
                        foreach (int i in toBeRemoved)
                        {   
                            // Removing from a ToArray snapshot avoids changing the dictionary
                            // while enumerating its keys.
                            sdpDeviceViewModels.Remove(i);
                        }

                        modified |= toBeRemoved.Length != 0;
                    }
                }

                if (modified)
                {
                    // Raised outside the lock so handlers can call GetMatchingSdpDeviceViewModel
                    // without deadlocking.
                    OnSdpDevicesChanged();
                }
            }
        }

        /// <summary>
        /// Raises the SdpDevicesChanged event.
        /// </summary>
        private void OnSdpDevicesChanged()
        {
            // The handler is copied to a local so a concurrent unsubscribe cannot make the
            // invocation fail after the null check.
            var sdpDevicesChangedCopy = sdpDevicesChanged;
            if (sdpDevicesChangedCopy != null)
            {
                sdpDevicesChangedCopy(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
