/*
 * Tracks, for each redundancy rank and expected port, the type, sample rate and MAC address of
 * attached HC devices as pushed by the DSP. HcDeviceExpander builds one HcRouterStatus per rank
 * and port up front, then registers OnReceiveHcStatus for messaging class 88. Each push is read
 * field by field, converted, and applied through HcRouterStatus.Update, and HcSampleRateChanged is
 * raised for every port whose values changed. GetConsoleStatus returns the stored status objects
 * themselves, so readers see later updates in place.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
    /// <summary>
    /// A structure that holds Hc Status information.
    /// </summary>
    internal class HcRouterStatus
    {
        private HcDeviceType _deviceType;
        private readonly HcSampleRateStatus _sampleRateStatus;
        private PhysicalAddress _macAddress;

        /// <summary>
        /// The sample-rate object is kept for the life of the status and changed in place by
        /// Update, so a reference taken from SampleRateStatus stays current. The MAC address starts
        /// null.
        /// </summary>
        public HcRouterStatus(HcDeviceType deviceType, HcSampleRateStatus status)
        {
            HcDeviceType = deviceType;
            _sampleRateStatus = status;
        }

        public HcDeviceType HcDeviceType { get { return _deviceType; } private set { _deviceType = value; } }
        public HcSampleRateStatus SampleRateStatus { get { return _sampleRateStatus; } }
        public PhysicalAddress MacAddress { get { return _macAddress; } private set { _macAddress = value; } }

        /// <summary>
        /// Compares each field and overwrites only those that differ, returning true if any did.
        /// physicalAddress must not be null because Equals is called on it. The first call always
        /// reports a change, since the stored MAC starts null and Equals(null) is false.
        /// </summary>
        public bool Update(HcDeviceType deviceType, SampleRate sampleRate, PhysicalAddress physicalAddress)
        {
            bool isStatusChanged = false;
            if (HcDeviceType != deviceType)
            {
                HcDeviceType = deviceType;
                isStatusChanged = true;
            }
            if (SampleRateStatus.SampleRate != sampleRate)
            {
                SampleRateStatus.SetSampleRate(sampleRate);
                isStatusChanged = true;
            }
            if (!physicalAddress.Equals(MacAddress))
            {
                MacAddress = physicalAddress;
                isStatusChanged = true;
            }
            return isStatusChanged;
        }
    }

    internal class HcSampleRateStatus : SampleRateStatus
    {
        public HcSampleRateStatus() { }

        /// <summary>
        /// Lets code in this assembly write the inherited SampleRate, which Update uses to change
        /// the shared status object in place.
        /// </summary>
        internal void SetSampleRate(SampleRate sampleRate)
        {
            base.SampleRate = sampleRate;
        }
    }

    /// <summary>
    /// Houses the per-port HC device status for each redundancy rank.  Registers for HC status push from the DSP.
    /// </summary>
    internal class HcDeviceExpander
    {
        private static readonly SeverityTraceSource s_severityTraceSource = new SeverityTraceSource("HcDeviceStatusPushHandler", SourceLevels.Verbose);
        private const int HcMessagingClass = 88;
        private const uint HcStatusNone = 0;
        private const uint HcStatusEdge = 1;
        private const uint HcStatusDx = 2;
        private const uint HcStatusX3 = 4;
        private const uint HcStatusEdX = 8;
        private const uint HcStatusDxX = 15;
        private readonly Dictionary<RedundancyConnection, HcRouterStatus> _routerStatus;
        private readonly int _numExpected;
        private readonly int[] _expectedPorts;
        /// <summary>
        /// The status table is filled before the push handler is registered, so an incoming message
        /// finds entries for the ranks in use.
        /// </summary>
        public HcDeviceExpander(DspConnections dspConnections)
        {
            // Ports come from the Hc regularity. Their order here is the order in which fields are
            // read from each push, and their count must match the count at the head of the
            // message.
            _expectedPorts = AssignerRegularityHelper.AllRegulars(AssignerRegularity.Hc).ToArray();
            _numExpected = AssignerRegularityHelper.NumRegulars(AssignerRegularity.Hc);
            _routerStatus = new Dictionary<RedundancyConnection, HcRouterStatus>();

            InitializeStatusTable();
            dspConnections.RegisterForPushHandler(HcMessagingClass, OnReceiveHcStatus);
        }

        /// <summary>
        /// Raised when the HC device status of a port changes; received from the DSP.
        /// </summary>
        public event EventHandler<HcSampleRateChangeEventArgs> HcSampleRateChanged;

        /// <summary>
        /// Returns null for a rank or port not in the table, such as Secondary when redundant DSP
        /// is not supported.
        /// </summary>
        public HcRouterStatus GetConsoleStatus(RedundancyRank rank, int port)
        {
            RedundancyConnection connection = new RedundancyConnection(rank, port);
            HcRouterStatus status;
            if (_routerStatus.TryGetValue(connection, out status))
            {
                return status;
            }
            return null;
        }

        private void OnReceiveHcStatus(RxMessage dsp)
        {
            RedundancyRank rank = dsp.Connection.DspRedundancyRank;
            // The message begins with a port count. On a mismatch the whole message is dropped
            // before any per-port field is read, and no status changes.
            if (dsp.GetUInt() != _numExpected)
            {
                s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Mismatch between number of Blacklight ports reported by the OCP and the number of ports expected.");
                return;
            }

            // Each port takes three fields in order: device status, raw sample rate, then MAC
            // address. The message carries no port numbers, so position alone decides which port a
            // triple belongs to.
            foreach (var port in _expectedPorts)
            {
                uint deviceStatusRaw = dsp.GetUInt();
                HcDeviceType deviceType = ConvertHcDeviceStatusToType(deviceStatusRaw);
                
                int rawSampleRate = (int)dsp.GetUInt();
                PhysicalAddress physicalAddress = dsp.GetPhysicalAddress();

                s_severityTraceSource.TraceEvent(TraceEventType.Information, 0, $"Received MAC Address: {physicalAddress.ToLocalDisplayString()} for port {port}");
                s_severityTraceSource.TraceEvent(TraceEventType.Verbose, 0, $"Received HC device type message code {deviceStatusRaw} from {rank} which translates to HcDeviceType {deviceType} for card {port}");

                RedundancyConnection connection = new RedundancyConnection(rank, port);
                HcRouterStatus hcRouterStatus;
                // On a missing entry the three fields have already been read, so the loop stays
                // aligned for the next port and only this port's values are dropped.
                if (_routerStatus.TryGetValue(connection, out hcRouterStatus))
                {
                    // Example: a port at Unknown type receives status 1, its type becomes Edge,
                    // Update returns true, and one event is raised for that rank and port.
                    if (hcRouterStatus.Update(deviceType, ParseRawSampleRate(rawSampleRate, port), physicalAddress))
                    {
                        SendHcStatusChangedEvent(rank, port);
                    }
                }
                else
                {
                    s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, $"Received HC device status message code {deviceStatusRaw} from unsupported rank/port ({rank}, port {port})");
                }
            }
        }

        private void InitializeStatusTable()
        {
            // Guards against filling the table twice; only the constructor calls this method.
            PriroraAssert.Assert(_routerStatus.Count == 0);

            // Secondary entries exist only when redundant DSP is supported; otherwise pushes from
            // a Secondary connection land in the unsupported rank/port branch.
            RedundancyRank[] redundancyRanks = Options.Options.SupportsRedundantDsp
                    ? new RedundancyRank[] {RedundancyRank.Primary, RedundancyRank.Secondary}
                    : new RedundancyRank[] {RedundancyRank.Primary};

            foreach (RedundancyRank redundancyRank in redundancyRanks)
            {
                foreach (int port in _expectedPorts)
                {
                    RedundancyConnection connection = new RedundancyConnection(redundancyRank, port);
                    _routerStatus[connection] = new HcRouterStatus(HcDeviceType.Unknown, new HcSampleRateStatus());
                }
            }
        }

        /// <summary>
        /// Codes 0, 1 and 2 map directly. The three remaining listed codes give their own type only
        /// when bridge devices are supported and Unknown otherwise, and any unlisted code also
        /// gives Unknown; for example, 4 with bridge support off gives Unknown.
        /// </summary>
        private HcDeviceType ConvertHcDeviceStatusToType(uint status)
        {
            switch (status)
            {
                case HcStatusNone:
                    return HcDeviceType.Unknown;
                case HcStatusEdge:
                    return HcDeviceType.Edge;
                case HcStatusDx:
                    return HcDeviceType.Dx;
                case HcStatusX3:
                    return (!Options.Options.SupportsBridgeDevices ? HcDeviceType.Unknown : HcDeviceType.X3);
                case HcStatusEdX:
                    return (!Options.Options.SupportsBridgeDevices ? HcDeviceType.Unknown : HcDeviceType.EdX);
                case HcStatusDxX:
                    return (!Options.Options.SupportsBridgeDevices ? HcDeviceType.Unknown : HcDeviceType.DxX);
                default:
                    return HcDeviceType.Unknown;
            }
        }

        private static SampleRate ParseRawSampleRate(int rawSampleRate, int port)
        {
            SampleRate sampleRate;
            // The raw int is cast to HcRawSampleRate and TryConvert decides whether it is
            // supported. A rejected value becomes SampleRate.Unknown, which Update then stores
            // like any other rate.
            if (!SampleRateHelpers.TryConvert((HcRawSampleRate)rawSampleRate, out sampleRate))
            {
                s_severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Received unsupported raw HC device sample rate {0}.", rawSampleRate);
                return SampleRate.Unknown;
            }
            s_severityTraceSource.TraceEvent(TraceEventType.Information, 0, "Received sample rate {0} for HC device on port {1}.", sampleRate, port);
            return sampleRate;
        }

        private void SendHcStatusChangedEvent(RedundancyRank rank, int port)
        {
            // The event args carry only rank and port, so subscribers read the new values through
            // GetConsoleStatus. With no subscribers nothing happens.
            HcSampleRateChanged?.Invoke(this, new HcSampleRateChangeEventArgs(rank, port));
        }
    }
}
