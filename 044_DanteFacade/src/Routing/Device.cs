using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

using DanteFacade.Location;

namespace DanteFacade.Routing
{
    /// <summary>
    /// Static data and methods for routing device.
    /// </summary>
    public abstract partial class Device : IDisposable
    {
        /// <summary>
        /// Access for device instances.
        /// </summary>
        internal static DeviceRegistry2 Instances = new DeviceRegistry2();

        /// <summary>
        /// Value of time for those not set.
        /// </summary>
        internal static DateTime TimeNotSet = DateTime.MinValue;

        /// <summary>
        /// Number of device components.
        /// </summary>
        const int ComponentCount = 6;

        /// <summary>
        /// Number of change flags.
        /// </summary>
        const int ChangeFlagTypeCount = 17;

        /* Change flag bit masks.
         */
        const uint ChangeFlagTxChannel = 0x00001;
        const uint ChangeFlagRxChannel = 0x00002;
        const uint ChangeFlagTxLabel = 0x00004;
        const uint ChangeFlagTxFlow = 0x00008;
        const uint ChangeFlagRxFlow = 0x00010;
        const uint ChangeFlagProperties = 0x00020;
        const uint ChangeFlagName = 0x00040;
        const uint ChangeFlagState = 0x00080;
        const uint ChangeFlagStale = 0x00100;
        const uint ChangeFlagStatus = 0x00200;
        const uint ChangeFlagAddresses = 0x00400;
        const uint ChangeFlagRxFlowErrorFlags = 0x00800;
        const uint ChangeFlagRxFlowEarlyPacket = 0x01000;
        const uint ChangeFlagRxFlowLatePacket = 0x02000;
        const uint ChangeFlagRxFlowDroppedPacket = 0x04000;
        const uint ChangeFlagRxFlowOutOfOrderPacket = 0x08000;
        const uint ChangeFlagRxFlowMaxLatency = 0x10000;

        /// <summary>
        /// Map change flag to name.
        /// </summary>
        static Dictionary<int, string> s_changeFlagNames;

        /// <summary>
        /// Trace source.
        /// </summary>
        static TraceSource s_traceSource;

        /// <summary>
        /// Verbose trace filter.
        /// </summary>
        static string s_verboseTraceFilter;

        /// <summary>
        /// Maximum component index.
        /// </summary>
        public uint MaxComponentIndex;

        /// <summary>
        /// Handle to device
        /// </summary>
        IntPtr m_dapiResourceId;

        /// <summary>
        /// Lock for Dante API resource.
        /// </summary>
        object m_dapiResourceIdLock;

        /// <summary>
        /// Device name resolution agent.
        /// </summary>
        Devices m_devices;

        /// <summary>
        /// Interface indices in device name resolution.
        /// </summary>
        int[] m_osInterfaceIndices;

        /// <summary>
        /// Device's DNS name has been resolved in managed domain.
        /// </summary>
        bool m_resolvedInManagedDomain;

        /// <summary>
        /// Requests module.
        /// </summary>
        RequestCollection<Request> m_requests;

        /// <summary>
        /// Set of components to be updated.
        /// </summary>
        Dictionary<DeviceComponentId, uint[]> m_componentsToUpdate;

        /// <summary>
        /// Number of attempts to open the device.
        /// </summary>
        uint m_openAttemptsCount;

        /// <summary>
        /// Device state.
        /// </summary>
        DeviceState m_state;

        /// <summary>
        /// Capabilities established.
        /// </summary>
        bool m_capabilitiesEstablished;

        /// <summary>
        /// Time capabilities established;
        /// </summary>
        DateTime m_capabilitiesEstablishedTime;

        /// <summary>
        /// Device names.
        /// </summary>
        DeviceNameSet m_names;

        /// <summary>
        /// Properties common to transmit channels.
        /// </summary>
        DeviceTxProperties m_txProperties;

        /// <summary>
        /// Properties common to receive channels.
        /// </summary>
        DeviceRxProperties m_rxProperties;

        /// <summary>
        /// Is device running in unlicenced mode or not.
        /// 
        /// If state is Error, then this field may not contain a valid value.
        /// </summary>
        bool m_unlicensed;

        /// <summary>
        /// Is device in Lockdown mode or not.
        /// 
        /// If state is Error, then this field may not contain a valid value.
        /// </summary>
        bool m_inLockdown;

        /// <summary>
        /// SDP flow IDs by their SDP GUIDs.
        /// </summary>
        Dictionary<string, ushort> m_sdpFlowIdsBySdpGuid;

        /// <summary>
        /// Number of update requests for each component.
        /// </summary>
        uint[] m_updateComponentCount;

        /// <summary>
        /// Number of update requests for each component index.
        /// </summary>
        uint[,] m_updateComponentIndexCount;

        /// <summary>
        /// Number of component still stale after an update from Dapi.
        /// </summary>
        uint[] m_componentStillStaleCount;

        /// <summary>
        /// Number of component marked as stale in device object.
        /// </summary>
        uint[] m_markComponentStaleCount;

        /// <summary>
        /// Number of component index marked as stale in device object.
        /// </summary>
        uint[,] m_markComponentIndexStaleCount;

        /// <summary>
        /// Number of components that have been updated.
        /// </summary>
        uint[] m_componentUpdatedCount;

        /// <summary>
        /// Number of change flags reported.
        /// </summary>
        uint[] m_changeFlagCount;

        /// <summary>
        /// Refresh transmit channels.
        /// </summary>
        protected abstract void RefreshTxChannels();

        /// <summary>
        /// Refresh receive channels.
        /// </summary>
        protected abstract void RefreshRxChannels();

        /// <summary>
        /// Refresh transmit labels.
        /// </summary>
        protected abstract void RefreshTxLabels();

        /// <summary>
        /// Mark stale Tx channel.
        /// </summary>
        /// <param name="index"></param>
        protected abstract void TxChannelMarkStale(uint index);

        /// <summary>
        /// Mark stale Rx channel.
        /// </summary>
        /// <param name="index"></param>
        protected abstract void RxChannelMarkStale(uint index);

