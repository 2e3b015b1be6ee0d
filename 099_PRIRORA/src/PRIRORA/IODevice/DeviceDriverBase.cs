using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;
using Host = PRIRORA.IONet.Domains.Host;
using DeviceSettings = PRIRORA.NetworkTypes.IODevice.DeviceSettings;

namespace PRIRORA.IODevice
{
    public abstract class DeviceDriverBase : HardwareObject, IHasDeviceIO
    {
        #region Construction

        protected DeviceDriverBase(IHostsDevices host)
            : base()
        {
            PriroraAssert.Assert(null != host, "host != null");
            Host = host;
        }

        /// <summary>
        /// Implement in subclass constructors to refresh things which rely on further information
        /// from the constructed subclass, such as <see cref="DefaultName"/> or
        /// <see cref="DeviceDriverBase.WasAutoDetected"/>.
        /// </summary>
        protected void FinishInit()
        {
            RefreshIsOnline();
        }

        #endregion //Construction


        #region Properties

        public abstract SeverityTraceSource Trace { get; }
        public abstract SeverityTraceSource InfoTrace { get; }
        public abstract DeviceSettings Settings { get; }
        public abstract CommunicationsProtocol CommunicationsProtocol { get; }
        
        public virtual Classification Classification
        {
            get
            {
                var attribute = this.GetAttribute<DeviceClassificationAttribute>(false);
                return null == attribute ? null : attribute.Classification;
            }
        }

        /// <summary>
        /// The simple unique identifier for this device type, devoid of serial numbers etc.
        /// </summary>
        public abstract string DeviceId { get; }

        /// <summary>
        /// Used to create <see cref="DeviceId"/> if one is not supplied.
        /// </summary>
        public virtual string DefaultDeviceId { get { return "0"; } }

        /// <summary>
        /// Simple and unique name for this instance of the device.
        /// Provided by the I/O Net <see cref="Host"/>.
        /// </summary>
        public string Name
        {
            get
            {

                Host netHost = NetHost;
                return null == netHost ? DeviceDriverBase.UnintegratedDeviceName : netHost.Name;
            }
            set
            {
                PriroraAssert.Assert(value != null, "value != null");
                if (MayRename(value))
                {
                    ApplyName(value);
                }
            }
        }

        /// <summary>
        /// If <see cref="Name"/> is set to <paramref name="name"/>, the setter will attempt to
        /// perform the name change requested. A subsequent <see cref="NameChanged"/> event does not
        /// guarantee that (e.g.) a rollback did not take place, for example if the two devices with the same name.
        /// </summary>
        public bool IsApplyingName(string name)
        {
            return null != m_newNameInProgress && m_newNameInProgress.Equals(name);
        }

        public void ClearApplyingName() {  m_newNameInProgress = null;  }

        /// <summary>
        /// Derived classes can override this method, e.g. to block a name which is in use by another
        /// device.
        /// </summary>
        protected virtual bool MayRename(string newName)
        {
            PriroraAssert.Assert(newName != null, "newName != null");
            return true;
        }


        /// <summary>
        /// If <paramref name="newName"/> is the default name token, the default name is applied.
        /// </summary>
        private void ApplyName(string newName)
        {
            // The default name token resolves to DefaultName, which depends on Host, so the
            // effective name can change when the hosting device changes.
            var isDefaultName = newName == DeviceSettings.DefaultNameToken;
            // HasCustomName is updated before the host check, so it changes even when the name
            // cannot be applied.
            HasCustomName = !isDefaultName;

            Host netHost = NetHost;
            if (null == netHost)
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "Device {0} has no host domain, so name can not be applied.", DeviceId);
                return;
            }

