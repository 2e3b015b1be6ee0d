using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Routing;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using static PRIRORA.UtilsLib.PriroraAssert;
using Snapshot = PRIRORA.IODevice.Snapshotting.Snapshot;

namespace PRIRORA.DraneNo.IODevice
{
    /// <summary>
    ///     Base class for Dante device drivers
    /// </summary>
    public abstract class DanteDeviceDriver : DeviceDriverBase, IHostsDanteDeviceIO, IProvidesMeteredComponents, IHasNetworkInterfaces
    {
        /// <summary>
        ///     Driver ID of the device driver.  This is not necessarily the device's Dante ID.  It is unique amongst hosted
        ///     devices but can be identical between devices on different hosts.
        /// </summary>
        private string _driverId = Guid.NewGuid().ToString();

        /// <summary>
        ///     Index for this device on its host.
        /// </summary>
        private readonly ushort _indexOnHost;

        /// <summary>
        ///     Classification used to parameterise the device implementation type; may only be set once.
        /// </summary>
        private DanteDeviceClassification _cid;

        /// <summary>
        ///     Network status: whether it is an undiscovered device, offline, online etc.
        /// </summary>
        private NodeNetworkStatus _controllerStatus;

        /// <summary>Do we want to allow this device to be controlled remotely</summary>
        private bool _isControllable;

        /// <summary>
        ///     Routing device implementation
        /// </summary>
        private DanteRoutingDeviceHost _routingDeviceHost;

        /// <summary>If true, we're changing config and don't want an extra device settings changed event</summary>
        private bool _changingSettingsFromOwnConfig;

        /// <summary>Device IO collections of this driver, by sub host</summary>
        private readonly Dictionary<SubHostId, DeviceIOCollection> _deviceIoCollections =
            new Dictionary<SubHostId, DeviceIOCollection>();

        /// <summary>
        ///     Suffix of driver IDs which are stripped to their stem when looking for name clashes
        /// </summary>
        private const string OrderStringSuffix = ".Comp";
        
        /// <summary>
        ///     Network connections changed event
        /// </summary>
        private EventHandler _networkConnectionsChanged;

        /// <summary>True once the device IO drivers have been built</summary>
        private bool _deviceIODriversReady;

        /// <summary>Name applied to this driver before integration</summary>
        private string _driverName;

        /// <summary>Event indicating that the browsed state of the driver has changed</summary>
        private EventHandler _hasBeenBrowsedChanged;

        /// <summary>Properties of the device resolved during browsing</summary>
        private BrowsedDeviceProperties _browsedDeviceProperties = BrowsedDeviceProperties.None;

        /// <summary>Event indicating an attempted rename to the name of an offline device</summary>
        private EventHandler<NameClashEventArgs> _attemptedRenameToOfflineDevice;

        /// <summary>
        ///     Event indicating metered components have been updated
        /// </summary>
        private EventHandler _meteredComponentsUpdated;

        public event EventHandler MeteredComponentsUpdated
        {
            add => _meteredComponentsUpdated += value;
            remove => _meteredComponentsUpdated -= value;
        }

        /// <summary>
        ///     Constructor
        /// </summary>
        protected DanteDeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host)
        {
            Assert(host != null);
            _indexOnHost = indexOnHost;

            _routingDeviceHost = new DanteRoutingDeviceHost(this);
            _routingDeviceHost.RoutingDeviceChanged += RoutingDeviceChanged;
        }

        /// <summary>
        ///     Build the host which facilitates messaging to the controlled device
        /// </summary>
        public abstract void BuildConMonDeviceHost();

        /// <summary>
        ///     Get the messaging gateway to use within the specified environment
        /// </summary>
        protected abstract ConMonMessagingGateway GetConMonMessagingGateway(IEnvironment environment);

        /// <summary>
        ///     Converts the dante device id returned by DNT to the DeviceId presented by the driver
        /// </summary>
        /// <param name="danteDeviceId"></param>
        /// <returns></returns>
        public static string ConvertDanteDeviceIdToDriverId(DeviceId danteDeviceId)
        {
            Assert(danteDeviceId != null);
            return danteDeviceId.ToString();
        }

        #region IDevice (client facing device interface

        /// <summary>
        /// </summary>
        public override string DeviceId
        {
            get { return _driverId; }
        }

        public override string DefaultName
            => _driverName ?? base.DefaultName;

        /// <summary>
        ///     Device index on host
        /// </summary>
        public override ushort IndexOnHost
        {
            get { return _indexOnHost; }
        }

        /// <summary>
        /// </summary>
        public sealed override CommunicationsProtocol CommunicationsProtocol => DanteCommunicationsProtocol.Instance;

        #endregion

        /// <summary>
        ///     Whether this device needs to provide config data
        /// </summary>
        public virtual bool HasConfigData => BuildConfigData() != null;

        /// <summary>
        ///     Constructs the configuration data for the device, pulling current data from the device as required
        /// </summary>
        public virtual DanteDeviceConfigurationMemento BuildConfigData() => null;

        /// <summary>
        ///     Loads configuration data onto this device, pushing data to the device as required
        /// </summary>
        /// <param name="data"></param>
        public virtual void LoadConfigData(DanteDeviceConfigurationMemento data)
        {
        }

        /// <summary>
        ///     Get CID used to parameterise the device implementation type
        /// </summary>
        public DanteDeviceClassification DanteDeviceClassification
        {
            get { return _cid; }

            internal set
            {
                Assert(value != null);
                // Write-once: a second assignment throws even if it carries the same
                // classification; null is rejected by the assert.
                if (_cid != null)
                {
                    throw new InvalidOperationException(
                        "Dante device classification can not be changed subsequent to initial configuration");
                }

                _cid = value;
            }
        }

        /// <summary>
        ///     The manufacturer ID to use for artist configurations
        /// </summary>
        protected internal virtual string CompatibleManufacturerId
        {
            get
            {
                var dac = DanteDeviceClassification;
                return dac != null ? dac.ManufacturerId : string.Empty;
            }
        }

