using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;

using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
    /// <summary>
    /// Represents the current state of a HC device slot.
    /// </summary>
    internal class HcDeviceStatus
    {
        /// <summary>
        /// HC device type of the HC device in this slot.
        /// </summary>
        private HcDeviceType m_hcDeviceType;

        /// <summary>
        /// State for the Expansion card attached to this slot.
        /// </summary>
        private readonly ExpansionCardState m_expansionCardState;

        /// <summary>
        /// MAC address assigned to the HC device in this slot.
        /// </summary>
        private PhysicalAddress m_macAddress;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hcDeviceType">HC device type.</param>
        /// <param name="expansionCardState">State for the Expansion card attached to this slot.</param>
        public HcDeviceStatus(HcDeviceType hcDeviceType, ExpansionCardState expansionCardState)
        {
            // The MAC address starts null until the first Update assigns one.
            HcDeviceType = hcDeviceType;
            m_expansionCardState = expansionCardState;
        }

        /// <summary>
        /// HC device type of the HC device in this slot.
        /// </summary>
        public HcDeviceType HcDeviceType
        {
            get { return m_hcDeviceType; }
            private set { m_hcDeviceType = value; }
        }

        /// <summary>
        /// State for the Expansion card attached to this slot.
        /// </summary>
        public ExpansionCardState SampleRateStatus
        {
            get { return m_expansionCardState; }
        }
        
        /// <summary>
        /// MAC address that the HC device in this slot was assigned by the DSP. 
        /// 
        /// This MAC address will be forwarded to the driver to allow the
        /// driver to publish an IODeviceInfo object for communicating with 
        /// the AoIP port on the expansion card attached to this HC device.
        /// </summary>
        public PhysicalAddress MacAddress
        {
            get { return m_macAddress; }
            private set { m_macAddress = value; }
        }

        /// <summary>
        /// Applies a new hc device status.
        /// </summary>
        /// <param name="hcDeviceType">Device type.</param>
        /// <param name="sampleRate">Sample rate.</param>
        /// <param name="macAddress">MAC address.</param>
        /// <returns>True if any of the parameters changed.</returns>
        public bool Update(HcDeviceType hcDeviceType, SampleRate sampleRate, PhysicalAddress macAddress)
        {
            bool isChanged = false;

            // update hc device type
            if (HcDeviceType != hcDeviceType)
            {
                HcDeviceType = hcDeviceType;
                isChanged = true;
            }

            // update rate
            if (SampleRateStatus.SampleRate != sampleRate)
            {
                // The rate is changed through ExpansionCardState so the shared state object keeps
                // its identity for holders of SampleRateStatus.
                SampleRateStatus.SetSampleRate(sampleRate);
                isChanged = true;
            }

            // update mac address
            if (!macAddress.Equals(MacAddress))
            {
                MacAddress = macAddress;
                isChanged = true;
            }

            // True if any one of the three fields changed, which is what drives the change event.
            return isChanged;
        }
    }    

    /// <summary>
    /// Links to the DSP to translate incoming messages to publish status changes of devices connected to HC device slots.
    /// 
    /// Message Handling:
    /// 
    /// Receives a HC Port Setup message holding, for each port, the device type, the sample rate and the MAC address.
    /// 
    /// Message Threading model: DSP communications thread. Communications thread receives the messages and modifies 
    /// the state here, and informs higher levels via an event. State is accessible on communications thread while the message
    /// is being processed.
    /// </summary>
    internal class HcDeviceStatusPushHandler
    {
        /// <summary>
        /// Severity trace source for this module.
        /// </summary>
        private static readonly SeverityTraceSource Source = new SeverityTraceSource("HcDeviceStatusPushHandler", SourceLevels.Verbose);
    
        #region Private Fields

        private readonly System.Collections.Generic.Dictionary<BlacklightStatusPushHandler.RankAndPort, HcDeviceStatus> m_hcDevices;

        private readonly int m_numberOfPorts;

        private readonly int[] m_ports;

        /// <summary>
        /// Device types for which connection is allowed.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<HcDeviceType> m_allowedDeviceTypes;

        #endregion //Private Fields

        #region Constructors

        /// <summary>
        /// Constructor, receives a reference to a connection.
        /// </summary>
        /// <param name="dspConnections"><see cref="Connection"/> used.</param>
        /// <param name="allowedDeviceTypes">Device types for which connection are allowed.</param>
        public HcDeviceStatusPushHandler(PRIRORA.AudioEngineLib.DspConnections dspConnections, System.Collections.Generic.HashSet<HcDeviceType> allowedDeviceTypes)
        {
            // Port numbers come from the Blacklight port range and fix the order in which each port's fields
            // are read from the HC Port Setup message.
            m_ports = AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort).ToArray();
            m_numberOfPorts = AssignerRegularityHelper.NumRegulars(AssignerRegularity.BlacklightPort);
            m_hcDevices = new System.Collections.Generic.Dictionary<BlacklightStatusPushHandler.RankAndPort, HcDeviceStatus>();
            m_allowedDeviceTypes = allowedDeviceTypes;

            // Every rank and port entry is created up front, so later lookups only miss for ranks
            // or ports outside the configured set.
            PopulateHcDevices();

            dspConnections.RegisterHandler((int)MessageCode.HcPortSetup, this.OnHcPortSetup);
        }
        #endregion //Constructors

        #region Public Methods

        /// <summary>
        /// Gets the status for the device connected to the DSP given a rank and port.
        /// </summary>
        /// <param name="rank">Rank of DSP for which to get status.</param>
        /// <param name="port">Port of DSP for which to get status.</param>
        /// <returns>
        /// Status for the device connected to the DSP given a rank and port or null if
        /// DSP does not have a device connected to that port.
        /// </returns>
        public HcDeviceStatus GetHcDeviceStatus(RedundancyRank rank, int port)
        {
            var key = new BlacklightStatusPushHandler.RankAndPort(rank, port);
            HcDeviceStatus o;

            // Returns null for a rank or port outside the configured set; ranks or ports inside it
            // always have an entry, with None until reported.
            if (m_hcDevices.TryGetValue(key, out o))
                return o;

            return null;
        }

        #endregion //Public Methods

        #region Private Methods

        /// <summary>
        /// Delegate called when the DSP publishes a HC Port Setup message.
        /// </summary>
        /// <param name="rxMessage">DSP RX message encapsulating the HC Port Setup message.</param>
        private void OnHcPortSetup(RxMessage rxMessage)
        {
            // Get info from message
            RedundancyRank rank = rxMessage.ResolveMenuItem.DspRedundancyRank;
            
            // Make sure DSP is in sync with UI regarding Blacklight ports
            if (rxMessage.ReadUInt() != m_numberOfPorts)
            {
                // log(error): Mismatch between number of Blacklight ports reported by the OCP and the number of ports expected.
                Source.TraceEvent(TraceEventType.Error, 0, "Mismatch between number of Blacklight ports reported by the OCP and the number of ports expected.");
                // If the port count does not match, the whole message is dropped before any
                // per-port field is read, because the payload layout would otherwise be misread.
                return;
            }

            // Each port's fields are read in a fixed sequence (type, rate, MAC) and in m_ports
            // order, so this order must match the DSP payload exactly.
            foreach (int port in m_ports)
            {
                // Get device type
                uint hcDeviceTypeInt = rxMessage.ReadUInt();
                HcDeviceType hcDeviceType = ConvertHcDeviceType(hcDeviceTypeInt);

                // A disallowed type is stored as None, which treats the port as empty, but its
                // rate and MAC are still read so the message stays aligned.
                if ((hcDeviceType != HcDeviceType.None) && (!m_allowedDeviceTypes.Contains(hcDeviceType)))
                {
                    // log(warning): Detected connection of unsupported HcDeviceType {0}, preventing connection.
                    Source.TraceEvent(TraceEventType.Warning, 0, string.Format("Detected connection of unsupported HcDeviceType {0}, preventing connection.", hcDeviceType));
                    hcDeviceType = HcDeviceType.None;
                }

                // Get sample rate
                uint hcDeviceSampleRateInt = rxMessage.ReadUInt();

                // Get MAC address
                PhysicalAddress macAddress = PhysicalAddressExtensions.ReadPhysicalAddress(rxMessage);

                // log(information): Received MAC Address: {0} for port {1}
                Source.TraceEvent(TraceEventType.Information, 0, string.Format("Received MAC Address: {0} for port {1}", macAddress.ToColonSeparatedString(), port));

                // log(verbose): Received HC device type message code {0} from {1} which translates to HcDeviceType {2} for card {3}
                Source.TraceEvent(TraceEventType.Verbose, 0, string.Format("Received HC device type message code {0} from {1} which translates to HcDeviceType {2} for card {3}", hcDeviceTypeInt, rank, hcDeviceType, port));
                
                var key = new BlacklightStatusPushHandler.RankAndPort(rank, port);
                HcDeviceStatus o;

                // A secondary-rank message without redundancy support has no entry; it is only
                // logged, and its fields have already been consumed.
                if (m_hcDevices.TryGetValue(key, out o))
                {
                    // The event fires only if the type, rate or MAC actually changed.
                    if (o.Update(hcDeviceType, ConvertSampleRate((int)hcDeviceSampleRateInt, port), macAddress))
                    {
                        // some values changed from what was in the old status object
                        // we need to inform the outside world about this change
                        this.OnHcDeviceStatusChanged(rank, port);
                    }
                }
                else
                {
                    // log(error): Received HC device status message code {0} from unsupported rank/port ({1}, port {2})
                    Source.TraceEvent(TraceEventType.Error, 0, string.Format("Received HC device status message code {0} from unsupported rank/port ({1}, port {2})", hcDeviceTypeInt, rank, port));
                }
            }
        }

        /// <summary>
        /// Populates object with HC devices for all ports of both ranks. (dictionary should start empty)
        /// </summary>
        private void PopulateHcDevices()
        {
            PriroraAssert.Assert(m_hcDevices.Count == 0);

            // The Secondary rank gets entries only when redundant DSPs are supported.
            var ranks = Options.Options.SupportsRedundantDsp ? new[] { RedundancyRank.Main, RedundancyRank.Backup } : new[] { RedundancyRank.Main };
            foreach (RedundancyRank rank in ranks)
            {
                foreach (int port in m_ports)
                {
                    var key = new BlacklightStatusPushHandler.RankAndPort(rank, port);
                    // A new entry starts as device type None with a fresh ExpansionCardState.
                    m_hcDevices[key] = new HcDeviceStatus(HcDeviceType.None, new ExpansionCardState());
                }
            }
        }

        /// <summary>
        /// Converts an unsigned integer data received from the DSP concerning the type of HC device
        /// into a strongly typed value.
        /// </summary>
        /// <param name="dspValue">Unsigned int received from DSP indicating a HC device code.</param>
        /// <returns>HC device code.</returns>
        private HcDeviceType ConvertHcDeviceType(uint dspValue)
        {
            // Codes are matched exactly; any unlisted code, including a combination of the
            // single-bit values, maps to None.
            switch (dspValue)
            {
                case 0:
                    return HcDeviceType.None;

                case 0x1:
                    return HcDeviceType.Cedar;

                case 0x2:
                    return HcDeviceType.Altertwist;

                case 0x4:
                    return HcDeviceType.Smartfader;

                case 0x8:
                    return HcDeviceType.Cloneshift;

                case 0x0F:
                    return HcDeviceType.Brooklyn;
            }

            return HcDeviceType.None;
        }

        /// <summary>
        /// Converts an unsigned integer data received from the DSP concerning the HC device
        /// sample rate into a strongly typed value.
        /// </summary>
        /// <param name="rawSampleRate">Unsigned int received from DSP indicating a HC device's sample rate.</param>
        /// <param name="port">Port number.</param>
        /// <returns>HC device sample rate.</returns>
        private static SampleRate ConvertSampleRate(int rawSampleRate, int port)
        {
            SampleRate sampleRate;
            // The raw value is cast to DspSampleRate before conversion; an unsupported value is
            // logged and becomes Rate_None instead of throwing.
            if (SampleRates.TryConvert((DspSampleRate)rawSampleRate, out sampleRate))
            {
                Source.TraceEvent(TraceEventType.Information, 0, "Received sample rate {0} for HC device on port {1}.", sampleRate, port);
                return sampleRate;
            }

            Source.TraceEvent(TraceEventType.Error, 0, "Received unsupported raw HC device sample rate {0}.", rawSampleRate);
            return SampleRate.None;
        }

        #endregion //Private Methods
        #region Event Handling

        /// <summary>
        /// Event indicating a connected HC device differs in one of the values contained in the 
        /// HcDeviceStatus object.
        /// </summary>
        public event EventHandler<BlacklightStatusPushHandler.RankAndPortEventArgs> HcDeviceStatusChanged;

        /// <summary>
        /// Dispatcher.
        /// </summary>
        /// <param name="rank">Rank of entry that was changed.</param>
        /// <param name="port">Port of entry that was changed</param>
        private void OnHcDeviceStatusChanged(RedundancyRank rank, int port)
        {
            HcDeviceStatusChanged?.Invoke(this, new BlacklightStatusPushHandler.RankAndPortEventArgs(rank, port));
        }

        #endregion //Event Handling
    }
}