        /// <summary>
        /// Mark channels invalid.
        /// </summary>
        protected abstract void InvalidateAllChannels();

        /// <summary>
        /// Tracer event.
        /// </summary>
        /// <param name="level">Trace level.</param>
        /// <param name="id">Identity of event within trace level.</param>
        /// <param name="message">Message</param>
        protected abstract void TraceEvent (Enum level, int id, string message);

        /// <summary>
        /// Querying capabilities.
        /// </summary>
        protected abstract void QueryCapabilities();

        /// <summary>
        /// Update component.
        /// </summary>
        /// <param name="deviceComponentId">Component to be updated.</param>
        protected abstract void UpdateStaleComponent(DeviceComponentId deviceComponentId);



        /// <summary>
        /// Initialises the <see cref="Device"/> class.
        /// </summary>
        static Device ()
        {
            /* Change flag names, keyed by change flag values.
             */
            s_changeFlagNames = new Dictionary<int, string> ();
            s_changeFlagNames.Add ((int) ChangeFlagTxChannel, "TX Channels");
            s_changeFlagNames.Add ((int) ChangeFlagRxChannel, "RX Channels");
            s_changeFlagNames.Add ((int) ChangeFlagTxLabel, "TX Labels");
            s_changeFlagNames.Add ((int) ChangeFlagTxFlow, "TX Flows");
            s_changeFlagNames.Add ((int) ChangeFlagRxFlow, "RX Flows");
            s_changeFlagNames.Add ((int) ChangeFlagProperties, "Properties");
            s_changeFlagNames.Add ((int) ChangeFlagName, "Name");
            s_changeFlagNames.Add ((int) ChangeFlagState, "State");
            s_changeFlagNames.Add ((int) ChangeFlagStale, "Stale");
            s_changeFlagNames.Add ((int) ChangeFlagStatus, "Status");
            s_changeFlagNames.Add ((int) ChangeFlagAddresses, "Addresses");
            s_changeFlagNames.Add ((int) ChangeFlagRxFlowErrorFlags, "RX Flow Error Flags");
            s_changeFlagNames.Add ((int) ChangeFlagRxFlowEarlyPacket, "RX Flow Early Packets");
            s_changeFlagNames.Add ((int) ChangeFlagRxFlowLatePacket, "RX Flow Late Packets");
            s_changeFlagNames.Add ((int) ChangeFlagRxFlowDroppedPacket, "RX Flow Dropped Packets");
            s_changeFlagNames.Add ((int) ChangeFlagRxFlowOutOfOrderPacket, "RX Flow Out Of Order Packets");
            s_changeFlagNames.Add ((int) ChangeFlagRxFlowMaxLatency, "RX Flow Max Latency");

            // An empty filter means verbose tracing is not filtered by device name.
            s_verboseTraceFilter = string.Empty;
        }

        private string ChangeFlagsToString (int changeFlags)
        {
            bool flagPrinted = false;
            var setFlags = new StringBuilder ();

            // Names come out in the order they were added, from lowest bit to highest; for
            // example, 0x00003 gives "TX Channels, RX Channels".
            foreach (var changeFlagNamesEntry in s_changeFlagNames)
            {
                if ((changeFlagNamesEntry.Key & changeFlags) != 0)
                {
                    if (flagPrinted)
                    {
                        setFlags.Append (", ");
                    }
                    else
                    {
                        flagPrinted = true;
                    }

                    setFlags.Append (changeFlagNamesEntry.Value);
                }
            }

            if (flagPrinted)
            {
                return setFlags.ToString ();
            }
            else
            {
                // Zero, or bits without a name, give "none".
                return "none";
            }
        }

        /// <summary>
        /// Returns all open devices.
        /// </summary>
        /// <returns>All open devices.</returns>
        public static IEnumerable<Device> GetAllOpenDevices ()
        {
            return Instances.All;
        }

        /// <summary>
        /// Returns device by its Dante resource id.
        /// </summary>
        /// <param name="dapiResourceId">Dante resource id of device.</param>
        /// <returns>Device.</returns>
        public static Device GetByHandle (IntPtr dapiResourceId)
        {
            return Instances.Get(dapiResourceId);
        }

        /// <summary>
        /// Return the device's DAPI resource id.
        /// </summary>
        /// <returns>DAPI resource id.</returns>
        public IntPtr GetResourceId ()
        {
            return m_dapiResourceId;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="osInterfaceIndices">Associated network interfaces used in device resolution.</param>
        /// <param name="devices">Device name resolution agent..</param>
        protected Device (int[] osInterfaceIndices, Devices devices)
        {
            // The per-index counter arrays below are sized from this value, so changing it later
            // does not resize them, and index checks against the larger value would then go out of
            // range.
            MaxComponentIndex = 512;
            m_dapiResourceId = IntPtr.Zero;
            m_dapiResourceIdLock = new object ();
            m_devices = devices;
            m_osInterfaceIndices = osInterfaceIndices;
            m_requests = new RequestCollection<Request> ();
            m_componentsToUpdate = new Dictionary<DeviceComponentId, uint[]>();
            m_openAttemptsCount = 0;
            m_state = DeviceState.Closed;
            m_capabilitiesEstablished = false;
            m_capabilitiesEstablishedTime = TimeNotSet;
            // The name set starts with a zero handle and an empty name, so DebugName works before
            // the device is opened.
            m_names = new DeviceNameSet (IntPtr.Zero, string.Empty);
            // The Tx and Rx property objects start as null, and Close, RefreshProperties and
            // HandleChanged call them with no null check.
            m_txProperties = null;
            m_rxProperties = null;
            m_unlicensed = false;
            m_inLockdown = false;
            m_sdpFlowIdsBySdpGuid = new Dictionary<string, ushort> ();

            m_updateComponentCount = new uint[ComponentCount];
            m_updateComponentIndexCount = new uint[ComponentCount, MaxComponentIndex];
            m_componentStillStaleCount = new uint[ComponentCount];
            m_markComponentStaleCount = new uint[ComponentCount];
            m_markComponentIndexStaleCount = new uint[ComponentCount, MaxComponentIndex];
            m_componentUpdatedCount = new uint[ComponentCount];
            m_changeFlagCount = new uint[ChangeFlagTypeCount];
        }

        /// <summary>
        /// Sets up a device's trace facility.
        /// </summary>
        /// <param name="traceSource">Trace source.</param>
        protected static void SetTrace (TraceSource traceSource)
        {
            s_traceSource = traceSource;
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        /// <param name="disposing">Disposing.</param>
        protected virtual void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                lock (m_dapiResourceIdLock)
                {
                    // Close runs under this lock as well; it takes the same lock again, which C#
                    // Monitor locks allow on the same thread.
                    if (m_dapiResourceId != IntPtr.Zero)
                    {
                        // Forcibly close the device
                        //
                        Close();
                    }

                    // After Dispose, DebugName reports "invalid device" because the name set is
                    // null.
                    m_names = null;
                    m_txProperties = null;
                    m_rxProperties = null;
                    m_devices = null;
                }
            }
        }