        /// <summary>
        ///     The model ID to use for artist configurations
        /// </summary>
        protected internal virtual IEnumerable<Id64> CompatibleModelIds
        {
            get
            {
                var danteDeviceClassification = DanteDeviceClassification;
                return danteDeviceClassification != null ? danteDeviceClassification.ModelIds : Enumerable.Empty<Id64>();
            }
        }

        /// <summary>
        ///     Network status: whether it is an undiscovered device, offline, online etc.
        /// </summary>
        public NodeNetworkStatus NodeNetworkStatus
        {
            get { return _controllerStatus; }

            internal set
            {
                // Setting an unchanged status is a no-op, so no redundant ConnectProject call is
                // made.
                if (_controllerStatus == value)
                {
                    return;
                }

                _controllerStatus = value;
                RefreshIsOnline();

                var raesDeviceHost = ConMonDeviceHost;
                if (raesDeviceHost != null)
                {
                    // The messaging host is told the new online state after RefreshIsOnline so
                    // that it sees the recomputed values.
                    raesDeviceHost.SetOnlineState(IsOnline, IsOnlineAmbiguous);
                }
            }
        }

        /// <summary>
        ///     Whether this device is allowed to be controlled remotely
        /// </summary>
        public bool IsAllowed
        {
            get { return _isControllable; }

            internal set
            {
                if (_isControllable == value)
                {
                    return;
                }

                _isControllable = value;
                RefreshIsOnline();

                var raesDeviceHost = ConMonDeviceHost;
                if (raesDeviceHost != null)
                {
                    raesDeviceHost.SetOnlineState(IsOnline, IsOnlineAmbiguous);
                }
            }
        }

        /// <summary>
        ///     Host which facilitates messaging to the device (or null if this device does not receive messages)
        /// </summary>
        public ConMonDeviceHost ConMonDeviceHost { get; protected set; }

        /// <summary>
        ///     Device Controller-specific messaging gateway as a convenience wrapper and so we can abstract this over
        ///     different kinds of controller
        /// </summary>
        public ConMonMessagingGateway ConMonMessagingGateway
            => Environment != null ? GetConMonMessagingGateway(Environment) : null;

        /// <summary>
        ///     Return valid channel ranges (should be localised version where possible)
        /// </summary>
        public virtual DanteChannelRanges DanteChannelRanges => DraneNo.DanteChannelRanges.All;

        /// <summary>
        /// </summary>
        public Capabilities Capabilities
        {
            get
            {
                // Throws if the classification was never set and the device has not been browsed,
                // since IsGeneric is read without a null check.
                var withDante = HasBeenBrowsed || !DanteDeviceClassification.IsGeneric;
                int inputs;
                // The providers are disposable and are disposed right after counting.
                using (IProvidesAudioChannelDrivers inputsProvider = GetInputAudioChannelDrivers())
                {
                    // Only channels whose sub domains are all connected are counted; a channel
                    // with no sub domains counts as connected because All is true on empty.
                    inputs = inputsProvider.RoutingMappedChannels.Count(
                        ch => ch.NetIO.SubDomains.OfType<PRIRORA.IONet.Domains.Component>().All(subDomain => subDomain.IsConnected));
                }

                int outputs;
                using (IProvidesAudioChannelDrivers outputsProvider = GetOutputAudioChannelDrivers())
                {
                    outputs = outputsProvider.RoutingMappedChannels.Count(
                        ch => ch.NetIO.SubDomains.OfType<PRIRORA.IONet.Domains.Component>().All(subDomain => subDomain.IsConnected));
                }

                return new Capabilities(withDante, inputs, outputs);
            }
        }

        /// <summary>
        ///     Count the number of IoPorts in the specified IoPort Collection
        /// </summary>
        /// <param name="deviceIos">deviceIos</param>
        /// <returns>Count of IoPorts</returns>
        public static int CountIo(IEnumerable<DeviceIO> deviceIos)
            => deviceIos.SelectMany(deviceIo => deviceIo.NetComponents).Count(component => component.IsConnected);

        /// <summary>
        /// Before a routing device exists this returns an empty per-network collection rather than
        /// null.
        /// </summary>
        public PerNetworkResources<DeviceConnection> NetworkConnections =>
            DanteRoutingDeviceHost.SafeAccessRoutingDevice(
                routingDevice => routingDevice.NetworkInterfacesHandler.Connections,
                new PerNetworkResources<DeviceConnection>(
                    Enumerable.Empty<KeyValuePair<NetworkId, DeviceConnection>>()));

        internal void NotifyNetworkConnectionsChanged()
        {
            RaiseNetworkConnectionsChanged();
        }

        public event EventHandler NetworkConnectionsChanged
        {
            add => _networkConnectionsChanged += value;
            remove => _networkConnectionsChanged -= value;
        }

