/*
 * Rebuilds Dante device drivers from saved device settings, marking each one with the Loaded
 * origin. It first matches the settings' classification name to a driver type from the global
 * factory, then reserves a hosting index and builds the driver. Next it applies pre-integration
 * settings and integrates the driver with the root integrator. After that it restores any snapshot
 * configuration and applies the full settings. Finally it sets the network status and the allowed
 * flag. Each failure returns null. MEF composes a single shared instance and publishes it through
 * the static Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.ComponentModel.Composition;
using PRIRORA.IODevice;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using DanteFacade.Browsing;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class OfflineDeviceDriversBuilder
    {
        private const DeviceOrigin DeviceReplaces = DeviceOrigin.Loaded;
        private static readonly TraceSource log = new SeverityTraceSource("DraneNo.IODevice.Construction.OfflineDeviceDriversBuilder");
        private static OfflineDeviceDriversBuilder instance;
        private readonly global::DraneNo.IODevice.DeviceDriverIntegrator rootManager;

        [ImportingConstructor]
        private OfflineDeviceDriversBuilder(global::DraneNo.IODevice.DeviceDriverIntegrator rootManager)
        {
            // Instance is assigned only here, so a second construction trips this assertion.
            PriroraAssert.Assert(Instance == null, "Instance == null");

            this.rootManager = rootManager;
            Instance = this;
        }
        public static OfflineDeviceDriversBuilder Instance
        {
            get
            {
                return(instance);
            }
            private set
            {
                instance = value;
            }
        }
        public DanteDeviceDriver BuildDeviceDriverFromSettings(DeviceSettings deviceSettings)
        {
            PriroraAssert.Assert(deviceSettings != null, "deviceSettings is null");

            Type deviceDriverType = MatchType(deviceSettings);
            if(deviceDriverType == null)
            {
                // The failure is logged and reported to the caller as null, so callers must check
                // the result.
                log.TraceEvent(TraceEventType.Error, 0, "BuildDeviceDriverFromSettings({0}): No device driver type available for settings {0}.", deviceSettings);

                return(null);
            }
            return(BuildDeviceDriverFromSetting(deviceSettings, deviceDriverType));
        }
        private DanteDeviceDriver BuildDeviceDriverFromSetting(DeviceSettings deviceSettings, Type deviceDriverType)
        {
            ushort hostingIndex;
            // When no hosting index is available, the method returns null without logging.
            if(!DanteDevicesHost.Instance.GenerateHostingIndex(out hostingIndex))
            {
                return(null);
            }
            DanteDeviceDriver danteDeviceDriver;

            using(DeviceBuilder deviceBuilder = new DeviceBuilder(DanteDevicesHost.Instance))
            {
                // The `as` cast gives null when the built object is not a DanteDeviceDriver. The
                // builder is disposed as soon as the device has been obtained.
                danteDeviceDriver = deviceBuilder.GetOrBuildDevice(hostingIndex, GlobalDanteDeviceDriversFactory.Instance, deviceDriverType, DeviceOrigin.Loaded) as DanteDeviceDriver;
            }
            if(danteDeviceDriver == null)
            {
                return(null);
            }
            // Pre-integration settings must be in place before Integrate. The full settings are
            // applied later, after any snapshot data, so they take effect over the restored
            // configuration.
            danteDeviceDriver.ApplyPreIntegrationSettings(deviceSettings);
            if(!rootManager.Integrate(danteDeviceDriver, DeviceOrigin.Loaded))
            {
                log.TraceEvent(TraceEventType.Error, 0, "BuildDeviceDriverFromSettings({0}): Failed during integration.", danteDeviceDriver);

                return(null);
            }
            DanteDeviceConfigurationMemento configurationDataMemento;

            // The snapshot is looked up by device ID. If no snapshot is found, loading is skipped
            // and the driver keeps its built configuration.
            if(DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(danteDeviceDriver.DeviceId, out configurationDataMemento))
            {
                danteDeviceDriver.LoadConfigData(configurationDataMemento);
            }
            danteDeviceDriver.ApplySettings(0, deviceSettings);

            // The network status is set only when the driver's name resolves to a browsed device.
            // Otherwise it is left unchanged.
            Device device = danteDeviceDriver.Name.GetDevice();
            if(device != null)
            {
                danteDeviceDriver.NodeNetworkStatus = DanteAPI.Browser.GetNetworkNodeNetworkStatus(device);
            }
            // The allowed check uses the name from the settings, not the driver's name.
            danteDeviceDriver.IsAllowed = NetManager.Instance.AllowedDevicesDatabase.IsDeviceAllowed(deviceSettings.Name);

            return(danteDeviceDriver);
        }
        private Type MatchType(DeviceSettings deviceSettings)
        {
            // The first classification whose name equals the settings' classification name wins.
            // When none match, FirstOrDefault returns a default pair with a null Key, which the
            // next check treats as no match.
            KeyValuePair<Classification, Type> factorySupportedType = GlobalDanteDeviceDriversFactory.Instance.SupportedClassifications.FirstOrDefault(classificationAndType => (classificationAndType.Key.Name == deviceSettings.Classification.Name));
            if(factorySupportedType.Key == null)
            {
                return(null);
            }
            return(factorySupportedType.Value);
        }
    }
}
