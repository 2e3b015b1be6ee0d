/*
 * Keeps the latest Blacklight port status per redundancy rank and port, merges each one with the
 * host controller status held by an HcDeviceStatusPushHandler, and raises
 * BlacklightDeviceStatusChanged once both halves are known. Subclasses decode their own messages
 * and call UpdateStatus, which caches the record and tries to announce it at once; when the host
 * controller half arrives later, OnHcDeviceStatusChanged finds the cached record and retries, so
 * whichever half arrives second triggers the announcement. The statuses dictionary is shared
 * between message handlers and the provider's event, so every access goes through statusesLock,
 * while announcing happens outside that lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace AudioEngine
{
    internal abstract class BlacklightStatusPushHandler : IAnnouncesBlacklightHardwareStatusChanges
    {
        #region RankAndPort: redundancy rank and BL port index

        /// <summary>
        /// Pair of redundancy rank and BL port index.
        /// </summary>
        internal struct RankAndPort
        {
            /// <param name="redundancyRank"><see cref="RedundancyRank"/>.</param>
            /// <param name="blacklightPortNumber">Physical BL port number (range is 0-15 to distinguish between A
            /// and B ports).</param>
            public RankAndPort(RedundancyRank redundancyRank, int blacklightPortNumber)
            {
                this.redundancyRank = redundancyRank;
                this.blacklightPortNumber = blacklightPortNumber;
            }




            /// <returns><see cref="RedundancyRank"/>.</returns>
            public RedundancyRank RedundancyRank
            {
                get { return redundancyRank; }
            }




            /// <returns>Physical BL port number (range is 0-15 to distinguish between A and B ports).</returns>
            public int BlacklightPortNumber
            {
                get { return blacklightPortNumber; }
            }




            private readonly RedundancyRank redundancyRank;

            private readonly int blacklightPortNumber;
        }

        #endregion RankAndPort: redundancy rank and BL port index




        /// <summary>
        /// Event data modelling a (RedundancyRank, PortNumber) pair.
        /// </summary>
        internal class RankAndPortEventArgs : EventArgs
        {
            /// <summary>
            /// Creates a new instance initialised with the specified redundancy rank and port index.
            /// </summary>
            public RankAndPortEventArgs(RankAndPort rankAndPort)
            {
                this.rankAndPort = rankAndPort;
            }




            /// <summary>
            /// Creates a new instance initialised with the specified redundancy rank and port index.
            /// </summary>
            public RankAndPortEventArgs(RedundancyRank redundancyRank, int portNumber)
            {
                this.rankAndPort = new RankAndPort(redundancyRank, portNumber);
            }




            /// <summary>
            /// OnHcDeviceStatusChanged uses this key unchanged to look up statuses, so it only
            /// finds a record if it was built with the same regular port number that UpdateStatus
            /// derives.
            /// </summary>
            public RankAndPort RankAndPort
            {
                get { return rankAndPort; }
            }


            private readonly RankAndPort rankAndPort;
        }




        internal BlacklightStatusPushHandler(DspConnections dspConnections, HashSet<HcDeviceType> hcDeviceTypes)
        {
            this.dspConnections = dspConnections;
            statuses = new Dictionary<RankAndPort, BlacklightDeviceStatus>();

            // The provider receives the host controller type set chosen by the subclass; once
            // subscribed, a host controller change can arrive before any Blacklight record is
            // cached, a case OnHcDeviceStatusChanged handles.
            deviceStatusProvider = new HcDeviceStatusPushHandler(DspConnections, hcDeviceTypes);
            deviceStatusProvider.HcDeviceStatusChanged += OnHcDeviceStatusChanged;
        }




        private readonly Dictionary<RankAndPort, BlacklightDeviceStatus> statuses;

        private readonly HcDeviceStatusPushHandler deviceStatusProvider;

        private readonly DspConnections dspConnections;




        /// <summary>
        /// Number of Blacklight port records in each port status message;
        /// BlacklightPortsStatusPushHandler uses it as its read loop count.
        /// </summary>
        public static readonly int urlInitialized = AssignerRegularityHelper.NumRegulars(AssignerRegularity.BlacklightPort);




        private static readonly TraceSource traceSource = new SeverityTraceSource("AudioEngine.IO.BlacklightStatusPushHandler");




        #region Event handling

        protected DspConnections DspConnections
        {
            get { return dspConnections; }
        }




        protected void UpdateStatus(BlacklightDeviceStatus status)
        {
            // BlacklightPortIndex is a local index that ToRegular maps to the port number used as
            // the key, the same mapping TryCompleteStatus uses to query the provider.
            int portNumber = AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, status.BlacklightPortIndex);
            RedundancyRank rank = status.DspCoreRedundancyRank;
            var key = new RankAndPort(rank, portNumber);

            lock (statusesLock)
            {
                // A newer record for the same rank and port replaces the older one, so a later
                // retry from OnHcDeviceStatusChanged works on the latest record.
                statuses[key] = status;
            }

            // Called after the lock is released, so listeners of BlacklightDeviceStatusChanged run
            // without statusesLock held.
            DetermineAndAnnounceBlacklightStatus(status);
        }




        private readonly object statusesLock = new object();




        #endregion Event handling

        #region Blacklight port status changes

        private void DetermineAndAnnounceBlacklightStatus(BlacklightDeviceStatus status)
        {
            // Stops here while the host controller half is unknown; TryCompleteStatus has already
            // logged it, and the cached record is retried from OnHcDeviceStatusChanged.
            if (!TryCompleteStatus(status))
            {
                return;
            }

            traceSource.TraceInformation("DetermineAndAnnounceBlacklightStatus({0})", status);
            // DeviceType is checked only after TryCompleteStatus has filled in the host controller
            // fields; a record that still has no DeviceType is logged as an error and not
            // announced.
            if (!status.DeviceType.HasValue)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    (int)TraceEvent.General,
                    "DetermineAndAnnounceBlacklightStatus({0}) failed to determine BL device type.",
                    status);
                return;
            }

            traceSource.TraceEvent(
                TraceEventType.Information,
                (int)TraceEvent.General,
                string.Format("Sending Detected HC Device Type: {0} to listeners.", status.DeviceType));

            RaiseBlacklightDeviceStatusChanged(new BlacklightDeviceStatusEventArgs(status));
        }




        internal SampleRateStatus GetSampleRateStatus(RedundancyRank rank, int port)
        {
            // Returns null when the provider has nothing for this rank and port. Unlike
            // UpdateStatus, port goes to the provider as given, so callers must pass the regular
            // port number rather than a local index.
            HcDeviceStatus status = deviceStatusProvider.GetHcDeviceStatus(rank, port);

            return (status != null ? status.SampleRateStatus : null);
        }




        private bool TryCompleteStatus(BlacklightDeviceStatus status)
        {
            RedundancyRank rank = status.DspCoreRedundancyRank;
            int port = AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, status.BlacklightPortIndex);
            HcDeviceStatus deviceStatus = deviceStatusProvider.GetHcDeviceStatus(rank, port);
            if (deviceStatus == null)
            {
                traceSource.TraceEvent(
                    TraceEventType.Error,
                    (int)TraceEvent.General,
                    "Could not get a HcDeviceStatus for Blacklight port {0}",
                    port);
                return false;
            }

            // Copies sample rate status, host controller type and MAC address from the provider
            // onto the record, overwriting values from any earlier completion.
            status.DanteSampleRateStatus = deviceStatus.SampleRateStatus;
            status.HcType = deviceStatus.HcDeviceType;
            status.MacAddress = deviceStatus.MacAddress;

            return true;
        }




        /// <summary>
        /// Raised when the full device status is available for the specified redundant port.
        /// </summary>
        private void OnHcDeviceStatusChanged(object sender, RankAndPortEventArgs e)
        {
            BlacklightDeviceStatus cachedStatus;
            lock (statusesLock)
            {
                // No cached record means no Blacklight message has arrived yet for this rank and
                // port; UpdateStatus will announce once it does.
                if (!statuses.TryGetValue(e.RankAndPort, out cachedStatus))
                {
                    return;
                }
            }

            // Possibly still null: we may enter this function before the cached
            // status has been stored (it will be incomplete until all pieces of
            // information have arrived).
            if (cachedStatus != null)
            {
                DetermineAndAnnounceBlacklightStatus(cachedStatus);
            }
        }




        public event EventHandler<BlacklightDeviceStatusEventArgs> BlacklightDeviceStatusChanged;


        private void RaiseBlacklightDeviceStatusChanged(BlacklightDeviceStatusEventArgs args)
        {
            // Copying the delegate first means a listener unsubscribing between the null check and
            // the call cannot cause a null invocation.
            var handler = BlacklightDeviceStatusChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion Blacklight port status changes




        /// <summary>
        /// Each subclass decodes its own payload layout here and calls UpdateStatus once per port
        /// it reports.
        /// </summary>
        internal abstract void HandleStatusMessage(RxMessage message);
    }
}