        /// <summary>
        ///     Invoke network connections changed event
        /// </summary>
        private void RaiseNetworkConnectionsChanged()
        {
            _networkConnectionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     True once the device IO drivers have been built
        /// </summary>
        public bool DeviceIODriversReady
        {
            get { return _deviceIODriversReady; }
            private set
            {
                // One-way latch: once true it never goes back to false, and
                // HandleBuiltAndRegisteredIO runs only on the first transition.
                if (_deviceIODriversReady || !value)
                {
                    return;
                }

                _deviceIODriversReady = true;
                HandleBuiltAndRegisteredIO();
            }
        }

        /// <summary>
        ///     Find or create the sub host for <paramref name="subHostId" />; <paramref name="existed" /> indicates
        ///     whether the sub host was found (true) or newly created (false)
        /// </summary>
        private SubHost GetOrCreateSubHost(SubHostId subHostId, out bool existed)
        {
            existed = false;
            var danteWrapperEnvironment = Environment;
            if (danteWrapperEnvironment == null)
            {
                return null;
            }

            var netDevice = NetHost;
            if (netDevice == null)
            {
                return null;
            }

            var domainsManager = danteWrapperEnvironment.Services.Get<NetManager>().Domains;

            // get subHost for the audio channels
            var subHostAddress = netDevice.Address.CreateNested((ushort) subHostId);
            var subHost = domainsManager.GetDomain(subHostAddress) as SubHost;

            var subHostName = NameFromSubHostId(subHostId);

            // An existing sub host is renamed when its name differs, so a change to
            // NameFromSubHostId takes effect on rebuild.
            existed = subHost != null;
            if (existed && !subHost.Name.Equals(subHostName))
            {
                subHost.Name = subHostName;
            }

            // A new sub host is created but not registered here; registration depends on the
            // existed flag passed to AttachIO.
            return subHost ?? new SubHost(netDevice, (ushort) subHostId, subHostName);
        }

        /// <summary>
        ///     Method to derive a nice name from a subHostId value
        /// </summary>
        protected virtual string NameFromSubHostId(SubHostId subHostId) => subHostId.ToDescription();

        /// <summary>
        ///     Iterate over all IO from all device IO collections which are DanteDeviceIO
        /// </summary>
        public IEnumerable<DanteDeviceIO> DanteDeviceIO => this.SelectAllIO().OfType<DanteDeviceIO>();

        /// <summary>
        ///     DNT doesn't provide detail as to overheating state, overheating devices often come online
        ///     and then immediately offline, giving no indication as to whether they offlined normally or from
        ///     overheating; hence we default this behaviour to true, but specific device implementations can
        ///     return false to avoid operator confusion
        /// </summary>
        public virtual bool ShouldAnnounceOverheating => true;

        /// <summary>
        ///     Build the IO and register it with the host, also storing references to these objects privately
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            // The base build runs first; the sub-host builders below rely on NetHost and
            // Environment to create their sub hosts.
            base.BuildAndRegisterIO(netHost);
            BuildAudioIO();
            BuildGpiIO();
            BuildTemperatureSensorIO();
            BuildPowerSupplyIO();
            BuildFanIO();
            BuildAesIO();
            BuildDiagnosticEventPort();
            BuildAndRegisterMiscIO();
            BuildIOParameters();
            // The text file is disposed only after all IO and parameters have been built.
            ConMonDeviceHost?.Disconnect();
            // Set last so that channel mapping and compensated gain updates see every IO
            // collection built above.
            DeviceIODriversReady = true;
        }

        /// <summary>
        ///     Device IO drivers have been built, device IO has been registered, refresh control about what
        ///     things are mapped to from this device and take action as required
        /// </summary>
        protected virtual void HandleBuiltAndRegisteredIO()
        {
            RefreshRoutingDeviceChannelMapping();
            UpdateCompensatedGainParameters();
        }

        /// <summary>
        ///     Return the audio input count,
        ///     defaults to result of <see cref="DeviceSpecificationAttribute.AudioInputCount" />
        /// </summary>
        protected virtual ushort GetAudioInputCount()
        {
            return DeviceSpecificationAttribute.GetValue(this, attr => attr.AudioInputCount);
        }

        /// <summary>
        ///     Return the audio output count,
        ///     defaults to result of <see cref="DeviceSpecificationAttribute.AudioOutputCount" />
        /// </summary>
        protected virtual ushort GetAudioOutputCount()
        {
            return DeviceSpecificationAttribute.GetValue(this, attr => attr.AudioOutputCount);
        }

        /// <summary>
        ///     Build Audio DeviceIO
        /// </summary>
        private void BuildAudioIO()
        {
            // No audio sub host is created unless the device specification declares audio IO.
            if (!DeviceSpecificationAttribute.GetValue(this, attr => attr.AnyAudioIO))
            {
                return;
            }

            using (var builderAds = GetAudioDeviceIOBuilder())
            {
                builderAds.InputCount = GetAudioInputCount();
                builderAds.OutputCount = GetAudioOutputCount();
                BuildAndAttachDeviceIOCollection(SubHostId.Audio, builderAds);
            }
        }

        /// <summary>
        ///     Get an audio IO builder for this driver, defaults to a generic audio IO builder.
        /// </summary>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        protected virtual AudioDeviceIOBuilder GetAudioDeviceIOBuilder() => new GenericAudioDeviceIOBuilder();

        /// <summary>
        ///     Get a gpi IO builder for this driver, defaults to a null builder.
        /// </summary>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        protected virtual DeviceIOBuilder GetGpiChannelsBuilder() => null;
        
        /// <summary>
        ///     Build GPI IO
        /// </summary>
        private void BuildGpiIO()
        {
            if (!DeviceSpecificationAttribute.GetValue(this, attr => attr.AnyGpiIO))
            {
                return;
            }

            // The attribute can declare GPI IO while the default builder is null, in which case
            // the attach asserts.
            using (var builderGpi = GetGpiChannelsBuilder())
            {
                BuildAndAttachDeviceIOCollection(SubHostId.Gpi, builderGpi);
            }
        }

        /// <summary>
        ///     Build AES IO
        /// </summary>
        private void BuildAesIO()
        {
            if (!DeviceSpecificationAttribute.GetValue(this, attr => attr.AnyAesIO))
            {
                return;
            }

            // The default AES builder is null, so setting counts throws for a device that declares
            // AES IO without overriding GetAesChannelsBuilder.
            using (var builderAes = GetAesChannelsBuilder())
            {
                builderAes.InputCount = DeviceSpecificationAttribute.GetValue(this, attr => attr.AesInputCount);
                builderAes.OutputCount = DeviceSpecificationAttribute.GetValue(this, attr => attr.AesOutputCount);
                BuildAndAttachDeviceIOCollection(SubHostId.Aes, builderAes);
            }
        }

        /// <summary>
        ///     Get an aes IO builder for this driver, defaults to a null builder.
        /// </summary>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        protected virtual AudioDeviceIOBuilder GetAesChannelsBuilder() => null;

        /// <summary>
        ///     Build Temperature Sensor IO
        /// </summary>
        private void BuildTemperatureSensorIO()
        {
            var count = DeviceSpecificationAttribute.GetValue(this, attr => attr.TemperatureSensorCount);
            if (count == 0)
            {
                return;
            }

            using (var builderThermometer = new TemperatureSensorDriver.Builder
            {
                Count = count
            })
            {
                BuildAndAttachDeviceIOCollection(SubHostId.Temperature, builderThermometer);
            }

            // Sensors are registered with the shared monitor only after the collection has been
            // attached.
            GetDeviceIOCollection(SubHostId.Temperature).Inputs.OfType<TemperatureSensorDriver>()
                .ForEach(DiscoverTemperatureSensorDriver);
        }

