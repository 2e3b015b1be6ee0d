using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Abstraction of a piece of hardware to which IODevices can be attached.  Provides searching capabilities (<see cref="NetworkStatus"/>, <see cref="RefreshAttachedDevices"/>) as well as advising devices of changes in network status (<see cref="NetworkStatus"/>), maintains a registry of the devices added to it in the correct state for the host.
    /// </summary>
    public abstract class DevicesHost : IHostsDevices
    {
        #region Static Properties

        /// <summary>
        /// Indicates if running in offline/design environment.
        /// </summary>
        public static  bool InOfflineSetup => !TempestUtils.ProcessUtil.IsOnAConsole && !TempestUtils.ProcessUtil.PretendOnAConsole;

        #region Tracing

        private static readonly SeverityTraceSource sm_Trace = new SeverityTraceSource($"{nameof(IODevice)}.{nameof(DevicesHost)}");
        protected static SeverityTraceSource Trace => sm_Trace;

        /// <summary>
        /// In development mode this source logs from Information upwards; otherwise it logs
        /// everything down to Verbose.
        /// </summary>
        private static readonly SeverityTraceSource sm_InfoTrace = new SeverityTraceSource($"{nameof(IODevice)}.{nameof(DevicesHost)}(Info)",
            UtilsLib.ProcessUtil.IsInDevelopmentMode ? SourceLevels.Information : SourceLevels.Verbose);

        protected static SeverityTraceSource InfoTrace => sm_InfoTrace;

        #endregion
        #endregion

        #region IHostsDevices Members

        #region Abstract

        /// <summary>
        /// Id is used to locate derived classes of T (i.e "type mismatch") when DeviceCollection locates and deserializes device setting states.
        /// </summary>
        public abstract int Id { get; }

        /// <summary>
        /// An instance of ServicesContainer which individual devices can query to discover certain common services.  Initially empty.
        /// </summary>
        public Container Services => m_ContainerOfServices;

        #region Abstract Methods

        /// <summary>
        /// Formulates a valid device name from the proposed 'device name prefix'
        /// </summary>
        public abstract string BuildDeviceName(DeviceDriverBase deviceDriver);

        #endregion

        #endregion

        #region Network Status

        /// <summary>
        /// Notifies <see cref="DevicesHost"/> when search status changes.
        /// </summary>
        public NetworkStatus NetworkStatus
        {
            get { return m_NetworkStatus; }
            protected set
            {
                // Setting the same value again raises no event.
                if (m_NetworkStatus == value) return;
                m_NetworkStatus = value;
                OnSearchStatusChanged();
            }
        }

        #endregion

        #region Attachments

        /// <summary>
        /// Whether the host accepts attached devices.  Changing it refreshes the attached devices.
        /// </summary>
        public bool AcceptsAttachments
        {
            get { return m_AcceptsAttachments; }
            set
            {
                // Only a real change triggers a refresh, so setting the same value twice does not
                // search twice.
                if (m_AcceptsAttachments == value) return;
                m_AcceptsAttachments = value;
                RefreshAttachedDevices();
            }
        }

        #endregion

        #region Supported Device Types

        /// <summary>
        /// Returns the list of <see cref="Classification"/> this Host supports.
        /// </summary>
        public virtual IEnumerable<Classification> SupportedClassifications => m_SupportedClassifications;

        /// <summary>
        /// Updates the existing list of supported classifications with the given ones.
        /// </summary>
        public void SetSupportedClassifications(IEnumerable<Classification> classifications)
        {
            // The list is replaced as a whole and the event fires once, even when the new set
            // equals the old one.
            m_SupportedClassifications.Clear();
            m_SupportedClassifications.AddRange(classifications);
            OnSupportedClassificationsChanged();
        }

        /// <summary>
        /// Adds the given type to the list of those supported by this host.
        /// </summary>
        protected void AddSupportedClassification(Classification classification)
        {
            // Duplicates are not checked, so adding the same classification twice lists it twice.
            m_SupportedClassifications.Add(classification);
            OnSupportedClassificationsChanged();
        }

        #endregion
        #endregion

        #region Instance Fields, Constructors and Properties

        /// <summary>
        /// The disposer is kept alive only by its subscription to ConflictingDevices, so it needs
        /// no field of its own. It watches only conflicting devices; auto-detected hosted devices
        /// are never disposed by it.
        /// </summary>
        protected DevicesHost()
        {
            // Automatically disposes of unused auto-detected devices when they go Offline.
            new DevicesAutoDisposer(ConflictingDevices);
        }

        /// <summary>
        /// Collection of all the attached devices that have been given to the host.  Devices are given to the host during, for example, a search.
        /// </summary>
        public DeviceCollection HostedDevices
        {
            get
            {
                return m_HostedDevices;
            }
        }

        /// <summary>
        /// Collection of all the conflicting devices that have been given to the host for installation as necessary.
        /// </summary>
        public DeviceCollection ConflictingDevices
        {
            get { return m_ConflictingDevices; }
        }

        #endregion

        #region Public and Overridable Methods

        #region Attaching Devices

        /// <summary>
        /// Called by a device to attach itself to this architecture.  I.e. attaches the device to the host.
        /// </summary>
        public bool AttachDevice(DeviceDriverBase newDevice)
        {
            Trace.TraceEvent(TraceEventType.Start, 0, "{0} AttachDevice({1})", this, newDevice);
            // The refusal returns before the Start/Stop pair is closed, so trace readers see a
            // Start with no matching Stop.
            if (!AcceptsAttachments)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "{0} AttachDevice({1}) not accepting attachments", this, newDevice);
                return false;
            }

            if (!DeviceMayBeAttached(newDevice))
            {
                InfoTrace.TraceEvent(TraceEventType.Warning, 0, "Device \"{0}\" is not permitted to be attached", newDevice);
                return false;
            }
            
            try
            {
                // If no conflict...
                if (m_HostedDevices.TestNode(newDevice, false))
                {
                    return true;
                }

                // But, if there is a conflict
                if (m_ConflictingDevices.TestNode(newDevice, true))
                {
                    InfoTrace.TraceEvent(TraceEventType.Information, 0,
                        "Attached conflicting device \"{0}\"", newDevice);
                    // Then its accepted into the conflicting devices
                    return true;
                }

                Trace.TraceEvent(TraceEventType.Error, 0, "{0} AttachDevice(\"{1}\") detected a problem attaching device", this, newDevice);
                return false;
            }
            finally
            {
                // The finally block closes the Start trace on every path past the early checks,
                // including exceptions thrown by TestNode.
                Trace.TraceEvent(TraceEventType.Stop, 0, "{0} AttachDevice({1})", this, newDevice);
            }
        }

        /// <summary>
        /// Override this to override behaviour that decides whether 'device' can be attached to 'this' host.
        /// </summary>
        protected virtual bool DeviceMayBeAttached(DeviceDriverBase device) { return true; }

        #endregion

        #region Other

        /// <summary>
        /// Returns a specific device from its index.
        /// </summary>
        public DeviceDriverBase GetDeviceAtIndex(int index)
        {
            return m_HostedDevices.GetDevice(index);
        }

        #endregion

        #region Searching (Online) and Searching (Offline)

        /// <summary>
        /// Override to invoke auto-detection routine on host.  To be called in response to user request only (as these routers auto-power-down when idle) 
        /// </summary>
        public virtual void RefreshAttachedDevices()
        {
        }

        /// <summary>
        /// Purges all attached devices.
        /// </summary>
        /// <param name="removalPolicy">Try will cause any device that is still being used to raise an exception unless forced.  Force will remove even those devices that are being used.</param>
        public void PurgeDevices(DeviceCollection.RemovalPolicy removalPolicy = DeviceCollection.RemovalPolicy.Try)
        {
            // Conflicting devices are purged before hosted ones, and each removed device is
            // disposed here by the host.
            InfoTrace.TraceEvent(TraceEventType.Verbose, 0, "{0} purging all devices (policy: {1})", this, removalPolicy);
            // Purge all the conflicting devices
            foreach (DeviceDriverBase conflicting in ConflictingDevices.UpdateReference(removalPolicy))
            {
                InfoTrace.TraceEvent(TraceEventType.Information, 0, "Purging conflicting device \"{0}\"", conflicting);
                conflicting.Dispose();
            }

            // Purge all the hosted devices
            foreach (DeviceDriverBase host in HostedDevices.UpdateReference(removalPolicy))
            {
                InfoTrace.TraceEvent(TraceEventType.Information, 0, "Purging hosted device \"{0}\"", host);
                host.Dispose();
            }

            // With the 'Try' policy some conflicting devices may remain; resolve them.
            if (removalPolicy == DeviceCollection.RemovalPolicy.Try) ResolveRemainingConflicts();
        }

        #endregion

        #endregion

        #region Private Methods

        private void ResolveRemainingConflicts()
        {
            // ToArray takes a snapshot, because accepting a conflict may change ConflictingDevices
            // during the loop.
            foreach (DeviceDriverBase conflicting in ConflictingDevices.ToArray())
            {
                using (ConflictResolver conflictResolver = new ConflictResolver(this, conflicting.IndexOnHost))
                {
                    // Any status other than the three handled ones throws and stops resolving the
                    // devices still left in the snapshot.
                    switch (conflictResolver.AcceptConflictingDevice())
                    {
                        case Conflict.Status.NoChange:
                        case Conflict.Status.Accepted:
                        case Conflict.Status.Ignored:
                            continue;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        #endregion

        #region Event Handling

        #region Supported Classifications

        public event EventHandler<DeviceClassificationsEventArgs> SupportedClassificationsChanged;

        protected void OnSupportedClassificationsChanged()
        {
            // A copied array is passed, so handlers do not see later changes to the list.
            SupportedClassificationsChanged?.Invoke(this, new DeviceClassificationsEventArgs(SupportedClassifications.ToArray()));
        }
        #endregion

        #region Network Status

        public event EventHandler NetworkStatusChanged;

        private void OnSearchStatusChanged()
        {
            NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion
        #endregion

        #region Private Fields

        private readonly List<Classification> m_SupportedClassifications = new List<Classification>();

        private NetworkStatus m_NetworkStatus;

        /// <summary>
        /// Notes whether the host accepts new devices or not
        /// </summary>
        private bool m_AcceptsAttachments;

        /// <summary>
        /// Collection of all the attached devices that are <see cref="DeviceDriverBase.IsOnline"/>
        /// </summary>
        private readonly DeviceCollection m_HostedDevices = new DeviceCollection();

        /// <summary>
        /// Collection of all the detected devices that are conflicting with devices already in the collection.
        /// </summary>
        private readonly DeviceCollection m_ConflictingDevices = new DeviceCollection();

        /// <summary>
        /// This 'container' contains services that devices may use.  I.e. it advertises those services that the device driver may depend upon.
        /// </summary>
        private readonly Container m_ContainerOfServices = new Container();
        #endregion
    }
}
