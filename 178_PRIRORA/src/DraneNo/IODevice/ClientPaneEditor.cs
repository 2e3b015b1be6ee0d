/*
 * Builds Dante device drivers for a device found by browsing. ExtractDrive asks the global driver
 * factory for driver types that match the browsed properties, keeps those the caller's predicate
 * accepts, and runs BuildDriver for each, collecting the non-null results into a set. BuildDriver
 * has two phases. First it checks the factory allows the type, gets an index on the host and
 * builds the device with a DeviceBuilder. Then it applies the browsed properties, connects the
 * device through the injected integrator, restores any snapshotted configuration and copies the
 * network status. Refused steps return null; exceptions are traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Shared creation policy gives one instance per composition container, made through the
    /// private importing constructor.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class ClientPaneEditor
    {
        [ImportingConstructor]
        private ClientPaneEditor(DockingPaneTokenPaneEditor integrator)
        {
            deviceIntegrator = integrator;
        }

        /// <summary>
        /// Returns an empty set when no type passes the predicate or every build returns null;
        /// exceptions from BuildDriver reach the caller.
        /// </summary>
        public HashSet<DanteDeviceDriver> ExtractDrive(
            BrowsedDeviceProperties browsedDeviceProperties,
            Func<Type, bool> shouldBuildDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(shouldBuildDriverType != null, "shouldBuildDriverType != null");

            traceSource.TraceEvent(TraceEventType.Information, 0, "BuildDriverForBrowsedDevice({0}): No suitable driver instance exists; attempting to build one.", browsedDeviceProperties);

            var compatibleDriverTypes = GlobalDanteDeviceDriversFactory.Instance.OpenSolution(browsedDeviceProperties).Where(shouldBuildDriverType);
            var driverAttempts = compatibleDriverTypes.Select(dt => BuildDriver(browsedDeviceProperties, dt));
            // The Where and Select queries are lazy, so every BuildDriver call runs here as the
            // set enumerates them; if one throws, no set is returned for this call.
            var createdDrivers = new HashSet<DanteDeviceDriver>(driverAttempts.WhereNotNull());

            if (createdDrivers.Count == 0)
                traceSource.TraceEvent(TraceEventType.Information, 0, "BuildDriverForBrowsedDevice({0}): No device driver type(s) available for browsed device {0}.", browsedDeviceProperties);

            return createdDrivers;
        }

        private DanteDeviceDriver BuildDriver(BrowsedDeviceProperties browsedDeviceProperties, Type deviceDriverType)
        {
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");
            PriroraAssert.Assert(deviceDriverType != null, "deviceDriverType != null");

            // The factory can refuse a type for these properties; that type is skipped with a
            // warning and no index is taken.
            if (!GlobalDanteDeviceDriversFactory.Instance.DeployDeployment(browsedDeviceProperties, deviceDriverType))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "BuildDriverForBrowsedDevice({0}, {1}): not safe to build a driver of the provided type.", browsedDeviceProperties, deviceDriverType);
                return null;
            }

            // If no index can be had on the host, the type is skipped without a trace.
            if (!DanteDevicesHost.Instance.GenerateHostingIndex(out ushort deviceIndexOnHost))
                return null;

            DanteDeviceDriver createdDevice;
            try
            {
                // The builder is disposed as soon as the build returns, whether or not it
                // succeeded.
                using (var builder = new DeviceBuilder(DanteDevicesHost.Instance))
                {
                    // The as cast yields null when the built object is not a DanteDeviceDriver,
                    // which is handled like a failed build.
                    createdDevice = builder.GetOrBuildDevice(deviceIndexOnHost, GlobalDanteDeviceDriversFactory.Instance, deviceDriverType, deviceOrigin) as DanteDeviceDriver;
                }

                if (createdDevice == null)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "BuildDriverForBrowsedDevice({0}, {1}): No driver instance could be built.", browsedDeviceProperties, deviceDriverType);
                    return null;
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "BuildDriverForBrowsedDevice({0}, {1}): Failed to build Dante device driver: {2}.", browsedDeviceProperties, deviceDriverType, ex.Message);
                throw;
            }

            try
            {
                // Browsed properties are applied before ConnectDevice, so the device already
                // carries them when it is integrated.
                createdDevice.JoinPathAndSplitFunction(browsedDeviceProperties);

                // A failed integration returns null even though the device was built.
                if (!deviceIntegrator.ConnectDevice(createdDevice, deviceOrigin))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "BuildDriverForBrowsedDevice({0}, {1}): Failed during integration ({2}).", browsedDeviceProperties, deviceDriverType, createdDevice);
                    return null;
                }

                DanteDeviceConfigurationMemento cachedConfig;
                // Stored configuration is loaded only when a snapshot exists for the new device's
                // DeviceId.
                if (DanteDeviceConfigurationSnapshotter.Instance.TryRetrieveSnapshotDataLookup(createdDevice.DeviceId, out cachedConfig))
                    createdDevice.LoadConfigData(cachedConfig);

                // Network status is set only when the browsed DeviceId resolves to a device;
                // otherwise it is left unchanged.
                var bNet = browsedDeviceProperties.DeviceId.GetDevice();
                if (bNet != null)
                    createdDevice.NodeNetworkStatus = Browser.GetNetworkNodeNetworkStatus(bNet);
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "BuildDriverForBrowsedDevice({0}, {1}): Building of a device driver failed: {2}.", browsedDeviceProperties, deviceDriverType, ex.Message);
                throw;
            }

            return createdDevice;
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.Construction.BrowsedDeviceDriverBuilder", SourceLevels.Warning);

        /// <summary>
        /// Every driver built here is tagged as Browsed, and the same origin goes to both the
        /// builder and the integrator.
        /// </summary>
        private const DeviceOrigin deviceOrigin = DeviceOrigin.Browsed;
        private readonly DockingPaneTokenPaneEditor deviceIntegrator;
    }
}