        /// <summary>
        ///     Build PSU IO
        /// </summary>
        private void BuildPowerSupplyIO()
        {
            var count = DeviceSpecificationAttribute.GetValue(this, attr => attr.PsuCount);
            if (count == 0)
            {
                return;
            }

            using (var builderPsu = new PsuDriver.Builder
            {
                Count = count
            })
            {
                BuildAndAttachDeviceIOCollection(SubHostId.Psu, builderPsu);
            }

            // Parameters are built after attaching so that each driver already belongs to its sub
            // host.
            GetDeviceIOCollection(SubHostId.Psu).Inputs.OfType<PsuDriver>().ForEach(
                iosDriver => iosDriver.BuildParameters(null));
        }

        /// <summary>
        ///     Build Fan IO
        /// </summary>
        private void BuildFanIO()
        {
            var count = DeviceSpecificationAttribute.GetValue(this, attr => attr.FanCount);
            if (count == 0)
            {
                return;
            }

            using (var builderFan = new FanDriver.Builder
            {
                Count = count
            })
            {
                BuildAndAttachDeviceIOCollection(SubHostId.Fan, builderFan);
            }

            GetDeviceIOCollection(SubHostId.Fan).Inputs.OfType<FanDriver>().ForEach(
                iosDriver => iosDriver.BuildParameters(null));
        }

        /// <summary>
        ///     Build Diagnostic Events IO Port, subclasses can return null to indicate no diagnostic events
        /// </summary>
        private void BuildDiagnosticEventPort()
        {
            // A null builder means the device has no diagnostic events, so no sub host is created.
            var builder = GetDiagnosticEventsBuilder();
            if (builder == null)
            {
                return;
            }

            using (builder)
            {
                BuildAndAttachDeviceIOCollection(SubHostId.DiagnosticEvents, builder);
            }
        }

        /// <summary>
        ///     Return a builder with which to construct the diagnostic events
        /// </summary>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        protected virtual DeviceIOBuilder GetDiagnosticEventsBuilder() => null;

        // ReSharper disable once EmptyVirtualMethodBody
        /// <summary>
        ///     Build and register miscellaneous IO
        /// </summary>
        protected virtual void BuildAndRegisterMiscIO()
        {
        }

        /// <summary>
        ///     Get device IO from DeviceIOCollection
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public DeviceIOCollection GetDeviceIOCollection(SubHostId subHostId)
        {
            lock (_deviceIoCollections)
            {
                DeviceIOCollection deviceIoCollection;
                _deviceIoCollections.TryGetValue(subHostId, out deviceIoCollection);
                return deviceIoCollection;
            }
        }

        /// <summary>
        ///     Build a DeviceIOCollection, store it in _deviceIoCollections and also attach it to the device.
        /// </summary>
        /// <param name="subHostId"></param>
        /// <param name="deviceIOBuilder">deviceIOBuilder</param>
        /// <returns></returns>
        protected DeviceIOCollection BuildAndAttachDeviceIOCollection(SubHostId subHostId,
            DeviceIOBuilder deviceIOBuilder)
        {
            Assert(deviceIOBuilder != null);

            // The lock covers both creation and storage so that readers in GetDeviceIOCollection
            // and FillDeviceSettings never see a half-registered collection.
            lock (_deviceIoCollections)
            {
                bool subHostExisted;
                var subHost = GetOrCreateSubHost(subHostId, out subHostExisted);
                if (subHost == null)
                {
                    // A missing Environment or NetHost makes GetOrCreateSubHost return null, so
                    // building IO before integration always throws here.
                    throw new ApplicationException($"Failed to retrieve sub host for {subHostId} ({GetType()})");
                }

                var deviceIOCollection = new DeviceIOCollection(subHost, deviceIOBuilder);
                // The collection is registered only when the sub host was newly created; a reused
                // sub host is attached without registering it again.
                if (!AttachIO(deviceIOCollection, !subHostExisted))
                {
                    throw new ApplicationException($"Failed to attach {subHostId} to {GetType()}");
                }

                // Storing happens only after a successful attach, so a failed attach leaves any
                // earlier collection for this sub host in place; a rebuild replaces it.
                _deviceIoCollections[subHostId] = deviceIOCollection;

                return deviceIOCollection;
            }
        }

        /// <summary>
        ///     Whether the device has been browsed
        /// </summary>
        public bool HasBeenBrowsed => BrowsedDeviceProperties != BrowsedDeviceProperties.None;

        public event EventHandler HasBeenBrowsedChanged
        {
            add => _hasBeenBrowsedChanged += value;
            remove => _hasBeenBrowsedChanged -= value;
        }