            var name = isDefaultName ? DefaultName : newName;
            if (name != netHost.Name)
            {
                InfoTrace.TraceEvent(TraceEventType.Information, 0,
                    "{0} is changing name to \"{1}\".", this, name);
                // The pending name is recorded only while online and only when it differs from the
                // current host name; IsApplyingName reports it until ClearApplyingName is called.
                if (IsOnline) { m_newNameInProgress = name; }
            }
            // Assigned even when unchanged, so setting the default token still refreshes
            // HasCustomName without renaming.
            netHost.Name = name;
        }

        public bool HasCustomName
        {
            get { return m_hasCustomName; }
            private set
            {
                m_hasCustomName = value;
            }
        }

        /// <summary>
        /// Returns <see langword="null"/> until integrated into an
        /// <see cref="Environment"/>.
        /// </summary>
        public Host NetHost
        {
            get { lock (m_hostLock) { return m_netHost; } }
            private set
            {
                // The NameChanged subscription is moved under the lock so the handler is never
                // attached to two hosts at once.
                lock (m_hostLock)
                {
                    if (null != m_netHost)
                    {
                        m_netHost.NameChanged -= HandleNetHostNameChanged;
                    }
                    m_netHost = value;
                    if (null != m_netHost)
                    {
                        m_netHost.NameChanged += HandleNetHostNameChanged;
                    }
                }
                // Called outside the lock so the status push and trace run without holding
                // m_hostLock.
                UpdateNetHostStatus();
            }
        }

        public SignalFlows SignalFlows
        {
            get { return m_signalFlows; }
            protected set
            {
                // The flags are compared as a whole value, so only a real change deregisters slots
                // and announces HostHasRx and HostHasTx.
                if (m_signalFlows == value) { return; }

                m_signalFlows = value;
                // Slots are deregistered before the announcement, so listeners see the registry
                // already reduced.
                HandleSignalFlowsChanged();
                AnnounceSettings(new DeviceSettings
                {
                    HostHasRx = m_signalFlows.HasFlag(SignalFlows.Rx),
                    HostHasTx = m_signalFlows.HasFlag(SignalFlows.Tx),
                });
            }
        }

        public bool IsOnline
        {
            // m_isOnline starts as null, so before the first assignment this reads false and
            // HasIsOnlineInitialised is false.
            get { return m_isOnline.HasValue && m_isOnline.Value; }
            protected set
            {
                // Comparing against the nullable field means the first assignment of false still
                // counts as a change and is announced, because null differs from false.
                if (m_isOnline == value) { return; }
                // Order matters: the network host status is pushed before subclass handlers and
                // external listeners run, so they observe a host already matching the new state.
                m_isOnline = value;
                UpdateNetHostStatus();
                HandleIsOnlineChanged();
                OnIsOnlineChanged();
                AnnounceSettings(new DeviceSettings { IsOnline = m_isOnline });
            }
        }

        public bool HasIsOnlineInitialised { get { return m_isOnline.HasValue; } }

        public bool IsOnlineAmbiguous
        {
            get { return m_isOnlineAmbiguous; }
            protected set
            {
                if (m_isOnlineAmbiguous == value) { return; }
                m_isOnlineAmbiguous = value;
            }
        }


        public virtual string DefaultName
        {
            get
            {
                IHostsDevices host = Host;
                return null == host ? UnintegratedDeviceName : host.BuildDeviceName(this);
            }
        }

        public bool WasAutoDetected
        {
            get { return m_wasAutoDetected; }
            protected internal set
            {
                if (m_wasAutoDetected == value) { return; }
                m_wasAutoDetected = value;
                AnnounceSettings(new DeviceSettings { WasAutodetected = value });
            }
        }

        public IHostsDevices Host
        {
            get { lock (m_domainLock) { return m_host; } }
            private set
            {
                bool wasDisconnected = false;
                lock (m_domainLock)
                {
                    // Returning inside the lock skips the disconnect handling when the value is
                    // unchanged.
                    if (m_host == value) { return; }

                    if (null != m_host)
                    {
                        m_host.NetworkStatusChanged -= HandleHostNetworkStatusChanged;
                    }

                    m_host = value;

                    if (null != m_host)
                    {
                        m_host.NetworkStatusChanged += HandleHostNetworkStatusChanged;
                    }
                    else
                    {
                        wasDisconnected = true;
                    }
                }

                // Online state is reset outside the lock because the IsOnline setter raises events
                // and announces settings.
                if (wasDisconnected)
                {
                    // Losing the host makes the state definite: the device is known offline, not
                    // ambiguous.
                    IsOnlineAmbiguous = false;
                    IsOnline = false;
                }
            }
        }

        public bool HostIsOnline
        {
            get
            {
                IHostsDevices host = Host;
                return null != host && NetworkStatus.Online == host.NetworkStatus;
            }
        }

        public virtual ushort IndexOnHost { get { return 0; } }

        public bool IsIntegrated
        {
            get { return null != Environment; }
        }

        protected IEnvironment Environment
        {
            get { return m_environment; }
            private set
            {
                if (m_environment == value) { return; }

                m_environment = value;
                HandleEnvironmentChanged();
            }
        }

        public DeviceParameter[] Parameters
        {
            get { lock (m_deviceParameters) { return m_deviceParameters.ToArray(); } }
        }

        /// <summary>
        /// The I/O is exposed as a collection of <see cref="DeviceIOCollection"/>s.
        /// A device will typically have only one <see cref="DeviceIOCollection"/>,
        /// even if this is for a multi-port device. E.g. for loopback, select I/Os
        /// for all ports will be present in the same collection; for loopfade,
        /// there will be two collections. This is to enable loopback I/Os to
        /// reference each other without having to publish information about
        /// which ports are in each instance of the device.
        /// </summary>
        public IEnumerable<DeviceIOCollection> DeviceIOCollections
        {
            get { lock (m_deviceIOs) { return m_deviceIOs.ToArray(); } }
        }

        public SampleRate AudioSampleRate
        {
            get { return m_audioSampleRate; }
            protected set
            {
                // Equal values return early, so the host and listeners are only told about real
                // changes.
                if (m_audioSampleRate == value) { return; }
                m_audioSampleRate = value;

                Host netHost = NetHost;
                if (null != netHost) { netHost.AudioSampleRate = m_audioSampleRate; }

                HandleSampleRateChanged();
                OnAudioSampleRateChanged();
            }
        }
        /// <summary>
        /// Enable the front panel SR indicator to show the device's sample rate even
        /// when this is offline. Should update automatically when the device comes online.
        /// </summary>
        public void ForceOfflineSampleRate(SampleRate newSampleRate)
        {
            // Has no effect while online; the sample rate then comes from the live device.
            if (!IsOnline)
            {
                AudioSampleRate = newSampleRate;
            }
        }

        #endregion //Properties


        #region Methods

        /// <summary>
        /// Refresh the <see cref="IsOnline"/> status of the device's <see cref="Host"/>.
        /// </summary>
        protected virtual void RefreshIsOnline()
        {
            IsOnlineAmbiguous = false;
            // Device online state follows the hosting device's network status, and a null host
            // counts as offline.
            IsOnline = HostIsOnline;
        }

        /// <summary>
        /// Enables I/O to be published on the network, is needed. Typically
        /// called when a device is connected, regardless of the current
        /// state of the OIO Client software.
        /// </summary>
        public virtual bool IntegrateIntoEnvironment(IEnvironment environment)
        {
            PriroraAssert.Assert(null != environment, "environment != null");
            // Integration is one-shot; a second call throws instead of registering a second net
            // host.
            if (IsIntegrated)
            {
                throw new InvalidOperationException("Device is already integrated into an environment");
            }

            // NetHost must be set before Environment, because setting Environment runs
            // HandleEnvironmentChanged, which needs NetHost to attach parameters and build I/O.
            NetHost = GetOrCreateNetHost(environment);
            // The sample rate is synced before Environment is set, so I/O built during integration
            // sees the final rate.
            SyncSampleRateWithNetHost();
            Environment = environment;

            InfoTrace.TraceEvent(TraceEventType.Verbose, 0, "Integrated \"{0}\".", this);
            return true;
        }

        private Host GetOrCreateNetHost(IEnvironment environment)
        {
            PriroraAssert.Assert(null != environment, "environment != null");

            string deviceId = DeviceId;
            var deviceID = new DeviceID(deviceId);

            var netMgr = environment.Services.Get<NetManager>();
            var domains = netMgr.Domains;

            // An empty or null DeviceId skips the lookup and always creates a new host.
            if (!string.IsNullOrEmpty(deviceId))
            {
                var hostId = netMgr.Hosts.GetHostId(deviceID);
                // A device ID already known to the registry reuses its existing host domain rather
                // than registering a duplicate.
                if (HostID.Default != hostId)
                {
                    // The as cast yields null if the registered domain is not a Host.
                    return domains.GetDomain(new Address(hostId)) as Host;
                }
            }

            // A new host starts with DefaultName, not any custom name.
            var host = new Host(DefaultName, deviceID, this.Classification);

            // Register returns a non-empty sequence when registration fails; any such entry is
            // treated as failure.
            if (domains.Register(host).Any())
            {
                throw new ApplicationException(string.Format("Failed to register device driver's I/O Net Host \"{0}\"", host));
            }

            return host;
        }

        private void SyncSampleRateWithNetHost()
        {
            Host netHost = NetHost;
            if (null == netHost) { return; }
            // AUTO on the driver defers to the host's rate; any explicit driver rate overrides the
            // host's rate.
            if (AudioSampleRate == SampleRate.AUTO)
            {
                AudioSampleRate = netHost.AudioSampleRate;
            }
            else
            {
                netHost.AudioSampleRate = AudioSampleRate;
            }
                
        }

        protected bool UpdateIntegratedDeviceId()
        {
            IEnvironment env = Environment;
            if (null == env)
            {
                return false;
            }

            var netMgr = env.Services.Get<NetManager>();

            // Reports false when not integrated, so callers can tell no registry update happened.
            return netMgr.Hosts.UpdateDeviceId(NetHost, new DeviceID(DeviceId));
        }

        protected virtual void HandleIsOnlineChanged() { }
        protected virtual void HandleSampleRateChanged() { }

        /// <summary>
        /// Runs on every Environment change, including being set to null during disposal, when
        /// nothing is built.
        /// </summary>
        protected virtual void HandleEnvironmentChanged()
        {
            Trace.TraceEvent(TraceEventType.Start, 0, "HandleEnvironmentChanged \"{0}\"", this);
            try
            {
                if (null != Environment)
                {
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "HandleEnvironmentChanged \"{0}\" building I/O", this);

                    Host netHost = NetHost;
                    if (null == netHost)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "HandleEnvironmentChanged \"{0}\" environment is non-null, but device has no host domain", this);
                        // An early return here also skips IntegratedIntoEnvironment; the finally
                        // block still logs Stop.
                        return;
                    }

                    // Parameters are attached before I/O is built, and IntegratedIntoEnvironment
                    // is raised only after both.
                    AttachAndRegisterNetParameters(netHost);
                    BuildAndRegisterIO(netHost);
                    OnIntegratedIntoEnvironment();
                }

            }
            finally
            {
                Trace.TraceEvent(TraceEventType.Stop, 0, "HandleEnvironmentChanged \"{0}\"", this);
            }
        }

        /// <summary>
        /// Builds the <see cref="DeviceParameter"/>s for this device.
        /// </summary>
        internal void BuildSettings()
        {
            BuildDeviceParameters();
        }

        /// <summary>
        /// Build the <see cref="DeviceParameter"/>s for this device.
        /// Default implementation is empty. E.g. can be used to build a
        /// settings structure for the whole device.
        /// </summary>
        protected virtual void BuildDeviceParameters() { }

        /// <summary>
        /// Build the I/O parameters for each I/O within a <see cref="DeviceIOCollection"/>.
        /// Default implementation is empty. E.g. can be used to decide how to
        /// display audio metering.
        /// </summary>
        protected virtual void BuildIOParameters() { }

        private void AttachAndRegisterNetParameters(Host netHost)
        {
            AttachDeviceParameters(netHost);
            lock (m_deviceParameters)
            {
                // Each parameter builds its net parameter first; parameters that end up with none
                // are filtered out before association.
                foreach (DeviceParameter netParameter in m_deviceParameters) 
                {
                    netParameter.BuildNetParameter();
                }
                netHost.AssociateParameters(m_deviceParameters.Select(p => p.NetParameter).WhereNotNull().ToArray());
            }
        }

        protected virtual void AttachDeviceParameters(Host netHost) { }

        protected void AttachParameter(DeviceParameter parameter)
        {
            PriroraAssert.Assert(parameter != null, "parameter != null");
            lock (m_deviceParameters)
            {
                // A parameter may be attached only once; the list has no other duplicate guard.
                PriroraAssert.Assert(! m_deviceParameters.Contains(parameter), "!m_deviceParameters.Contains(parameter)");
                m_deviceParameters.Add(parameter);
            }
        }

        protected virtual void BuildAndRegisterIO(Host netHost) { }


        /// <summary>
        /// Store a (<see langword="lock"/>ed) reference to the supplied <see cref="DeviceIOCollection"/>;
        /// provide it with a reference to NetDomainCache and get it to create its <see cref="Host"/> and
        /// its subhosts.  Determine which ports should be published according to the <see cref="SignalFlows"/>,
        /// and publish the input/output slots hosting DigitalAudio and the input/outputs themselves.
        /// </summary>
        /// <param name="deviceIOCollection">New collection of DeviceIOs, unpacked from
        /// <see cref="DeviceIOCollections"/> according to <see cref="IODeviceFactory.Create"/>.
        /// </param>
        /// <param name="registerDomains">
        /// This parameter determines whether domains are published, and can be used to construct
        /// devices links without publishing them, to determine if they are valid for a particular device.
        /// Note, does not control whether +RX/+TX NetLinks are created.
        /// </param>
        /// <returns><see langword="true"/> if the DeviceIOs' Domains were all published,
        /// <see langword="false"/> if there was an error or exception. Some or all of
        /// Domains may have been successfully published, and a side-effect of creating the
        /// DeviceIOs is that some NetworkCaches may have been published.
        /// </returns>
        protected bool AttachIO(DeviceIOCollection deviceIOCollection, bool registerDomains = true)
        {
            // A collection already stored throws ArgumentException rather than returning false.
            if (!AttachDeviceIOCollection(deviceIOCollection))
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "AttachIO \"{0}\" failed to store {1}", this, deviceIOCollection);
                return false;
            }

            // Listeners are attached even when registerDomains is false, so unpublished
            // collections still forward setting changes.
            AttachSettingListeners(deviceIOCollection);
            // A registration failure is only logged; the method still returns true once the
            // collection is stored.
            if (registerDomains && !RegisterDomains(deviceIOCollection))
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "AttachIO \"{0}\" failed to register {1} into environment", this, deviceIOCollection);
            }

            return true;
        }

        private bool AttachDeviceIOCollection(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(null != deviceIOCollection, "deviceIOCollection != null");
            
            lock (m_deviceIOs)
            {
                if (m_deviceIOs.Contains(deviceIOCollection))
                {
                    throw new ArgumentException("Collection has already been stored.", nameof(deviceIOCollection));
                }
                m_deviceIOs.Add(deviceIOCollection);
            }

            return true;
        }

        private void AttachSettingListeners(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(null != deviceIOCollection, "deviceIOCollection != null");

            foreach (DeviceIO io in Enumerables.Flatten(new IEnumerable<DeviceIO>[] { deviceIOCollection.Inputs, deviceIOCollection.Outputs }))
            {
                io.SnapshottedSettingsChanged += HandleDeviceIOSnapshottedSettingsChanged;
                io.SettingsChanged += HandleDeviceIOSettingsChanged;
            }
        }

        private void HandleDeviceIOSnapshottedSettingsChanged(object sender, EventArgs e)
        {
            OnSnapshottedSettingsChanged();
        }

        private void HandleDeviceIOSettingsChanged(object sender, SettingsEventArgs e)
        {
            // Device index is stamped onto I/O events so listeners can tell which device on the
            // host raised them.
            e.DeviceIndex = IndexOnHost;
            OnSettingsChanged(e);
        }

        private bool RegisterDomains(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(null != deviceIOCollection, "deviceIOCollection != null");
            IEnvironment environment = Environment;
            if (null == environment) { return false; }

            var netMgr = environment.Services.Get<NetManager>();
            DomainsManager domainMgr = netMgr.Domains;
            if (null == domainMgr) { return false; }

            // The sub host is always registered; input and output slots and their domains only for
            // the flows currently enabled.
            domainMgr.Register(deviceIOCollection.SubHost);

            SignalFlows signalFlows = SignalFlows;
            if (signalFlows.HasFlag(SignalFlows.Rx))
            {
                domainMgr.Register(deviceIOCollection.InputSlot);
                // Distinct prevents registering a domain twice when several I/Os share it.
                domainMgr.Register(deviceIOCollection.Inputs.SelectMany(io => io.NetDomains).Distinct().ToArray());
            }
            if (signalFlows.HasFlag(SignalFlows.Tx))
            {
                domainMgr.Register(deviceIOCollection.OutputSlot);
                domainMgr.Register(deviceIOCollection.Outputs.SelectMany(io => io.NetDomains).Distinct().ToArray());
            }

            return true;
        }

        protected virtual void HandleSignalFlowsChanged()
        {
            IEnvironment environment = Environment;
            if (null != environment)
            {
                var netMgr = environment.Services.Get<NetManager>();
                SignalFlows signalFlows = SignalFlows;
                // Only removal is handled here; re-enabling a flow does not register slots again.
                if (!signalFlows.HasFlag(SignalFlows.Tx))
                {
                    foreach (DeviceIOCollection io in DeviceIOCollections)
                    {
                        netMgr.Domains.Deregister(io.OutputSlot.Address);
                    }
                }
                if (!signalFlows.HasFlag(SignalFlows.Rx))
                {
                    foreach (DeviceIOCollection io in DeviceIOCollections)
                    {
                        netMgr.Domains.Deregister(io.InputSlot.Address);
                    }
                }
            }
        }

        private void UpdateNetHostStatus()
        {
            Host netHost = NetHost;
            if (null != netHost)
            {
                // IsOnline maps false and not-yet-initialised alike to Offline.
                NetworkStatus status = IsOnline ? NetworkStatus.Online : NetworkStatus.Offline;
                netHost.NetStatus = status;
                Trace.TraceEvent(TraceEventType.Information, 0, "\"{0}\" updated to {1}", this, status);
            }
        }

        public event EventHandler SnapshottedSettingsChanged;
        private void OnSnapshottedSettingsChanged()
        {
            EventHandler eventHandler = SnapshottedSettingsChanged;
            if (null != eventHandler) { eventHandler(this, EventArgs.Empty); }
        }

        public event EventHandler<SettingsEventArgs> SettingsChanged;
        protected virtual void OnSettingsChanged(SettingsEventArgs e)
        {
            EventHandler<SettingsEventArgs> eventHandler = SettingsChanged;
            if (null != eventHandler) { eventHandler(this, e); }
        }

        /// <summary>
        /// Announce settings for this device generically (i.e. not for a specific IO,
        /// such as host-level monitoring). <see cref="SettingsEventArgs.DeviceIndex"/>
        /// property is populated automatically.
        /// </summary>
        protected void AnnounceSettings(DeviceSettings settings)
        {
            // The cast to object forces a reference null check, avoiding any overloaded operator
            // on DeviceSettings.
            PriroraAssert.Assert(null != (object)settings, "settings != null");
            OnSettingsChanged(new SettingsEventArgs
            {
                DeviceIndex = IndexOnHost,
                Settings = settings
            });
        }

        public event EventHandler NameChanged;
        protected virtual void OnNameChanged()
        {
            EventHandler eventHandler = NameChanged;
            if (null != eventHandler) { eventHandler(this, EventArgs.Empty); }
        }

        public event EventHandler IsOnlineChanged;
        private void OnIsOnlineChanged()
        {
            EventHandler eventHandler = IsOnlineChanged;
            if (null != eventHandler) { eventHandler(this, EventArgs.Empty); }
        }

        public event EventHandler AudioSampleRateChanged;
        private void OnAudioSampleRateChanged()
        {
            EventHandler eventHandler = AudioSampleRateChanged;
            if (null != eventHandler) { eventHandler(this, EventArgs.Empty); }
        }

        private void HandleHostNetworkStatusChanged(object sender, EventArgs e)
        {
            RefreshIsOnline();
        }

        private void HandleNetHostNameChanged(object sender, NameChangedEventArgs e)
        {

            // Raised for any host rename, including ones not started through Name; the
            // announcement carries the name read back from the host.
            OnNameChanged();
            AnnounceSettings(new DeviceSettings { Name = Name });
        }

        public virtual DeviceSettings FillDeviceSettings(DeviceSettings deviceSettings)
        {
            PriroraAssert.Assert(null != (object)deviceSettings, "deviceSettings != null");
            deviceSettings.Id = DeviceId;
            deviceSettings.Classification = Classification;
            deviceSettings.Name = Name;
            deviceSettings.WasAutodetected = WasAutoDetected;
            deviceSettings.Index = IndexOnHost;
            deviceSettings.IsOnline = IsOnline;
            deviceSettings.HostHasRx = SignalFlows.HasFlag(SignalFlows.Rx);
            deviceSettings.HostHasTx = SignalFlows.HasFlag(SignalFlows.Tx);
            return deviceSettings;
        }

        /// <summary>
        /// Allow a caller to pass a settings object over the network for this module to deserialise,
        /// and apply the deserialised values.
        /// </summary>
        public virtual bool ApplySettings(int settingsIndex, object settings)
        {
            PriroraAssert.Assert(null != settings, "settings != null");

            // Check was a DeviceSettings was deserialised (extended classes should call the 
            // DeviceDriverBase implementation first)
            if (!(settings is DeviceSettings deviceSettings))
            {
                return false;
            }

            // If it was, copy values from it.
            var name = deviceSettings.Name;
            // A null name means the field was not sent, so the current name is kept.
            if (name != null) { Name = name; }
            
            return true;
        }


        public virtual bool GetFirmwareVersions(out VersionData[] versionDatas)
        {
            versionDatas = null;
            return false;
        }


        public event EventHandler<VersionListValueEventArgs> FirmwareVersionsChanged;
        protected void OnFirmwareVersionsChanged()
        {
            // When no versions are available the event is still raised, with an empty argument
            // set.
            VersionListValueEventArgs eva = GetFirmwareVersions(out var itemArray) ? (new VersionListValueEventArgs(itemArray)) : (new VersionListValueEventArgs());
            EventHandler<VersionListValueEventArgs> eventHandler = FirmwareVersionsChanged;
            eventHandler?.Invoke(this, eva);
        }

        public event EventHandler<DeviceEventArgs> IntegratedIntoEnvironment;
        private void OnIntegratedIntoEnvironment()
        {
            EventHandler<DeviceEventArgs> eventHandler = IntegratedIntoEnvironment;
            if (null != eventHandler) { eventHandler(this, new DeviceEventArgs(this)); }
        }

        public override string ToString()
        {
            string baseString = string.Format("{0} [\"{1}\"][ID:{2}]", Classification, Name, DeviceId);
            IHostsDevices host = Host;
            if (null == host)
            {
                return string.Format("{0}[{1}]", baseString, UnhostedDeviceName);
            }
			// The index is shown one-based, so IndexOnHost 0 prints as ".1".
			string hostString = string.Format("[{0}.{1}]", host, IndexOnHost + 1);
            return string.Format("{0}{1}", baseString, hostString);
        }

        public virtual string ToVerboseString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(ToString());
            foreach (DeviceIOCollection devIO in DeviceIOCollections)
            {
                builder.AppendLine(devIO.ToString());
                foreach (DeviceIO input in devIO.Inputs)
                {
                    builder.AppendLine(input.ToString());
                    foreach (DeviceParameter param in input.DeviceParameters)
                    {
                        builder.AppendLine(param.ToString());
                    }
                }
                foreach (DeviceIO output in devIO.Outputs)
                {
                    builder.AppendLine(output.ToString());
                    foreach (DeviceParameter param in output.DeviceParameters)
                    {
                        builder.AppendLine(param.ToString());
                    }
                }
            }
            return builder.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Handlers are cleared first so the state changes below raise no external
                    // events.
                    IntegratedIntoEnvironment = null;
                    NameChanged = null;
                    FirmwareVersionsChanged = null;
                    SettingsChanged = null;
                    SnapshottedSettingsChanged = null;
                    IsOnlineChanged = null;

                    Host netHost = NetHost;
                    if (null != netHost)
                    {
                        // The host is deregistered before being disposed; with no environment or
                        // manager it is only disposed.
                        Environment?.Services.Get<NetManager>()?.Domains.Deregister(netHost.Address);
                        netHost.Dispose();
                    }

                    lock (m_deviceIOs)
                    {
                        // Only the inputs and outputs are disposed; the collections stay in the
                        // list.
                        m_deviceIOs.SelectMany(devIo => devIo.Inputs).DisposeAll();
                        m_deviceIOs.SelectMany(devIo => devIo.Outputs).DisposeAll();
                    }

                    // Clearing Environment runs HandleEnvironmentChanged with null, which builds
                    // nothing; clearing Host last resets online state to offline.
                    Environment = null;
                    NetHost = null;
                    // Setting NetHost to null unhooks its NameChanged handler, and with no host
                    // the status push is skipped.
                    Host = null;
                }
            }
            finally
            {
                // The base dispose runs even if cleanup throws.
                base.Dispose(disposing);
            }
        }

        #endregion //Methods

        #region Members

        public const string UnintegratedDeviceName = "UNINTEGRATED";
        public const string UnhostedDeviceName = "UNHOSTED";

        private bool m_hasCustomName;
        private Host m_netHost;
        /// <summary>
        /// Devices start with both directions enabled.
        /// </summary>
        private SignalFlows m_signalFlows = SignalFlows.Rx | SignalFlows.Tx;
        private bool? m_isOnline;
        /// <summary>
        /// Starts as ambiguous until the first refresh or host loss settles it.
        /// </summary>
        private bool m_isOnlineAmbiguous = true;
        private IHostsDevices m_host;
        private bool m_wasAutoDetected;
        private IEnvironment m_environment;
        private SampleRate m_audioSampleRate;
        private string m_newNameInProgress;

        private readonly object m_hostLock = new object();
        private readonly object m_domainLock = new object();
        private readonly List<DeviceParameter> m_deviceParameters = new List<DeviceParameter>();
        private readonly List<DeviceIOCollection> m_deviceIOs = new List<DeviceIOCollection>();

        #endregion //Members
    }
}