        /// <summary>
        /// Trace source.
        /// </summary>
        internal static TraceSource Trace
        {
            get { return s_traceSource; }
        }

        /// <summary>
        /// Returns whether device is open.
        /// </summary>
        /// <value>True when device is open, false otherwise.</value>
        public bool IsOpen
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (m_dapiResourceId != System.IntPtr.Zero);
            }
        }

        /// <summary>
        /// DAPI resource handle.
        /// </summary>
        /// <value>Opaque DAPI resource handle.</value>
        public IntPtr DapiResourceId
        {
            get { return m_dapiResourceId; }
        }



        /// <summary>
        /// Is DNS name resolvable in managed domain.
        /// </summary>
        /// <value>True when DNS name is managed, false otherwise.</value>
        public bool ResolvedInManagedDomain
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_resolvedInManagedDomain; }
        }

        /// <summary>
        /// Number of attempts to open the device.
        /// </summary>
        /// <value>Number of attempts to open se device.</value>
        public uint OpenAttemptsCount
        {
            get { return m_openAttemptsCount; }
        }

        /// <summary>
        /// Whether device capabilities have been established.
        /// </summary>
        /// <value>Device capabilities has been established.</value>
        public bool CapabilitiesQueried
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_capabilitiesEstablished; }
        }

        /// <summary>
        /// Time device capabilites established.
        /// </summary>
        public DateTime CapabilitiesEstablishedTime
        {
            get { return m_capabilitiesEstablishedTime; }
        }

        /// <summary>
        /// Names by which device is known.
        /// </summary>
        /// <value>Current knowledge about device name set.</value>
        public DeviceNameSet Names
        {
            get { return m_names; }
        }

        /// <summary>
        /// Number of Rx Channels in the device.
        /// </summary>
        /// <value>Number of Rx channels, otherwise 0 if device isn't open.</value>
        public UInt16 RxChannelCount
        {
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId == IntPtr.Zero)
                    {
                        // The device is not open
                        //
                        return 0;
                    }
                }

                // The open check and the state check are separate and the second is made outside
                // the lock, so the device could close between them; a zero handle then throws
                // ObjectDisposedException rather than returning 0.
                if (m_state != DeviceState.Active)
                {
                    // The device is not active
                    //
                    return 0;
                }

                unsafe
                {
                    CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                    if (handle == null)
                    {
                        throw new ObjectDisposedException ("Routing device");
                    }
                    else
                    {
                        return CInterop.dr_dapi.dr_dapi.dr_device_num_rxchannels(handle);
                    }
                }
            }
        }

        /// <summary>
        /// Number of Tx Channels in the device.
        /// </summary>
        /// <value>Number of Tx channels, otherwise 0 if device isn't open.</value>
        public UInt16 TxChannelCount
        {
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId == IntPtr.Zero)
                    {
                        // The device is not open
                        //
                        return 0;
                    }
                }

                if (m_state != DeviceState.Active)
                {
                    // The device is not active
                    //
                    return 0;
                }

                unsafe
                {
                    CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                    if (handle == null)
                    {
                        throw new ObjectDisposedException ("Routing device");
                    }
                    else
                    {
                        return CInterop.dr_dapi.dr_dapi.dr_device_num_txchannels(handle);
                    }
                }
            }
        }

        /// <summary>
        /// Properties common to all transmit channels.
        /// </summary>
        /// <value>Common transmit channel properties.</value>
        public DeviceTxProperties TxProperties
        {
            get { return m_txProperties; }
        }

        /// <summary>
        /// Properties common to all receive channels.
        /// </summary>
        /// <value>Common receive channel properties.</value>
        public DeviceRxProperties RxProperties
        {
            get { return m_rxProperties; }
        }

        /// <summary>
        /// Is device running in unlicensed mode.
        /// </summary>
        /// <value>Whether device is unlicensed.</value>
        public bool Unlicensed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_unlicensed; }
        }

        /// <summary>
        /// Is device in lockdown mode.
        /// </summary>
        /// <value>True if device is in lockdown mode.</value>
        public bool InLockdown
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_inLockdown; }
        }

        /// <summary>
        /// Is device supports Loopback.
        /// </summary>
        /// <value>True if device supports Loopback.</value>
        public bool SupportsLoopback
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId != IntPtr.Zero)
                    {
                        unsafe
                        {
                            CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                            if (handle == null)
                            {
                                throw new ObjectDisposedException ("Routing device");
                            }
                            else
                            {
                                return (CInterop.dr_dapi.dr_dapi.dr_device_has_network_loopback(handle) == 1);
                            }
                        }
                    }
                    else
                    {
                        // The device is not open
                        //
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Is device's Loopback enabled.
        /// </summary>
        /// <value>True if device's Loopback is enabled.</value>
        public bool LoopbackIsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId != IntPtr.Zero)
                    {
                        unsafe
                        {
                            CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                            if (handle == null)
                            {
                                throw new ObjectDisposedException ("Routing device");
                            }
                            else
                            {
                                return (CInterop.dr_dapi.dr_dapi.dr_device_get_network_loopback(handle) == 1);
                            }
                        }
                    }
                    else
                    {
                        // The device is not open
                        //
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Is device supports RTP.
        /// </summary>
        /// <value>True if device supports RTP.</value>
        public bool SupportsRtp
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId != IntPtr.Zero)
                    {
                        unsafe
                        {
                            CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                            if (handle == null)
                            {
                                throw new ObjectDisposedException ("Routing device");
                            }
                            else
                            {
                                return (CInterop.dr_dapi.dr_dapi.dr_device_is_rtp_supported(handle) == 1);
                            }
                        }
                    }
                    else
                    {
                        // The device is not open
                        //
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Is device's RTP enabled.
        /// </summary>
        /// <value>True if device's RTP is enabled.</value>
        public bool RtpIsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId != IntPtr.Zero)
                    {
                        unsafe
                        {
                            CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                            if (handle == null)
                            {
                                throw new ObjectDisposedException ("Routing device");
                            }
                            else
                            {
                                return (CInterop.dr_dapi.dr_dapi.dr_device_is_rtp_enabled(handle) == 1);
                            }
                        }
                    }
                    else
                    {
                        // The device is not open
                        //
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Name of pure clocking sub-domain configured on external clock master.
        /// </summary>
        /// <value>Clock sub-domain name, otherwise empty string if there's no such name.</value>
        public string ClockSubDomainName
        {
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId != IntPtr.Zero)
                    {
                        unsafe
                        {
                            CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                            if (handle == null)
                            {
                                throw new ObjectDisposedException ("Routing device");
                            }
                            else
                            {
                                sbyte* name = CInterop.dr_dapi.dr_dapi.dr_device_get_clock_subdomain_name(handle);

                                if (name != null)
                                {
                                    // The native string is copied into a managed string; a null
                                    // native pointer gives an empty string, while a closed device
                                    // gives null.
                                    return string.Copy (new string (name));
                                }
                                else
                                {
                                    return string.Empty;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The device is not open
                        //
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Can device communicate with network.
        /// </summary>
        /// <value>True if device can communicate with network.</value>
        public bool CanCommunicate
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The handle is read without the lock; only Resolved, Querying and Active count as
                // able to communicate.
                if (m_dapiResourceId == IntPtr.Zero)
                {
                    // The device is not open
                    //
                    return false;
                }

                switch (m_state)
                {
                case DeviceState.Resolved:
                case DeviceState.Querying:
                case DeviceState.Active:
                    return true;

                default:
                    return false;
                }
            }
        }

        /// <summary>
        /// Device's current state.
        /// </summary>
        /// <value>Current device state.</value>
        public DeviceState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Number of network interfaces in the device.
        /// </summary>
        /// <value>Number of interfaces in the device, otherwise 0 if the device isn't active.</value>
        public UInt16 InterfaceCount
        {
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId == IntPtr.Zero)
                    {
                        // The device is not open
                        //
                        return 0;
                    }
                }

                if (m_state != DeviceState.Active)
                {
                    // The device is not active
                    //
                    return 0;
                }
                else
                {
                    unsafe
                    {
                        CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*) m_dapiResourceId.ToPointer();

                        if (handle == null)
                        {
                            throw new ObjectDisposedException ("Routing device");
                        }
                        else
                        {
                            return CInterop.dr_dapi.dr_dapi.dr_device_num_interfaces(handle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mark component as stale.
        /// </summary>
        /// <param name="deviceComponentId">Component to update.</param>
        /// <param name="indicesToRefresh">Indices of stale they component to update.</param>
        /// <returns>Whether stale or not.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MarkComponentAsStale (DeviceComponentId deviceComponentId, uint[] indicesToRefresh)
        {
            // Marking is refused until a capabilities query has succeeded; false is returned and
            // nothing is counted.
            if (!m_capabilitiesEstablished)
            {
                TraceEvent (TraceEventType.Warning, 0, string.Format ("MarkComponentAsStale {0}: device's capabilities have not been queried.", DebugName));
                return false;
            }

            lock (m_dapiResourceIdLock)
            {
                unsafe
                {
                    CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                    // A zero resource id gives a null handle, so a closed device also returns
                    // false here.
                    if (handle == null)
                    {
                        TraceEvent (TraceEventType.Warning, 0, string.Format ("MarkComponentAsStale {0}: device has been invalidated.", DebugName));
                        return false;
                    }
                    else
                    {
                        switch (deviceComponentId)
                        {
                        case DeviceComponentId.TxChannels:
                            // Every index is passed to TxChannelMarkStale, including indices above
                            // MaxComponentIndex that were not counted.
                            for (int i = 0; i < indicesToRefresh.Length; ++i)
                            {
                                uint index = indicesToRefresh[i];
                                if (index < MaxComponentIndex)
                                {
                                    ++m_markComponentIndexStaleCount[(uint)DeviceComponentId.TxChannels, index];
                                }
                                TxChannelMarkStale (index);
                            }
                            break;

                        case DeviceComponentId.RxChannels:
                            for (int i = 0; i < indicesToRefresh.Length; ++i)
                            {
                                uint index = indicesToRefresh[i];
                                if (index < MaxComponentIndex)
                                {
                                    ++m_markComponentIndexStaleCount[(uint)DeviceComponentId.RxChannels, index];
                                }
                                RxChannelMarkStale (index);
                            }
                            break;

                        case DeviceComponentId.TxLabels:
                        case DeviceComponentId.TxFlows:
                        case DeviceComponentId.RxFlows:
                        case DeviceComponentId.Properties:
                            // These components are only marked stale as a whole, so the index list
                            // is ignored for them.
                            MarkEntireComponentAsStale (handle, deviceComponentId);
                            break;

                        default:
                            TraceEvent (TraceEventType.Error, 0, string.Format ("MarkComponentAsStale {0}: unexpected component {1}.", DebugName, deviceComponentId));
                            break;
                        }
                    }
                }
            }

            // True is returned even for an unexpected component that was only traced.
            return true;
        }

        /// <summary>
        /// Is component known to be stale.
        /// </summary>
        /// <param name="deviceComponentId">given component of interest.</param>
        /// <returns>True if component is stale.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ComponentIsStale (DeviceComponentId deviceComponentId)
        {
            lock (m_dapiResourceIdLock)
            {
                unsafe
                {
                    CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                    if (handle == null)
                    {
                        TraceEvent (TraceEventType.Warning, 0, string.Format ("ComponentIsStale {0}: device has been invalidated.", DebugName));
                        return false;
                    }
                    else
                    {
                        return CInterop.dr_dapi.dr_dapi.dr_device_is_component_stale(handle, (CInterop.dr_dapi.dr_dapi.dr_device_component_t)deviceComponentId) == 1;
                    }
                }
            }
        }

        /// <summary>
        /// Adds component to update batch.
        /// </summary>
        /// <param name="deviceComponentId">Component to update.</param>
        /// <param name="indicesToRefresh">Indices of stale component to update.</param>
        public void AddComponentToUpdateBatch (DeviceComponentId deviceComponentId, uint[] indicesToRefresh)
        {
            TraceEvent (TraceEventType.Verbose, 0, string.Format ("AddComponentToUpdateBatch {0}: Adding component {1} to update", DebugName, deviceComponentId));

            // The component id is used straight as an array index, so it must be below
            // ComponentCount (6) or this throws.
            m_updateComponentCount[(uint)deviceComponentId]++;

            // Indices at or above MaxComponentIndex are still queued for update but are left out
            // of the per-index counters, which only have MaxComponentIndex slots.
            for (int i = 0; i < indicesToRefresh.Length; ++i)
            {
                uint index = indicesToRefresh[i];
                if (index < MaxComponentIndex)
                {
                    m_updateComponentIndexCount[(uint)deviceComponentId, index]++;
                }
            }

            lock (m_componentsToUpdate)
            {
                // Indices merge as a set union that keeps their first-seen order; for example, a
                // queued {3, 5} plus new {5, 7} becomes {3, 5, 7}.
                if (m_componentsToUpdate.ContainsKey (deviceComponentId))
                {
                    var indicesToUpdateList = new List<uint> (m_componentsToUpdate[deviceComponentId]);

                    // Only add unique index to the list of indices to update
                    for (int j = 0; j < indicesToRefresh.Length; ++j)
                    {
                        if (!indicesToUpdateList.Contains (indicesToRefresh[j]))
                        {
                            indicesToUpdateList.Add (indicesToRefresh[j]);
                        }
                    }

                    uint indicesCount = (uint) indicesToUpdateList.Count;
                    var indicesToUpdateArray = new uint[indicesCount];

                    for (uint j = 0; j < indicesCount; ++j)
                    {
                        indicesToUpdateArray[j] = indicesToUpdateList[(int)j];
                    }

                    m_componentsToUpdate[deviceComponentId] = indicesToUpdateArray;
                }
                else
                {
                    // The first batch for a component stores the caller's array itself, so a later
                    // change to that array by the caller changes the queued indices; duplicates
                    // inside that first array are kept.
                    m_componentsToUpdate[deviceComponentId] = indicesToRefresh;
                }
            }
        }


        public uint UpdateComponentCount(DeviceComponentId componentId)
        {
            return m_updateComponentCount[(uint)componentId];
        }

        public uint UpdateComponentIndexCount(DeviceComponentId componentId, uint index)
        {
            if (index < MaxComponentIndex)
            {
                return m_updateComponentIndexCount[(uint)componentId, index];
            }
            else
            {
                return 0;
            }
        }

        public uint ComponentStillStaleCount(DeviceComponentId componentId)
        {
            return m_componentStillStaleCount[(uint)componentId];
        }

        public uint MarkedComponentStaleCount(DeviceComponentId componentId)
        {
            return m_markComponentStaleCount[(uint)componentId];
        }

        public uint MarkedComponentIndexStaleCount(DeviceComponentId componentId, uint index)
        {
            if (index < MaxComponentIndex)
            {
                return m_markComponentIndexStaleCount[(uint)componentId, index];
            }
            else
            {
                return 0;
            }
        }

        public uint ComponentUpdatedCount(DeviceComponentId componentId)
        {
            return m_componentUpdatedCount[(uint)componentId];
        }

        public uint ChangeFlagCount (DeviceChangeFlag flag)
        {
            return m_changeFlagCount[(int)flag];
        }

        /// <summary>
        /// Reset all diagnostic counts.
        /// </summary>
        public void ResetDiagnosticCounts()
        {
            for (uint i = 0; i < ComponentCount; ++i)
            {
                m_updateComponentCount[i] = 0;

                for (uint j = 0; j < MaxComponentIndex; ++j)
                {
                    m_updateComponentIndexCount[i, j] = 0;
                }

                m_componentStillStaleCount[i] = 0;
                m_markComponentStaleCount[i] = 0;

                for (uint j = 0; j < MaxComponentIndex; ++j)
                {
                    m_markComponentIndexStaleCount[i, j] = 0;
                }

                m_componentUpdatedCount[i] = 0;

                // Only change-flag counters 0 to 5 are reset here, because this loop runs to
                // ComponentCount; ResetChangeFlagDiagnosticCounts clears all 17.
                m_changeFlagCount[i] = 0;
            }
        }

        /// <summary>
        /// Reset change flag diagnostic counts.
        /// </summary>
        public void ResetChangeFlagDiagnosticCounts ()
        {
            for (uint i = 0; i < ChangeFlagTypeCount; ++i)
            {
                m_changeFlagCount[i] = 0;
            }
        }

        /// <summary>
        /// Sets verbose trace filter.
        /// </summary>
        /// <param name="filter">Verbose trace filter (device name), empty for all.</param>
        public static void SetVerboseTraceFilter (string filter)
        {
            s_verboseTraceFilter = filter;
        }

        /// <summary>
        /// Gets verbose trace filter.
        /// </summary>
        /// <returns>Verbose trace filter, empty for all.</returns>
        public static string GetVerboseTraceFilter ()
        {
            return s_verboseTraceFilter;
        }

        /// <summary>
        /// Provides name of device useful for debug.
        /// </summary>
        /// <value>Name of device useful for debug.</value>
        public string DebugName
        {
            get
            {
                var names = m_names;

                if (names != null)
                {
                    return names.ProvisionalName;
                }
                else
                {
                    return "invalid device";
                }
            }
        }

        /// <summary>
        /// Collect a description of what requests are outstanding.
        /// </summary>
        /// <returns></returns>
        public string GetRequestsDiagnosticString()
        {
            return m_requests.ToString();
        }

        /// <summary>
        /// Pending request string.
        /// </summary>
        /// <value>Pending request string.</value>
        public string PendingRequestString
        {
            get { return "pending requests: " + m_requests.Count.ToString (); }
        }

        /// <summary>
        /// String describing error state error
        /// </summary>
        public unsafe string ErrorCausingErrorStateAsString
        {
            get 
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId == IntPtr.Zero)
                    {
                        // AUD_SUCCESS is reported whenever the device is closed or not in the
                        // Error state.
                        return Module1.ResultToString (Result.AUD_SUCCESS);
                    }
                }

                // SetDeviceState sets the Error state before tracing this text, so the native
                // error is read for the new state.
                if (m_state != DeviceState.Error)
                {
                    return Module1.ResultToString (Result.AUD_SUCCESS);
                }

                CInterop.dr_dapi.dr_dapi.dr_device* handle
                    = (CInterop.dr_dapi.dr_dapi.dr_device*) m_dapiResourceId.ToPointer();

                if (handle == null)
                {
                    throw new ObjectDisposedException ("Routing device");
                }

                return Module1.ResultToString ((Result) CInterop.dr_dapi.dr_dapi.dr_device_get_error_state_error(handle));
            }
        }

        /// <summary>
        /// Action taken during error.
        /// </summary>
        public unsafe string ActionDuringErrorAsString
        {
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    if (m_dapiResourceId == IntPtr.Zero)
                    {
                        return string.Empty;
                    }
                }

                if (m_state != DeviceState.Error)
                {
                    return string.Empty;
                }

                CInterop.dr_dapi.dr_dapi.dr_device* handle
                    = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                if (handle == null)
                {
                    throw new ObjectDisposedException ("Routing device");
                }

                sbyte* text = CInterop.dr_dapi.dr_dapi.dr_device_get_error_state_action (handle);

                if (text != null)
                {
                    return new string (text);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Lock object to synchronise access to requests.
        /// </summary>
        internal object GetRequestLockObject ()
        {
            // The request collection is also the lock object that DropAllRequests and
            // CancelRequest use.
            return m_requests;
        }

        internal void HandleChanged (uint changeFlags)
        {
            lock (m_dapiResourceIdLock)
            {
                // Notifications for a closed device are dropped whole, with no counting and no
                // refresh.
                if (m_dapiResourceId == IntPtr.Zero)
                {
                    return;
                }
                else
                {
                    TraceEvent (TraceEventType.Verbose, 0, string.Format ("HandleChanged {0}: {1}.", DebugName, ChangeFlagsToString ((int) changeFlags)));
                }
            }

            // Each set flag is handled on its own in a fixed order, so one notification can
            // trigger several refreshes; these run outside the resource lock.
            if ((ChangeFlagTxChannel & changeFlags) != 0)
            {
                // DeviceChangeFlag values index the counter array and must stay below
                // ChangeFlagTypeCount (17).
                m_changeFlagCount[(uint)DeviceChangeFlag.TxChannels]++;
                RefreshTxChannels();
            }

            if ((ChangeFlagRxChannel & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxChannels]++;
                RefreshRxChannels();
            }

            if ((ChangeFlagTxLabel & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.TxLabels]++;
                RefreshTxLabels();
            }

            if ((ChangeFlagTxFlow & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.TxFlows]++;
            }

            if ((ChangeFlagRxFlow & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxFlows]++;
            }

            if ((ChangeFlagProperties & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.Properties]++;
                RefreshProperties ();
            }

            if ((ChangeFlagName & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.Name]++;
                TraceEvent (TraceEventType.Information, 0, string.Format ("DR_DEVICE_CHANGE_FLAG_NAME {0}: {1}.", DebugName, ChangeFlagsToString ((int) changeFlags)));
                // The name set is refreshed on its own here; a Properties flag refreshes it too,
                // through RefreshProperties.
                m_names.Refresh();
            }

            if ((ChangeFlagState & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.State]++;
                RefreshDeviceStateFromDapi ();
            }

            if ((ChangeFlagStale & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.Stale]++;
            }

            if ((ChangeFlagStatus & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.Status]++;
                RefreshStatus ();
            }

            if ((ChangeFlagAddresses & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.Addresses]++;
            }

            if ((ChangeFlagRxFlowErrorFlags & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxFlowError]++;
                TraceEvent (TraceEventType.Information, 0, string.Format ("DR_DEVICE_CHANGE_FLAG_RXFLOW_ERROR_FLAGS {0}: {1}.", DebugName, ChangeFlagsToString ((int) changeFlags)));
            }

            if ((ChangeFlagRxFlowEarlyPacket & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxFlowEarlyPackets]++;
            }

            if ((ChangeFlagRxFlowLatePacket & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxFlowLatePackets]++;
            }

            if ((ChangeFlagRxFlowDroppedPacket & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxFlowDroppedPackets]++;
            }

            if ((ChangeFlagRxFlowOutOfOrderPacket & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxFlowOutOfOrderPackets]++;
            }

            if ((ChangeFlagRxFlowMaxLatency & changeFlags) != 0)
            {
                m_changeFlagCount[(uint)DeviceChangeFlag.RxFlowLatency]++;
                // Only the Rx properties are refreshed for a max-latency change.
                m_rxProperties.Refresh ();
            }
        }

        /// <summary>
        /// All requests.
        /// </summary>
        /// <value>All requests.</value>
        protected List<Request> AllRequests
        {
            get
            {
                return m_requests.All;
            }
        }

        /// <summary>
        /// Handle a change in the device's state.
        /// </summary>
        /// <param name="oldState">Previous device state.</param>
        /// <param name="newState">Current device state.</param>
        protected virtual void HandleStateChanged (DeviceState oldState, DeviceState newState)
        {
            TraceEvent (TraceEventType.Verbose, 0, string.Format ("'{0}': Device state is now {1}, (was {2}).", DebugName, newState, oldState));

            bool oldStateConnected, newStateConnected;

            switch (oldState)
            {
            case DeviceState.Resolved:
            case DeviceState.Querying:
            case DeviceState.Active:
                oldStateConnected = true;
                break;

            default:
                oldStateConnected = false;
                break;
            }

            switch (newState)
            {
            case DeviceState.Resolved:
            case DeviceState.Querying:
            case DeviceState.Active:
                newStateConnected = true;
                break;

            default:
                newStateConnected = false;
                break;
            }

            // HandleCanCommunicateChanged fires only when the state crosses between {Resolved,
            // Querying, Active} and any other state, the same grouping CanCommunicate uses.
            if (oldStateConnected != newStateConnected)
            {
                HandleCanCommunicateChanged ();
            }

            // Reaching Resolved starts the capabilities query, and reaching Active sends updates
            // for components that are still stale.
            if (newState == DeviceState.Resolved)
            {
                QueryCapabilities();
            }
            else if (newState == DeviceState.Active)
            {
                UpdateStaleComponents();
            }
        }

        /// <summary>
        /// Handle change in whether device can communicate via its network interfaces.
        /// </summary>
        protected virtual void HandleCanCommunicateChanged ()
        { }

        /// <summary>
        /// Do any per device cleanup.
        /// </summary>
        /// <param name="resourceId">Handle about to close.</param>
        protected virtual void HandleClosing (IntPtr resourceId)
        { }

        /// <summary>
        /// Handle change in name of device.
        /// </summary>
        /// <param name="oldName">Previous name.</param>
        protected virtual void HandleRenamed (string oldName)
        { }

        /// <summary>
        /// Retrieves all the components requiring update on device and resets the list ready for new update requests.
        /// </summary>
        /// <returns>Components that need updating.</returns>
        protected Dictionary<DeviceComponentId, uint[]> GetComponentsForUpdating()
        {
            lock (m_componentsToUpdate)
            {
                // A copy is returned and the shared set is cleared under the same lock, so indices
                // added afterwards start a new batch and are never lost or handed out twice.
                var componentsToUpdate = new Dictionary<DeviceComponentId, uint[]>();

                foreach (var key in m_componentsToUpdate.Keys)
                {
                    componentsToUpdate.Add(key,  m_componentsToUpdate[key]);
                }

                m_componentsToUpdate.Clear();

                return componentsToUpdate;
            }
        }

        /// <summary>
        /// Open device at remote end.
        /// </summary>
        protected void OpenRemote (OpenRemoteRequest request)
        {
            if (request == null)
            {
                TraceEvent (TraceEventType.Error, 0, "OpenRemote: null request");
                return;
            }

            // The overload's result is turned into a Result and always passed back to the request.
            var result = OpenRemote (request.Name, request.IsInManagedDomain);

            request.ProcessResponse ((Result) result);
        }

        /// <summary>
        /// Close device.
        /// </summary>
        protected unsafe void Close ()
        {
            if (m_dapiResourceId != IntPtr.Zero)
            {
                TraceEvent (TraceEventType.Verbose, 0, string.Format ("Close {0}", DebugName));

                // HandleClosing runs before the lock is taken and while the handle is still open,
                // so overrides can still use the resource id they are given.
                HandleClosing (m_dapiResourceId);

                lock (m_dapiResourceIdLock)
                {
                    // Requests are dropped first, while the handle is still valid, so each pending
                    // request can be cancelled with the native library before the handle is closed
                    // below.
                    DropAllRequests();

                    SetDeviceState (DeviceState.Closed);

                    InvalidateAllChannels ();

                    m_names.Invalidate ();
                    m_txProperties.Invalidate ();
                    m_rxProperties.Invalidate ();

                    m_capabilitiesEstablished = false;
                    m_capabilitiesEstablishedTime = TimeNotSet;

                    unsafe
                    {
                        // The native handle is closed, deregistered and zeroed inside the lock, so
                        // a reader holding the lock sees either a usable handle or zero, never a
                        // closed but non-zero one.
                        CInterop.dr_dapi.dr_dapi.dr_device_close ((CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer());

                        Instances.Deregister (m_dapiResourceId);

                        m_dapiResourceId = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Reopen instance of remote device.
        /// </summary>
        /// <param name="request">Request details.</param>
        protected void ReopenRemote (ReopenRemoteRequest request)
        {
            if (request == null)
            {
                TraceEvent (TraceEventType.Error, 0, "ReopenRemote: null request");
                return;
            }

            TraceEvent (TraceEventType.Verbose, 0, string.Format ("ReopenRemote {0}", DebugName));

            // The old name is read before Close, because Close invalidates the name set.
            var previousName = m_names.Name;

            lock (m_dapiResourceIdLock)
            {
                if (m_dapiResourceId != IntPtr.Zero)
                {
                    Close ();
                }

                var result = OpenRemote (request.Name, request.IsInManagedDomain);

                // HandleRenamed runs only when the reopen succeeds (result 0) and the requested
                // name differs from the name held before Close.
                if (result == 0 && !request.Name.Equals (previousName))
                {
                    HandleRenamed (previousName);
                }

                request.ProcessResponse ((Result) result);
            }
        }

        /// <summary>
        /// Cancel a request.
        /// </summary>
        /// <param id="request">Request to cancel.</param>
        /// <param id="isTimeOut">Timeout?</param>
        protected unsafe void CancelRequest (Request request, [MarshalAs(UnmanagedType.U1)] bool isTimeOut)
        {
            // Cancel the request with Dapi
            //
            TraceEvent (TraceEventType.Verbose, 0, string.Format ("CancelRequest {0}: cancelling {1}.", DebugName, request));

            lock (m_dapiResourceIdLock)
            {
                var handle
                    = (CInterop.dr_dapi.dr_dapi.dr_device*) m_dapiResourceId.ToPointer();

                // With a zero handle the native cancel is skipped, but the request is still
                // removed and answered below.
                if (handle != null)
                {
                    // Only a request the native library still reports as active is cancelled
                    // there; a native failure is traced and does not stop the local removal.
                    if (CInterop.dr_dapi.dr_dapi.dr_device_is_request_active (handle, request.Id) == 1)
                    {
                        var result = CInterop.dr_dapi.dr_dapi.dr_device_cancel_request (handle, request.Id);

                        if (result != 0)
                        {
                            var dbgResultString = Module1.ResultToString ((Result) result);
                            TraceEvent (TraceEventType.Error, 0, string.Format ("CancelRequest {0}: failed to cancel active request {1}: {2}.", DebugName, request, dbgResultString));
                        }
                    }
                }
            }

            lock (m_requests)
            {
                m_requests.Remove (request);
            }

            // The caller always gets a response, even when the handle is zero or the native cancel
            // fails: a timeout becomes AUD_ERR_TIMEDOUT and anything else becomes
            // AUD_ERR_INVALIDSTATE.
            var result2 = isTimeOut ? Result.AUD_ERR_TIMEDOUT : Result.AUD_ERR_INVALIDSTATE;
            request.ProcessResponse (result2);
        }

        private unsafe void MarkEntireComponentAsStale (CInterop.dr_dapi.dr_dapi.dr_device* handle, DeviceComponentId deviceComponentId)
        {
            // A component the native library already reports as stale is only counted, not marked
            // again.
            if (CInterop.dr_dapi.dr_dapi.dr_device_is_component_stale (handle, (CInterop.dr_dapi.dr_dapi.dr_device_component_t)deviceComponentId) != 0)
            {
                TraceEvent (TraceEventType.Verbose, 0, string.Format ("MarkEntireComponentAsStale {0}: {1} is still stale.", DebugName, deviceComponentId));
                m_componentStillStaleCount[(uint)deviceComponentId]++;
            }
            else
            {
                TraceEvent (TraceEventType.Verbose, 0, string.Format ("MarkEntireComponentAsStale {0}: marking {1} stale.", DebugName, deviceComponentId));
                m_markComponentStaleCount[(uint)deviceComponentId]++;
                CInterop.dr_dapi.dr_dapi.dr_device_mark_component_stale (handle, (CInterop.dr_dapi.dr_dapi.dr_device_component_t)deviceComponentId);
            }
        }

        private unsafe void RefreshDeviceStateFromDapi ()
        {
            lock (m_dapiResourceIdLock)
            {
                if (m_dapiResourceId == IntPtr.Zero)
                {
                    TraceEvent (TraceEventType.Error, 0, string.Format ("'{0}': Cannot get device state when closed", DebugName));
                    return;
                }
                else
                {
                    CInterop.dr_dapi.dr_dapi.dr_device* handle = (CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer();

                    if (handle == null)
                    {
                        throw new ObjectDisposedException ("Routing device");
                    }
                    else
                    {
                        SetDeviceState ((DeviceState) CInterop.dr_dapi.dr_dapi.dr_device_get_state (handle));
                    }
                }
            }
        }

        private void SetDeviceState (DeviceState deviceState)
        {
            var previousDeviceState = m_state;

            if (previousDeviceState != deviceState)
            {
                // Ignore state changes from Closed→Deleting, Closed→Error.
                if (previousDeviceState != DeviceState.Closed || (deviceState != DeviceState.Deleting && deviceState != DeviceState.Error))
                {
                    m_state = deviceState;

                    if (deviceState == DeviceState.Error)
                    {
                        TraceEvent (TraceEventType.Verbose, 0, string.Format ("'{0}': SetDeviceState in Error state: {1}, during action \"{2}\"", DebugName, ErrorCausingErrorStateAsString, ActionDuringErrorAsString));
                    }
                    else
                    {
                        TraceEvent (TraceEventType.Verbose, 0, string.Format ("'{0}': SetDeviceState now {1}.", DebugName, deviceState));
                    }

                    HandleStateChanged (previousDeviceState, deviceState);
                }
            }
        }

        private void DropAllRequests ()
        {
            List<Request> requestsToDrop;

            lock (m_requests)
            {
                // The list is taken and the collection cleared under the request lock, but the
                // requests are cancelled outside it; CancelRequest takes the same lock again to
                // remove each request.
                requestsToDrop = m_requests.All;
                m_requests.Clear ();
            }

            foreach (var request in requestsToDrop)
            {
                // Each dropped request is answered with AUD_ERR_INVALIDSTATE, because the timeout
                // flag is false here.
                CancelRequest (request, false);
            }
        }

        private unsafe void UpdateStaleComponents ()
        {
            TraceEvent (TraceEventType.Verbose, 0, string.Format ("UpdateStaleComponents {0} ({1}).", DebugName, PendingRequestString));

            uint updateComponentCount = 0;

            lock (m_dapiResourceIdLock)
            {
                for (int i = 0; i < ComponentCount; ++i)
                {
                    // Component ids 0 to ComponentCount-1 (0 to 5) are checked in order, and each
                    // stale one causes one UpdateStaleComponent call.
                    if (CInterop.dr_dapi.dr_dapi.dr_device_is_component_stale ((CInterop.dr_dapi.dr_dapi.dr_device*)m_dapiResourceId.ToPointer(), (CInterop.dr_dapi.dr_dapi.dr_device_component_t)i) != 0)
                    {
                        UpdateStaleComponent ((DeviceComponentId)i);
                        updateComponentCount++;
                    }
                }
            }

            TraceEvent (TraceEventType.Verbose, 0, string.Format ("UpdateStaleComponents {0} caused {1} requests ({2}).", DebugName, updateComponentCount, PendingRequestString));
        }

        private void RefreshProperties ()
        {
            m_names.Refresh ();
            m_txProperties.Refresh ();
            m_rxProperties.Refresh ();
        }

        private void HandleQueryCapabilitiesResult (QueryCapabilitiesRequest request)
        {
            if (request.WasSuccessful)
            {
                // The time is set only on success, so a failed query leaves both the flag and the
                // time as they were.
                m_capabilitiesEstablished = true;
                var now = DateTime.Now;
                m_capabilitiesEstablishedTime = now;
            }
        }

        /// <summary>
        /// Dispose of device facade.
        /// </summary>
        public void Dispose ()
        {
            Dispose (true);
            // Finalization is suppressed after a full dispose.
            GC.SuppressFinalize (this);
        }
    }
}
