/*
 * Builds Dante device drivers for a device found by browsing. PublishQueue asks the global driver
 * factory for the device types available for the browsed properties. It keeps the types the
 * caller's predicate accepts and calls BuildDriverOfType once for each, collecting the non-null
 * results into a set. BuildDriverOfType checks the type with the factory, takes a hosting index,
 * builds the driver, applies the browsed properties and hands the driver to the injected
 * DeviceDriverIntegrator. It then loads any stored configuration snapshot and sets network status
 * and the allowed flag. A failure that returns null drops only that type, while exceptions are
 * traced and rethrown.
 */
namespace DraneNo.IODevice
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.DanteDotNet.Browsing;
    using PRIRORA.IODevice;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Snapshotting;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Shared creation policy gives one instance per MEF container, so every importer gets the same
    /// builder and integrator.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class BrowsedDeviceDriverBuilder
    {
        // Fields
        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("DraneNo.IODevice.Construction.BrowsedDeviceDriverBuilder", SourceLevels.Warning);

        /// <summary>
        /// Passed to GetOrBuildDevice; it holds the same value, DeviceOrigin.Detected, that
        /// Integrate receives literally below.
        /// </summary>
        private const DeviceOrigin BrowsedDeviceOrigin = DeviceOrigin.Detected;
        private readonly DeviceDriverIntegrator integrationProvider;

        // Constructors
        [ImportingConstructor]
        private BrowsedDeviceDriverBuilder(DeviceDriverIntegrator integrationProvider)
        {
            this.integrationProvider = integrationProvider;
        }

        // Methods
        public HashSet<DanteDeviceDriver> PublishQueue(BrowsedDeviceProperties browsedDeviceProperties,
            Func<Type, bool> shouldBuildDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(shouldBuildDriverType != null, "shouldBuildDriverType != null");

            Tracer.TraceEvent(TraceEventType.Information, 0,
                "BuildDriverForBrowsedDevice({0}): No suitable driver instance exists; attempting to build one.",
                browsedDeviceProperties);

            // The HashSet constructor enumerates the query at once, so every accepted type is
            // built here. A build that returns null is removed by WhereNotNull, and an exception
            // rethrown from BuildDriverOfType ends the whole call with no set returned.
            var drivers = new HashSet<DanteDeviceDriver>(GlobalDanteDeviceDriversFactory.Instance.GetAvailableDeviceTypes(browsedDeviceProperties)
                .Where(shouldBuildDriverType)
                .Select(dt => BuildDriverOfType(browsedDeviceProperties, dt))
                .WhereNotNull());

            // The set comes back empty both when no type passes the predicate and when every build
            // returned null.
            if (drivers.Count == 0)
            {
                Tracer.TraceEvent(TraceEventType.Information, 0,
                    "BuildDriverForBrowsedDevice({0}): No device driver type(s) available for browsed device {0}.",
                    browsedDeviceProperties);
            }

            return drivers;
        }

        private DanteDeviceDriver BuildDriverOfType(BrowsedDeviceProperties browsedDeviceProperties, Type deviceDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(deviceDriverType != null, "deviceDriverType != null");

            // Types the factory refuses are skipped before a hosting index is taken.
            if (!GlobalDanteDeviceDriversFactory.Instance.CanCreateDeviceDriver(browsedDeviceProperties, deviceDriverType))
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0,
                    "BuildDriverForBrowsedDevice({0}, {1}): not safe to build a driver of the provided type.",
                    browsedDeviceProperties, deviceDriverType);
                return null;
            }

            ushort index;
            // Without an index there is no driver, and this path returns null without tracing.
            if (!DanteDevicesHost.Instance.GenerateHostingIndex(out index))
            {
                return null;
            }

            DanteDeviceDriver deviceDriver;

            try
            {
                // The builder is disposed as soon as the block ends, before the result is checked.
                using (var deviceBuilder = new DeviceBuilder(DanteDevicesHost.Instance))
                {
                    deviceDriver = deviceBuilder.GetOrBuildDevice(index, GlobalDanteDeviceDriversFactory.Instance,
                        deviceDriverType, BrowsedDeviceOrigin) as DanteDeviceDriver;
                }

                // A built object that is not a DanteDeviceDriver becomes null through the as cast
                // and is treated the same as no driver.
                if (deviceDriver == null)
                {
                    Tracer.TraceEvent(TraceEventType.Warning, 0,
                        "BuildDriverForBrowsedDevice({0}, {1}): No driver instance could be built.",
                        browsedDeviceProperties, deviceDriverType);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "BuildDriverForBrowsedDevice({0}, {1}): Failed to build Dante device driver: {2}.",
                    browsedDeviceProperties, deviceDriverType, ex.Message);
                throw;
            }

            try
            {
                // Browsed properties are applied before integration; the snapshot, network status
                // and allowed flag are set only after Integrate succeeds.
                deviceDriver.ApplyPreIntegrationBrowsedProperties(browsedDeviceProperties);

                if (!this.integrationProvider.Integrate(deviceDriver, DeviceOrigin.Detected))
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0,
                        "BuildDriverForBrowsedDevice({0}, {1}): Failed during integration ({2}).",
                        browsedDeviceProperties, deviceDriverType, deviceDriver);
                    return null;
                }

                DanteDeviceConfigurationMemento configMemento;
                // A configuration memento stored under the new driver's DeviceId is loaded when
                // one exists; otherwise this step is skipped.
                if (DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(deviceDriver.DeviceId,
                    out configMemento))
                {
                    deviceDriver.LoadConfigData(configMemento);
                }

                // Network status is looked up only when a device with the browsed DeviceId is
                // found; otherwise NodeNetworkStatus is not touched here.
                var browsedDevice = DeviceExtensions.GetDevice(browsedDeviceProperties.DeviceId);
                if (browsedDevice != null)
                {
                    deviceDriver.NodeNetworkStatus = PRIRORA.DanteDotNet.DanteAPI.Browser.GetNetworkNodeNetworkStatus(browsedDevice);
                }

                // The allow decision is keyed by the browsed Name, not by DeviceId.
                deviceDriver.IsAllowed = PRIRORA.IONet.NetManager.Instance.AllowedDevicesDatabase.IsDeviceAllowed(browsedDeviceProperties.Name);
            }
            catch (Exception ex)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0,
                    "BuildDriverForBrowsedDevice({0}, {1}): Building of a device driver failed: {2}.",
                    browsedDeviceProperties, deviceDriverType, ex.Message);
                throw;
            }

            return deviceDriver;
        }
    }
}