        /// <summary>
        ///     Raise HasBeenBrowsedChanged event
        /// </summary>
        private void DispatchHasBeenBrowsedEvent()
        {
            _hasBeenBrowsedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Retrieve browsed device properties resolved during browsing of the device
        /// </summary>
        public BrowsedDeviceProperties BrowsedDeviceProperties => _browsedDeviceProperties;

        /// <summary>
        ///     Retrieve Dante-standard device ID
        /// </summary>
        protected internal DeviceId DanteDeviceId => BrowsedDeviceProperties.DeviceId;

        /// <summary>
        ///     Build a driver ID for the device driver
        /// </summary>
        protected virtual string BuildDeviceId(DeviceId danteDeviceId)
        {
            Assert(danteDeviceId != null);
            return ConvertDanteDeviceIdToDriverId(danteDeviceId);
        }

        public string BrowsedName => BrowsedDeviceProperties.Name;

        /// <summary>
        ///     Whether the driver and specified <paramref name="browsedDeviceProperties" /> are compatible such that <paramref name="browsedDeviceProperties" /> may be applied to this driver
        ///     Default implementation matches if browsed device manufacturer ID and model ID (if defined) are equal to the driver's
        ///     values, but subclasses may override to implement more sophisticated detection logic.
        /// </summary>
        /// <param name="browsedDeviceProperties"></param>
        /// <returns></returns>
        protected internal virtual bool IsCompatibleWithBrowsedDevice(BrowsedDeviceProperties browsedDeviceProperties)
        {
            var modelId = browsedDeviceProperties.ModelId;
            // A browsed device without a model ID never matches, even when the manufacturer ID
            // agrees.
            return modelId != null && CompatibleManufacturerId.Equals(browsedDeviceProperties.ManufacturerId) &&
                   CompatibleModelIds.Contains(modelId);
        }

        /// <summary>
        ///     Apply browsed device name and ID to this driver
        /// </summary>
        /// <param name="browsedDeviceProperties">Browsed device properties to apply</param>
        internal void ApplyLateBrowsedProperties(BrowsedDeviceProperties browsedDeviceProperties)
        {
            Assert(browsedDeviceProperties != null);
            Assert(browsedDeviceProperties != BrowsedDeviceProperties.None);
            ((TraceSource) Trace).TraceEvent(TraceEventType.Information, 0, "ApplyLateBrowsedProperties({0}) for {1}",
                browsedDeviceProperties, this);
            // Late browsing may be applied only once, and only after integration; later changes go
            // through UpdateBrowsedProperties.
            if (HasBeenBrowsed)
            {
                throw new InvalidOperationException("Driver has already applied browsing properties");
            }

            if (!IsIntegrated)
            {
                throw new InvalidOperationException(
                    "Driver is not integrated, so late browsing properties can not be applied.");
            }

            if (!IsCompatibleWithBrowsedDevice(browsedDeviceProperties))
            {
                throw new ArgumentException("Browsed properties are incompatible with the current driver",
                    "browsedDeviceProperties");
            }

            // The properties are stored before the event is raised so that handlers already see
            // HasBeenBrowsed as true.
            _browsedDeviceProperties = browsedDeviceProperties;

            DispatchHasBeenBrowsedEvent();

            // need to assign Dante device ID
            var danteDeviceId = browsedDeviceProperties.DeviceId;
            if (danteDeviceId != null)
            {
                // Applying the ID after the event means handlers still see the previous driver ID.
                AssignDanteDeviceId(danteDeviceId);
            }
        }

        /// <summary>
        ///     Update all browsed properties which are subject to change, excluding <see cref="HasBeenBrowsed" />
        /// </summary>
        /// <param name="browsedDeviceProperties"></param>
        internal void UpdateBrowsedProperties(BrowsedDeviceProperties browsedDeviceProperties)
        {
            Assert(browsedDeviceProperties != null);
            Assert(browsedDeviceProperties != BrowsedDeviceProperties.None);
            ((TraceSource) Trace).TraceEvent(TraceEventType.Information, 0, "UpdateBrowsedProperties({0}) for {1}",
                browsedDeviceProperties, this);

            if (!HasBeenBrowsed)
            {
                throw new InvalidOperationException(
                    "Driver has not already applied browsing properties, so cannot update");
            }

            if (!IsCompatibleWithBrowsedDevice(browsedDeviceProperties))
            {
                throw new ArgumentException("Browsed properties are incompatible with the current driver",
                    "browsedDeviceProperties");
            }

            // need to assign Dante device ID
            var newDeviceId = browsedDeviceProperties.DeviceId;
            // The ID is reassigned only when it actually changes, using the old properties for
            // comparison, so that comparison must come before the new properties are stored.
            if (newDeviceId != null && !newDeviceId.Equals(DanteDeviceId))
            {
                AssignDanteDeviceId(newDeviceId);
            }

            _browsedDeviceProperties = browsedDeviceProperties;
        }

        /// <summary>
        ///     Assign device ID of driver (i.e. this object) to match Dante ID
        /// </summary>
        /// <param name="danteDeviceId">Dante device ID</param>
        private void AssignDanteDeviceId(DeviceId danteDeviceId)
        {
            Assert(danteDeviceId != null);

            var driverId = BuildDeviceId(danteDeviceId);
            if (driverId == _driverId)
            {
                ((TraceSource) InfoTrace).TraceEvent(TraceEventType.Verbose, 0,
                    "Assigning {0} matching browsed Dante device ID {1}.", this, danteDeviceId);
            }
            else
            {
                ((TraceSource) InfoTrace).TraceEvent(TraceEventType.Verbose, 0,
                    "Reassigning {0} from ID {1} to browsed Dante device ID {2}.", this, _driverId, danteDeviceId);
                // The driver ID changes only when the built ID differs; the messaging host and
                // integrated ID are refreshed either way.
                _driverId = driverId;
            }

            var raesDeviceHost = ConMonDeviceHost;
            // Skipped while there is no messaging host.
            raesDeviceHost?.ApplyDeviceId(GetConMonMessagingGateway(Environment), danteDeviceId);

            UpdateIntegratedDeviceId();
        }

        /// <summary>
        ///     @copydoc _routingDeviceHost
        /// </summary>
        public DanteRoutingDeviceHost DanteRoutingDeviceHost => _routingDeviceHost;

        /// <summary>
        ///     Map device audio channels to auto-channel models
        /// </summary>
        protected bool RefreshRoutingDeviceChannelMapping()
        {
            // Returns false, without mapping anything, when there is no routing device yet.
            return _routingDeviceHost.SafeAccessRoutingDevice(routingDevice =>
                {
                    ((TraceSource) InfoTrace).TraceEvent(TraceEventType.Verbose, 0, "{0} RefreshRoutingDeviceChannelMapping", this);
                    _routingDeviceHost.AssignRoutingChannelsToChannelDrivers(routingDevice);
                    return true;
                },
                false);
        }

        /// <summary>
        ///     Get an audio channel drivers provider for all inputs.  This implementation returns a default input audio
        ///     channels provider, which simply returns all the input audio channel drivers.
        ///     Subclasses to override to provide more sophisticated business logic (e.g. filter out or remove partial channels).
        /// </summary>
        /// <returns>Audio channel drivers provider</returns>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        public virtual IProvidesAudioChannelDrivers GetInputAudioChannelDrivers() =>
            new DefaultAudioChannelDriversProvider(this, deviceIOCollection => deviceIOCollection.Inputs.OfType<DanteDeviceIO>());

        /// <summary>
        ///     Get an audio channel drivers provider for all outputs.  This implementation returns a default output audio
        ///     channels provider, which simply returns all the output audio channel drivers.
        ///     Subclasses to override to provide more sophisticated business logic (e.g. filter out or remove partial channels).
        /// </summary>
        /// <returns>Audio channel drivers provider</returns>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        public virtual IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers() =>
            new DefaultAudioChannelDriversProvider(this, deviceIOCollection => deviceIOCollection.Outputs.OfType<DanteDeviceIO>());

        /// <summary>
        ///     Inform driver consumers things have changed since the routing device changed,
        ///     so that control devices can update their presentation / state
        /// </summary>
        protected virtual void HandleRoutingDeviceChanged()
        {
            // The settings snapshot is raised first, then the sample rate is applied only when the
            // remote rate is known, and network listeners are told last.
            OnSettingsChanged(new SettingsEventArgs { Settings = Settings });
            var sampleRate = _routingDeviceHost.RemoteSampleRate;
            if (sampleRate != null)
            {
                AudioSampleRate = sampleRate.Value;
            }

            RaiseNetworkConnectionsChanged();
        }

        /// <summary>
        ///     Apply sample rate update if valid
        /// </summary>
        /// <param name="sampleRate">Sample rate</param>
        internal void ApplySampleRate(SampleRate? sampleRate)
        {
            if (sampleRate != null)
            {
                AudioSampleRate = sampleRate.Value;
            }
        }


        private void RoutingDeviceChanged(object sender, EventArgs eventArgs)
        {
            HandleRoutingDeviceChanged();
        }

        /// <summary>
        ///     Apply the name given to this driver before integration, once there is a net host
        /// </summary>
        private void ApplyDriverName()
        {
            // Without a net host the stored name is kept and applied on a later environment
            // change.
            if (NetHost == null)
            {
                return;
            }

            if (_driverName != null)
            {
                base.Name = _driverName;
            }
        }

        /// <summary>
        ///     Choose whether we are able to rename
        /// </summary>
        protected override bool MayRename(string newName)
        {
            if (_changingSettingsFromOwnConfig)
            {
                // don't allow client code to overwrite the name from config!
                return false;
            }

            // Devices whose driver ID starts with this driver's ID stem are left out of the clash
            // check, so a driver and its ".Comp" companions never block each other's names.
            var conflictingDevices = GetDevicesNamed(newName).ToArray();
            if (conflictingDevices.Length == 0)
            {
                return true;
            }

            // A clash with any online device refuses the rename; OnNameChanged is raised so
            // listeners re-read the current name and the remote device is sent the unchanged name.
            if (conflictingDevices.Any(d => d.IsOnline))
            {
                OnNameChanged();
                ((TraceSource) InfoTrace).TraceEvent(TraceEventType.Warning, 0,
                    "Cannot rename Dante device \"{0}\" to \"{1}\" as the name is already taken by an online device.",
                    Name, newName);
                return false;
            }

            // A clash only with offline devices still allows the rename; subscribers are told only
            // when one of them is of exactly the same driver type.
            var deviceLockedByEnvironment =
                conflictingDevices.Where(d => !d.IsOnline).FirstOrDefault(IsSameDriverType);

            if (deviceLockedByEnvironment != null)
            {
                OnAttemptedRenameToOfflineDevice(new NameClashEventArgs(deviceLockedByEnvironment));
            }

            return true;
        }

        /// <summary>
        ///     Apply the changed name to the remote Dante device
        /// </summary>
        protected override void OnNameChanged()
        {
            base.OnNameChanged();

            // to sync name with Dante name, device name is tried to rename Dante device name
            DanteRoutingDeviceHost.TryApplyNameToRemoteDevice(Name);
        }

        /// <summary>
        ///     Dante side name change handling
        /// </summary>
        /// <param name="oldName">Old name</param>
        /// <param name="newName">New name</param>
        internal void HandleRemoteNameChanged(string oldName, string newName)
        {
            // A remote name equal to the current one is ignored, so a local rename echoed back
            // does not trigger another rename.
            if (!string.Equals(Name, newName))
            {
                Name = newName;
            }
        }

        /// <summary>
        ///     Get all other hosted devices that have the specified name
        /// </summary>
        private IEnumerable<DanteDeviceDriver> GetDevicesNamed(string name)
        {
            Assert(name != null);
            var host = Host;
            if (host == null)
            {
                return Enumerable.Empty<DanteDeviceDriver>();
            }

            var driverIdStem = GetDriverIdStem();

            // The cast throws if the host holds any device that is not a DanteDeviceDriver.
            return host.HostedDevices.Cast<DanteDeviceDriver>()
                .Where(d => !d.DeviceId.StartsWith(driverIdStem))
                .Where(d => d.Name == name);
        }

        /// <summary>
        ///     Subscribers of this event may take action if a name change would cause a conflict with an offline
        ///     device of the same type.
        /// </summary>
        public event EventHandler<NameClashEventArgs> AttemptedRenameToOfflineDevice
        {
            add => _attemptedRenameToOfflineDevice += value;
            remove => _attemptedRenameToOfflineDevice -= value;
        }

        /// <summary>
        ///     Dispatch AttemptedRenameToOfflineDevice event to subscribers.
        /// </summary>
        /// <param name="e"></param>
        public void OnAttemptedRenameToOfflineDevice(NameClashEventArgs e)
        {
            _attemptedRenameToOfflineDevice?.Invoke(this, e);
        }

        /// <summary>
        ///     Driver can return a device parameters builder which will be used to build device parameters and attach them to
        ///     this device.
        /// </summary>
        /// <returns>Device parameters builder</returns>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        public virtual IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => null;

        /// <summary>
        ///     Return specific parameters which are subclasses of a device parameter
        /// </summary>
        /// <typeparam name="TDeviceParameter"></typeparam>
        /// <returns></returns>
        // ReSharper disable once MemberCanBeMadeStatic.Global
        public virtual IEnumerable<TDeviceParameter> GetDeviceParametersOfType<TDeviceParameter
        >() where TDeviceParameter : DeviceParameter => new List<TDeviceParameter>();

        /// <summary>
        ///     Apply browsed properties to a device which has not been integrated into an environment (i.e., before adding the device)
        /// </summary>
        /// <param name="deviceSettings"></param>
        internal void ApplyPreIntegrationBrowsedProperties(BrowsedDeviceProperties deviceSettings)
        {
            Assert(deviceSettings != null);
            Assert(deviceSettings != BrowsedDeviceProperties.None);
            // Pre-integration setters write _driverId and _driverName directly; once integrated,
            // IDs go through AssignDanteDeviceId and names through the rename path.
            if (IsIntegrated)
            {
                throw new InvalidOperationException("Device has already been integrated into an environment");
            }

            _browsedDeviceProperties = deviceSettings;

            DispatchHasBeenBrowsedEvent();

            // need to assign Dante device ID
            var danteDeviceId = deviceSettings.DeviceId;
            if (danteDeviceId != null)
            {
                // A null Dante device ID keeps the current driver ID, which may still be the GUID
                // from construction.
                _driverId = BuildDeviceId(danteDeviceId);
            }

            // The browsed name replaces any earlier pre-integration name, including a null one.
            _driverName = deviceSettings.Name;
        }

        /// <summary>
        ///     Update settings on a device which has not been integrated into an environment (i.e., before adding the device)
        ///     in a subclass-dependent way, dispatching to the superclass to take care of the superclass settings.
        /// </summary>
        /// <param name="deviceSettings"></param>
        protected internal virtual void ApplyPreIntegrationSettings(DeviceSettings deviceSettings)
        {
            Assert(deviceSettings != null);
            if (IsIntegrated)
            {
                throw new InvalidOperationException("Device has already been integrated into an environment");
            }

            var id = deviceSettings.Id;
            // A null settings ID keeps the current driver ID; the name is always overwritten, even
            // with null.
            if (id != null)
            {
                _driverId = id;
            }

            _driverName = deviceSettings.Name;
        }

        protected override void HandleEnvironmentChanged()
        {
            var danteWrapperEnvironment = Environment;
            if (danteWrapperEnvironment == null)
            {
                return;
            }

            // The messaging host is connected and the name applied before permissions and the base
            // handling run; a failure to register permissions throws and skips the base handling.
            ConnectConMonDeviceHost(danteWrapperEnvironment);
            ApplyDriverName();
            if (!new DevicePermissionsConfiguration(this).RegisterPermissions(danteWrapperEnvironment))
            {
                throw new ApplicationException($"Failed to register permissions for \"{this}\"");
            }

            base.HandleEnvironmentChanged();
        }

        /// <summary>
        ///     Connect the device messaging host to the specified environment
        /// </summary>
        private void ConnectConMonDeviceHost(IEnvironment environment)
        {
            Assert(environment != null);
            // Both calls are skipped when there is no messaging host.
            ConMonDeviceHost?.Connect(GetConMonMessagingGateway(environment), environment.Services.Get<Client>());
            ConMonDeviceHost?.SetOnlineState(IsOnline, IsOnlineAmbiguous);
        }

        /// <summary>
        ///     As defined in the superclass, update this driver's state if it is not currently online according to network
        ///     statistics
        /// </summary>
        protected override void RefreshIsOnline()
        {
            // A device that is not allowed to be controlled is reported as definitely offline,
            // never ambiguous, whatever the network status says.
            if (!IsAllowed)
            {
                IsOnline = false;
                IsOnlineAmbiguous = false;
                return;
            }
            // The nature of DNT / DD devices is that we cannot ever be certain they are online, but
            // we can be certain they are offline.
            IsOnlineAmbiguous = _controllerStatus == NodeNetworkStatus.Unknown;
            // Once online state has been initialised, an ambiguous (Unknown) status leaves
            // IsOnline at its last value rather than forcing it false; only a definite status may
            // change it.
            if (!HasIsOnlineInitialised || !IsOnlineAmbiguous)
            {
                // Both the host and this node must be online; for example, an Online node on an
                // offline host is reported offline.
                IsOnline = HostIsOnline && _controllerStatus == NodeNetworkStatus.Online;
            }
        }

        /// <summary>
        ///     Settings snapshot mechanism
        /// </summary>
        public override DeviceSettings Settings
        {
            get
            {
                return FillDeviceSettings(new DanteDeviceSettings());
            }
        }

        /// <summary>
        ///     Fill devicesettings
        /// </summary>
        /// <returns></returns>
        public override DeviceSettings FillDeviceSettings(DeviceSettings deviceSettings)
        {
            if (deviceSettings is DanteDeviceSettings settings)
            {
                // The parameters snapshot is stored even when null; the channels snapshot is
                // stored only when it holds data.
                settings.DeviceSnapshot = TakeSnapshotOfDeviceParameters();

                var channelsSnapshot = new DanteDeviceChannelsSnapshot();
                // Locked because collections may be added while IO is being built.
                lock (_deviceIoCollections)
                {
                    channelsSnapshot.AddSnapshotsOfChannels(_deviceIoCollections);
                }

                if (channelsSnapshot.HasData)
                {
                    settings.ChannelsSnapshot = channelsSnapshot;
                }

                settings.Capabilities = Capabilities;
            }

            // The base fill always runs, also for settings that are not Dante settings.
            return base.FillDeviceSettings(deviceSettings);
        }

        /// <summary>
        ///     Take a snapshot of the device parameters.  Override in each driver which implements this.
        /// </summary>
        public virtual Snapshot TakeSnapshotOfDeviceParameters() => null;

        /// <summary>
        ///     Apply device settings
        /// </summary>
        /// <param name="settingsIndex">settingsIndex</param>
        /// <param name="settings">settings</param>
        public override bool ApplySettings(int settingsIndex, object settings)
        {
            // Set before the base call so that MayRename refuses client renames while the config
            // is being applied; the finally block always clears it, even if applying throws.
            _changingSettingsFromOwnConfig = true;
            try
            {
                var retVal = base.ApplySettings(settingsIndex, settings);

                var dds = settings as DanteDeviceSettings;
                if (dds == null)
                {
                    // Settings that are not DanteDeviceSettings get only the base handling, with
                    // no device or channel snapshot applied.
                    return retVal;
                }
                // Buffering is stopped only if it was started here, so an unmatched StopBuffering
                // is never sent when there is no messaging host or the start failed.
                var bufferingStarted = ConMonDeviceHost != null &&
                                       ConMonDeviceHost.QueryConMonDevice(StartBuffering);
                try
                {
                    var deviceParametersSnapshot = dds.DeviceSnapshot;
                    if (deviceParametersSnapshot != null)
                    {
                        ApplySnapshotToDeviceParameters(deviceParametersSnapshot);
                    }

                    var channelsSnapshot = dds.ChannelsSnapshot;
                    if (channelsSnapshot != null)
                    {
                        ApplySnapshotToChannels(channelsSnapshot);
                    }
                }
                finally
                {
                    if (bufferingStarted)
                    {
                        ConMonDeviceHost?.QueryConMonDevice(StopBuffering);
                    }
                }
            }
            finally
            {
                _changingSettingsFromOwnConfig = false;
            }
            // Returns true whenever no exception escapes, even if the base ApplySettings returned
            // false; only non-Dante settings return the base result.
            return true;
        }

        /// <summary>
        ///     Apply snapshot to device parameters.  Override in each driver which implements this.
        /// </summary>
        /// <param name="snapshot"></param>
        // ReSharper disable once UnusedParameter.Global
        protected virtual void ApplySnapshotToDeviceParameters(Snapshot snapshot) => Assert(snapshot != null);

        /// <summary>
        ///     Apply channels snapshot
        /// </summary>
        /// <param name="channelsSnapshot"></param>
        protected virtual void ApplySnapshotToChannels(DanteDeviceChannelsSnapshot channelsSnapshot)
        {
            Assert(channelsSnapshot != null);
            IoDeviceSnapshottingExtensions.ApplySnapshotToChannels<SubHostId>(GetDeviceIOCollection, channelsSnapshot);
        }

        /// <summary>
        ///     Get clear all attention parameter if available.  Override in each driver which implements this.
        /// </summary>
        public virtual DeviceParameter GetClearAllAttentionDeviceParameter() => null;

        /// <summary>
        ///     Update the read only state of the compensated gain parameters
        /// </summary>
        private void UpdateCompensatedGainParameters()
        {
            // Combine all parameters
            var allParameters = new List<CompensatedGainDeviceParameter>();
            // Parameters on the device itself and on audio inputs are collected; audio outputs are
            // not included.
            allParameters.AddRange(Parameters.OfType<CompensatedGainDeviceParameter>());

            // Also the audio channel IO parameters
            var audioIo = GetDeviceIOCollection(SubHostId.Audio);
            if (audioIo != null)
            {
                // The cast throws if any audio input is not a DanteDeviceIO.
                foreach (var iosDriver in audioIo.Inputs.Cast<DanteDeviceIO>())
                {
                    allParameters.AddRange(iosDriver.DeviceParameters.OfType<CompensatedGainDeviceParameter>());
                }
            }

            // Work over it to update ReadOnly status
            allParameters.ForEach(UpdateReadOnly);
        }

        /// <summary>
        /// </summary>
        protected override void HandleIsOnlineChanged()
        {
            UpdateCompensatedGainParameters();
        }

        /// <summary>
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Collections are only dropped from the map, not disposed here.
                    _deviceIoCollections.Clear();
                    var routingDeviceHost = DanteRoutingDeviceHost;
                    if (routingDeviceHost != null)
                    {
                        routingDeviceHost.Dispose();
                        // The routing host field is nulled, so later calls that use it directly,
                        // such as RefreshRoutingDeviceChannelMapping, would throw after disposal.
                        _routingDeviceHost = null;
                    }
                    _hasBeenBrowsedChanged = null;
                    _networkConnectionsChanged = null;
                    ConMonDeviceHost?.Dispose();
                    ConMonDeviceHost = null;
                }
            }
            finally
            {
                // The base dispose always runs, even if releasing the hosts throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        ///     Driver ID without the <see cref="OrderStringSuffix" /> part, used to exclude related drivers from name clashes
        /// </summary>
        private string GetDriverIdStem()
        {
            // Example: "abc.Comp" gives stem "abc"; an ID without the suffix is its own stem.
            // Split takes everything before the first dot, so "a.b.Comp" gives "a".
            return DeviceId.EndsWith(OrderStringSuffix) ? DeviceId.Split('.')[0] : DeviceId;
        }

        /// <summary>
        ///     Metered components of this device
        /// </summary>
        public virtual IEnumerable<IMeterable> MeteredComponents => DanteDeviceIO.OfType<IMeterable>();

        /// <summary>
        ///     Inform consumers that the metered components were just updated, so that they
        ///     can update their presentation / state
        /// </summary>
        protected void OnMeteredComponentsUpdated()
        {
            _meteredComponentsUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Discover temperature sensor driver
        /// </summary>
        /// <param name="driver">Temperature sensor driver</param>
        private void DiscoverTemperatureSensorDriver(TemperatureSensorDriver driver)
        {
            driver.BuildParameters(null);
            // Parameters are built before registration so that the monitor sees a fully built
            // driver.
            TemperatureSensorMonitor.Instance.RegisterTemperatureSensorDriver(driver, this);
        }

        /// <summary>
        ///     Whether the specified driver is of the same type as this driver
        /// </summary>
        private bool IsSameDriverType(DanteDeviceDriver deviceDriver) =>
            deviceDriver.GetType() == GetType();

        /// <summary>
        ///     Start buffering messages to the monitored device
        /// </summary>
        /// <param name="device">monitored device</param>
        private bool StartBuffering(ConMonDevice device) => device.StartBuffering(this);

        /// <summary>
        ///     Stop buffering messages to the monitored device
        /// </summary>
        /// <param name="device">monitored device</param>
        private bool StopBuffering(ConMonDevice device) => device.StopBuffering(this);

        /// <summary>
        ///     Update the read only state of the specified parameter according to the online state
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private void UpdateReadOnly(CompensatedGainDeviceParameter parameter)
            => parameter.UpdateReadOnly(nameof(IsOnline), !IsOnline, true);
    }
}
