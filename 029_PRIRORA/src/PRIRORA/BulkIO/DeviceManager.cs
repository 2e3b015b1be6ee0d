using PRIRORA.IODevice;
using PRIRORA.IODevice.Memory;
using PRIRORA.IONet;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.BulkIO;

namespace PRIRORA.BulkIO
{
    /// <summary>
    /// Shared creation policy plus the static instance set in the constructor make this a
    /// process-wide singleton. Instance asserts if it is read before MEF has composed it.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class DeviceManager
    {
        /// <summary>
        /// For external access, set by constructor, so composition of this instance must happen
        /// before any access to Instance.
        /// </summary>
        static DeviceManager instance;

        /// <summary>
        /// Exposes all dependencies needed to create devices.
        /// </summary>
        readonly IEnvironment environment;

        static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("IODevice.DeviceManager", SourceLevels.Information);

        [ImportingConstructor]
        DeviceManager([Import] IEnvironment environment)
        {
            this.environment = environment;
            // The constructor subscribes to both registries' static events and never unsubscribes,
            // so this object stays alive for as long as those registries do.
            DeviceFactoryRegistry.Instance.SupportedClassificationsChanged += OnSupportedClassificationsChanged;
            MadiPortRangeDrivers.MadiPortRangeDriverRegistered += OnMadiPortRangeDriverRegistered;
            DeviceManager.instance = this;
        }

        /// <summary>
        /// The default grouping ID used for all remote devices.
        /// </summary>
        public static readonly GroupingID DefaultGroupingId = new GroupingID("Remote");

        DomainsManager DomainsManager
        {
            get { return CoreComponentsImporter.DomainsManager; }
        }

        /// <summary>
        /// The instance of this class, composed by MEF.
        /// </summary>
        public static DeviceManager Instance
        {
            get
            {
                PriroraAssert.Assert(DeviceManager.instance != null, "DeviceManager has not been composed yet.");
                return DeviceManager.instance;
            }
        }

        /// <summary>
        /// Provides the DeviceDriverBase object for each hosted device.
        /// It is a concatanation of the device enumerations of multiple drivers,
        /// and it may include devices not connected, so do not assume that
        /// each device is communicating.
        /// </summary>
        public IEnumerable<DeviceDriverBase> AllDeviceDrivers
        {
            get
            {
                // Only ports driven by MainDspCorePrimaryMadiPortDriver contribute devices. Other
                // port types are skipped without any message.
                return this.MadiPortRangeDrivers.AllRegisteredMadiPortRangeDrivers
                    .SelectMany(rangeDriver => rangeDriver.PrimaryMadiPortDrivers)
                    .OfType<MainDspCorePrimaryMadiPortDriver>()
                    .SelectMany(portDriver => portDriver.DevicesHost.HostedDevices);
            }
        }

        public MadiPortRangeDriversRegistry MadiPortRangeDrivers
        {
            get { return MadiPortRangeDriversRegistry.Instance; }
        }

        /// <summary>
        /// The dependency object managing internal registered objects upon device integration.
        /// </summary>
        public IEnvironment Environment
        {
            get { return environment; }
        }

        /// <summary>
        /// Loads a device that was described remotely. Returns false when the port cannot take
        /// attachments or the builder produces nothing. An index with no port throws instead, from
        /// GetDevicesHost.
        /// </summary>
        public bool LoadDevice(DeviceSettings deviceSettings, int globalPortIndex)
        {
            PriroraAssert.Assert(deviceSettings != null && deviceSettings.Classification != null,
                "deviceSettings != null && deviceSettings.Classification != null");
            DevicesHost devicesHost = GetAttachableDevicesHost(globalPortIndex);
            if (devicesHost == null)
            {
                // Only LoadDevice traces a missing host. The ForceDevice overloads return false
                // without a message.
                Tracer.TraceEvent(TraceEventType.Warning, 0, "{0} LoadDevice(\"{1}\" on {2}): no host at index", this,
                    deviceSettings, globalPortIndex);
                return false;
            }
            DeviceDriverBase deviceDriverBase =
                 new DeviceBuilder(devicesHost).GetOrBuildDevice(deviceSettings,
                    DeviceFactoryRegistry.Instance, DeviceOrigin.Loaded);
            return deviceDriverBase != null;
        }

        /// <summary>
        /// Synchronously forces a device to be added or updated at the specified location.
        /// The overload with an indexOnHost parameter should ordinarily be used.
        /// </summary>
        /// <param name="deviceSettings">Information about the device.</param>
        /// <param name="globalPortIndex">The index of the port to which this device is attached.</param>
        /// <returns>True if the device driver was correctly added or updated.</returns>
        public bool ForceDevice(DeviceSettings deviceSettings, int globalPortIndex)
        {
            PriroraAssert.Assert(deviceSettings != null && deviceSettings.Classification != null,
                "deviceSettings != null && deviceSettings.Classification != null");
            DevicesHost devicesHost = GetAttachableDevicesHost(globalPortIndex);
            if (devicesHost == null)
            {
                return false;
            }
            // Differs from LoadDevice only in marking the device with DeviceOrigin.Forced.
            DeviceDriverBase deviceDriverBase =
                 new DeviceBuilder(devicesHost).GetOrBuildDevice(deviceSettings,
                    DeviceFactoryRegistry.Instance, DeviceOrigin.Forced);
            return deviceDriverBase != null;
        }


        /// <summary>
        /// Uses the first registered factory whose classifications include deviceType. If several
        /// factories list the same type, registry order decides which one is used.
        /// </summary>
        public bool ForceDevice(Type deviceType, int globalPortIndex, int indexOnHost = 0)
        {
            PriroraAssert.Assert(deviceType != null, "deviceType != null");
            DevicesHost devicesHost = GetAttachableDevicesHost(globalPortIndex);
            if (devicesHost == null)
            {
                return false;
            }
            ICreatesDeviceDrivers deviceDriverFactory =
                DeviceFactoryRegistry.Instance.Factories.FirstOrDefault(factory =>
                    factory.SupportedClassifications.Values.Contains(deviceType));
            if (deviceDriverFactory == null)
            {
                throw new ArgumentException("No registered factory associated with device driver type", "deviceType");
            }

            DeviceDriverBase deviceDriverBase =
                new DeviceBuilder(devicesHost).GetOrBuildDevice((ushort) indexOnHost, deviceDriverFactory, deviceType,
                    DeviceOrigin.Forced);
            return deviceDriverBase != null;
        }

        /// <summary>
        /// Each newly registered range gets the memory-activity callback, the current supported
        /// classifications and an AddedDevice subscription on each main port. A range registered
        /// twice would be subscribed twice.
        /// </summary>
        void OnMadiPortRangeDriverRegistered(object sender, MadiPortRangeDriverEventArgs eventArgs)
        {
            foreach (MainDspCorePrimaryMadiPortDriver mainPortDriver in eventArgs.MadiPortRangeDriver
                .PrimaryMadiPortDrivers.OfType<MainDspCorePrimaryMadiPortDriver>())
            {
                mainPortDriver.HandleUnaccountedActivityInMemory = HandleUnaccountedActivityInMemory;
                BulkIODevicesHost devicesHost = mainPortDriver.DevicesHost;
                devicesHost.SetSupportedClassifications(DeviceFactoryRegistry.Instance.SupportedClassifications);
                //List of Hosted Devices
                devicesHost.HostedDevices.AddedDevice += OnAddedDevice;
            }
        }

        /// <summary>
        /// Pushes changed classifications to hosts that already exist. Ranges registered later get
        /// them through OnMadiPortRangeDriverRegistered.
        /// </summary>
        void OnSupportedClassificationsChanged(object sender, ClassificationsValueEventArgs eventArgs)
        {
            foreach (MainDspCorePrimaryMadiPortDriver mainPortDriver in MadiPortRangeDrivers.AllRegisteredMadiPortRangeDrivers
                .SelectMany(rangeDriver => rangeDriver.PrimaryMadiPortDrivers)
                .OfType
                    <MainDspCorePrimaryMadiPortDriver>())
            {
                mainPortDriver.DevicesHost.SetSupportedClassifications(eventArgs.Classifications);
            }
        }

        /// <summary>
        /// Called by a port driver when its memory shows activity that no known device accounts
        /// for. Returns true only if a detector recognised the data and a device was built at
        /// indexOnHost.
        /// </summary>
        bool HandleUnaccountedActivityInMemory(MainDspCorePrimaryMadiPortDriver madiPortDriver, int indexOnHost, uint[] memory,
            uint memoryOffset)
        {
            if (madiPortDriver == null)
            {
                throw new ArgumentNullException("madiPortDriver");
            }
            if (memory == null)
            {
                throw new ArgumentException("memory");
            }
            DetectedDeviceBuilder detectedDeviceBuilder =
                new DetectedDeviceBuilder(madiPortDriver.DevicesHost, memory) {MemoryOffset = memoryOffset};
            DeviceDriverBase deviceDriverBase =
                detectedDeviceBuilder.DetectAndBuildDevice(DeviceDetectorRegistry.Instance.Detectors, indexOnHost);
            return deviceDriverBase != null;
        }

        DevicesHost GetDevicesHost(int globalPortIndex)
        {
            // The port driver for a global index comes from GetPortByGlobalIndex. A null result means the
            // index has no port and throws, while a port that cannot host devices just returns
            // null.
            MadiPortDriver madiPortDriver = MadiPortRangeDrivers.GetPortByGlobalIndex(globalPortIndex);
            if (madiPortDriver == null)
            {
                throw new ArgumentOutOfRangeException("globalPortIndex", "No port associated with index");
            }
            var deviceDriver = madiPortDriver as MainDspCorePrimaryMadiPortDriver;
            if (deviceDriver == null)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0,
                    "Requested port does not support I/O devices");
                return null;
            }
            BulkIODevicesHost devicesHost = deviceDriver.DevicesHost;
            PriroraAssert.Assert(devicesHost != null, "devicesHost != null");
            return devicesHost;
        }

        DevicesHost GetAttachableDevicesHost(int globalPortIndex)
        {
            DevicesHost devicesHost = GetDevicesHost(globalPortIndex);
            // A port that cannot host devices and a host that refuses attachments are handled the
            // same way: both give null.
            if ((devicesHost == null) || !devicesHost.AcceptsAttachments)
            {
                return null;
            }
            return devicesHost;
        }

        void IntegrateHostedDeviceIntoEnvironment(DeviceDriverBase device)
        {
            PriroraAssert.Assert(device != null, "device != null");
            // The outer try only guarantees that the Stop trace matches the Start trace on every
            // path, including the early returns in the catch.
            try
            {
                Tracer.TraceEvent(TraceEventType.Start, 0, "IntegrateHostedDeviceIntoEnvironment(\"{0}\")", device);
                try
                {
                    device.IntegrateIntoEnvironment(Environment);
                }
                catch (Exception ex)
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, "Failed to integrate \"{0}\" into \"{1}\" because: {2}",
                        device, Environment, ex.Message);
                    // On failure, the device is taken off its host so a half-integrated device
                    // does not stay listed. It is disposed only when the collection reports the
                    // removal went through with Result.Success.
                    var hosting = device.Host as DevicesHost;
                    if (hosting == null)
                    {
                        return;
                    }
                    if (hosting.HostedDevices.Remove(device, DeviceCollection.RemovalPolicy.Try) == DeviceCollection.Result.Success)
                    {
                        device.Dispose();
                    }
                    return;
                }
                // Group assignment happens only after integration succeeds, because it needs
                // device.NetHost.Address.
                AssignToDefaultGroup(device);
                Tracer.TraceEvent(TraceEventType.Information, 0, "Integrated \"{0}\"", device);
            }
            finally
            {
                Tracer.TraceEvent(TraceEventType.Stop, 0, "IntegrateHostedDeviceIntoEnvironment(\"{0}\")", device);
            }
        }

        void AssignToDefaultGroup(DeviceDriverBase device)
        {
            PriroraAssert.Assert(device != null, "device != null");
            DomainsManager.AssignToGroup(device.NetHost.Address, DeviceManager.DefaultGroupingId);
        }

        /// <summary>
        /// Removes a device at the specified index.
        /// </summary>
        /// <param name="globalPortIndex">The index of the port to which this device is attached.</param>
        /// <param name="indexOnHost">The index of the device to remove.</param>
        /// <param name="policy">If Force, the device will always be cleared even if clearing it fails.</param>
        /// <returns>False if the port does not support devices or no device was cleared.</returns>
        public bool ClearDevice(int globalPortIndex, ushort indexOnHost, DeviceCollection.RemovalPolicy policy = DeviceCollection.RemovalPolicy.Force)
        {
            // Uses GetDevicesHost rather than GetAttachableDevicesHost, so devices can be cleared
            // even from a host that no longer accepts attachments.
            DevicesHost devicesHost = GetDevicesHost(globalPortIndex);
            if (devicesHost == null)
            {
                return false;
            }
            DeviceDriverBase deviceDriverBase;
            // Result.Success marks a successful removal here. Only then is the removed driver
            // disposed. NoDevice and ActionInhibited leave it alone, and any other result throws.
            switch (devicesHost.HostedDevices.RemoveAtIndex(indexOnHost, out deviceDriverBase, policy))
            {
                case DeviceCollection.Result.NoDevice:
                    Tracer.TraceEvent(TraceEventType.Information, 0, "No device to clear at index {0} on \"{1}\"",
                        indexOnHost, devicesHost);
                    return false;
                case DeviceCollection.Result.ActionInhibited:
                    Tracer.TraceEvent(TraceEventType.Warning, 0, "Failed to clear \"{0}\" at index {1} on \"{2}\"",
                        deviceDriverBase, indexOnHost, devicesHost);
                    return false;
                case DeviceCollection.Result.Success:
                    Tracer.TraceEvent(TraceEventType.Information, 0, "Cleared device \"{0}\"", deviceDriverBase);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            PriroraAssert.Assert(deviceDriverBase != null, "deviceDriver != null");
            deviceDriverBase.Dispose();
            return true;
        }

        /// <summary>
        /// Synchronously clears all devices at this port.
        /// Used primarily as part of the process to load a new firmware configuration.
        /// </summary>
        /// <param name="globalPortIndex">The index of the port to which the cleared devices are attached.</param>
        /// <returns>False only if the port does not support devices.</returns>
        public bool ClearAllDevices(int globalPortIndex, DeviceCollection.RemovalPolicy policy = DeviceCollection.RemovalPolicy.Force)
        {
            DevicesHost devicesHost = GetDevicesHost(globalPortIndex);
            if (devicesHost == null)
            {
                return false;
            }
            // The result of PurgeDevices is ignored, so true only means the port supports devices,
            // not that anything was cleared.
            devicesHost.PurgeDevices(policy);
            return true;
        }

        /// <summary>
        /// Every device added to any subscribed host is integrated, whatever its origin: load,
        /// force or detection.
        /// </summary>
        void OnAddedDevice(object sender, DeviceEventArgs deviceEventArgs)
        {
            PriroraAssert.Assert(deviceEventArgs != null, "deviceEventArgs != null");
            IntegrateHostedDeviceIntoEnvironment(deviceEventArgs.DeviceDriver);
        }
    }

    /// <summary>
    /// Forwards signal-lock changes from the hardware to the matching port drivers, once port
    /// registration has closed.
    /// </summary>
    public sealed class MadiPortsSignalLockStatusListener
    {
        readonly MadiPortRangeDriversRegistry registry;
        readonly HardwareRangeSignalLockUpdateHandler signalLockUpdateHandler = new HardwareRangeSignalLockUpdateHandler();
        static readonly SeverityTraceSource Tracer = new SeverityTraceSource("BulkIO.MadiPortsSignalLockStatusListener");

        public MadiPortsSignalLockStatusListener()
        {
            this.registry = MadiPortRangeDriversRegistry.Instance;
            // The handler runs immediately if registration has already closed, so construction
            // order relative to port registration does not matter.
            this.registry.AddRegistrationClosedHandlerOrCall(OnRegistrationClosed);
        }

        public HardwareRangeSignalLockUpdateHandler SignalLockUpdateHandler
        {
            get { return signalLockUpdateHandler; }
        }

        void OnRegistrationClosed(object sender, EventArgs eventArgs)
        {
            this.registry.RemoveRegistrationClosedHandler(OnRegistrationClosed);
            // Subscribes before asking for the re-announce, so the current main lock statuses
            // reach every port rather than only later changes.
            SignalLockUpdateHandler.SignalLockStatusChanged += OnSignalLockStatusChanged;
            SignalLockUpdateHandler.ReAnnounceAllSignalLockStatuses(RedundancyRank.Main);
        }

        void OnSignalLockStatusChanged(object sender, SignalLockEventArgs eventArgs)
        {
            Tracer.TraceEvent(TraceEventType.Information, 0, "Got lock status={0} on {1}",
                eventArgs.Status, eventArgs.Index);
            // GetPortByLockStatusIndex maps the hardware index to a port driver. Unknown indices are traced
            // and dropped rather than thrown.
            MadiPortDriver madiPortDriver = this.registry.GetPortByLockStatusIndex(eventArgs.Index);
            if (madiPortDriver == null)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Got lock status={0} on invalid index {1}",
                    eventArgs.Status, eventArgs.Index);
                return;
            }
            madiPortDriver.LockStatus = eventArgs.Status;
        }
    }

    /// <summary>
    /// Connects each port's redundancy setting and status to the hardware redundancy controller,
    /// once port registration has closed.
    /// </summary>
    public sealed class MadiPortsRedundancyController
    {
        readonly MadiPortRangeDriversRegistry registry;
        readonly HardwareRangeRedundancyController redundancyController = new HardwareRangeRedundancyController();
        static readonly SeverityTraceSource Tracer = new SeverityTraceSource("BulkIO.MadiPortsRedundancyController");

        public MadiPortsRedundancyController()
        {
            this.registry = MadiPortRangeDriversRegistry.Instance;
            this.registry.AddRegistrationClosedHandlerOrCall(OnRegistrationClosed);
        }

        public HardwareRangeRedundancyController HardwareRangeRedundancyController
        {
            get { return redundancyController; }
        }

        void OnRegistrationClosed(object sender, EventArgs eventArgs)
        {
            this.registry.RemoveRegistrationClosedHandler(OnRegistrationClosed);
            HardwareRangeRedundancyController.ReceivedUpdateFromHardware += OnReceivedUpdateFromHardware;
            // Cast, not OfType, is used here, so a registered MadiPort that does not implement
            // IHasConfigurableHardwareRedundancy throws an InvalidCastException.
            foreach (IHasConfigurableHardwareRedundancy configurableHardwareRedundancy in this
                .registry.AllRegisteredMadiPortRangeDrivers.SelectMany(rangeDriver => rangeDriver.MadiPorts).Cast<IHasConfigurableHardwareRedundancy>())
            {
                configurableHardwareRedundancy.StoreRedundancyEnabledStateSetter(SetRedundancyEnabled);
            }
        }

        void SetRedundancyEnabled(IHasConfigurableHardwareRedundancy elementWithConfigurableHardwareRedundancy, bool isEnabled)
        {
            PriroraAssert.Assert(elementWithConfigurableHardwareRedundancy != null, "elementWithConfigurableHardwareRedundancy != null");
            // Ports are addressed by their GlobalIndex, the same index space the hardware uses
            // when it reports status.
            HardwareRangeRedundancyController.SetIsRedundancyEnabledPerPortIndex(elementWithConfigurableHardwareRedundancy.GlobalIndex, isEnabled);
        }

        void UpdateRedundancyStatus(int portIndex, RedundancyStatus redundancyStatus)
        {
            Tracer.TraceEvent(TraceEventType.Information, 0, "Got redundancy status={0} for port index {1}",
                redundancyStatus, portIndex);
            // GetPortByRedundancyStatusIndex maps the reported index back to a port. Unknown indices are traced
            // and dropped.
            IHasConfigurableHardwareRedundancy redundancy = this.registry.GetPortByRedundancyStatusIndex(portIndex);
            if (redundancy == null)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Got redundancy status={0} on invalid index {1}",
                    redundancyStatus, portIndex);
                return;
            }
            redundancy.UpdateRedundancyStatus(redundancyStatus);
        }

        void OnReceivedUpdateFromHardware(object sender, RedundancyStatusEventArgs eventArgs)
        {
            UpdateRedundancyStatus(eventArgs.Index, eventArgs.RedundancyStatus);
        }
    }
}
