/*
 * Links Dante routing devices to Dante device drivers by matching a routing device's provisional
 * name to a driver's name. Links are made from either side. When a routing device is created, it
 * is assigned to every integrated driver with that name. When a driver is integrated, or renamed
 * while it has no routing device, it looks up an existing routing device. When a routing device is
 * destroyed, every driver holding that exact instance is released. Each link is made or broken
 * only through the driver's DanteRoutingDeviceHost.RoutingDevice setter, which does the event
 * rebinding and channel assignment.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    /// <summary>
    /// With the shared creation policy, the composition container creates one instance, so the
    /// routing-device event handlers are subscribed only once.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    internal sealed class DanteDeviceDriverDanteRoutingDevice : DeviceComponentBuilder
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("DraneNo.IODevice.Routing.RoutingDeviceAssigner",
                SourceLevels.Information);
        
        /// <summary>
        /// The class reacts only to routing devices created or destroyed after it is constructed.
        /// Routing devices that already exist are picked up when a driver is integrated or renamed
        /// instead.
        /// </summary>
        public DanteDeviceDriverDanteRoutingDevice()
        {
            Devices.DeviceCreated += TryAssignNewRoutingDeviceToExistingDeviceDrivers;
            Devices.DeviceDestroyed += DeassignRoutingDeviceFromDeviceDrivers;
        }

        /// <summary>
        /// Takes the first routing device whose ProvisionalName equals the driver's Name. Later
        /// devices with the same name are ignored. With no match the host is left as it was.
        /// IsIntegrated is not checked here because both callers are the integration and rename
        /// handlers.
        /// </summary>
        private void TryAssignExistingRoutingDeviceToNewDeviceDriver(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);

            var matchingDevice = RoutingDevice.GetAllRoutingDevices().FirstOrDefault(DeviceNameIsEqualToDeviceDriverName);

            if (matchingDevice == null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, $@"TryAssignExistingRoutingDeviceToNewDeviceDriver: Found no routing device to assign {danteDeviceDriver} to.");
                return;
            }
            
            danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice = matchingDevice;
            
            trace.TraceEvent(TraceEventType.Verbose, 0, $@"TryAssignExistingRoutingDeviceToNewDeviceDriver: Assigned existing Dante routing device [{matchingDevice}] to new driver [{danteDeviceDriver}].");

            bool DeviceNameIsEqualToDeviceDriverName(RoutingDevice routingDevice) => routingDevice.Names.ProvisionalName == danteDeviceDriver.Name;
        }

        /// <summary>
        /// Every matching driver gets the same routing device instance, so one device can serve
        /// several same-named drivers. A driver already holding another device has it replaced, and
        /// the setter unbinds the old one first.
        /// </summary>
        private void TryAssignNewRoutingDeviceToExistingDeviceDrivers(RoutingDevice routingDevice)
        {
            // routingDevice will never be null
            PriroraAssert.Assert(routingDevice != null);
            
            var deviceName = routingDevice.Names.ProvisionalName;
            
            var matchingDeviceDrivers = GetDeviceDriversMatchingRoutingDeviceName(deviceName);

            if (matchingDeviceDrivers.Length == 0)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, $@"TryAssignNewRoutingDeviceToExistingDeviceDrivers: Found no existing drivers to assign {deviceName} to.");
                return;
            }

            foreach (var vendor in matchingDeviceDrivers)
            {
                vendor.DanteRoutingDeviceHost.RoutingDevice = routingDevice;
                
                trace.TraceEvent(TraceEventType.Verbose, 0, $@"TryAssignNewRoutingDeviceToExistingDeviceDrivers: Assigned new Dante routing device [{routingDevice}] to existing driver [{vendor}].");
            }
        }

        /// <summary>
        /// Drivers are matched by the instance they hold, not by name, so a driver renamed since
        /// assignment is still released. Setting null makes the host unbind handlers and clear
        /// channel assignments.
        /// </summary>
        private void DeassignRoutingDeviceFromDeviceDrivers(RoutingDevice routingDevice)
        {
            // routingDevice will never be null
            PriroraAssert.Assert(routingDevice != null);

            var deviceDriversMatchingRoutingDevice = GetDeviceDriversMatchingRoutingDevice(routingDevice);

            foreach (var deviceDriver in deviceDriversMatchingRoutingDevice)
            {
                deviceDriver.DanteRoutingDeviceHost.RoutingDevice = null;
                
                trace.TraceEvent(TraceEventType.Verbose, 0, $@"DeassignRoutingDeviceFromDeviceDrivers: Deassigned Dante routing device [{routingDevice}] from driver [{deviceDriver}].");
            }
        }

        /// <summary>
        /// Only integrated drivers qualify. The result is a materialized array, empty when nothing
        /// matches. A routing device with a null or empty provisional name trips the assertion
        /// here.
        /// </summary>
        private DanteDeviceDriver[] GetDeviceDriversMatchingRoutingDeviceName(string routingDeviceName)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(routingDeviceName), @"!string.IsNullOrEmpty(routingDeviceName)");
            bool NameAndIntegrationMatch(DanteDeviceDriver deviceDriver)
            {
                return deviceDriver.Name == routingDeviceName && deviceDriver.IsIntegrated;
            }
            
            var deviceDriversMatchingRoutingDeviceName = DanteDevicesHost.Instance.HostedDevices
                .OfType<DanteDeviceDriver>()
                .Where(NameAndIntegrationMatch)
                .ToArray();
            PriroraAssert.Assert(deviceDriversMatchingRoutingDeviceName != null, @"deviceDrivers != null");
            return deviceDriversMatchingRoutingDeviceName;
        }

        /// <summary>
        /// Returns a lazy query, so matching happens during the caller's foreach, against
        /// HostedDevices as they are at that moment.
        /// </summary>
        private System.Collections.Generic.IEnumerable<DanteDeviceDriver> GetDeviceDriversMatchingRoutingDevice(RoutingDevice routingDevice)
        {
            PriroraAssert.Assert(routingDevice != null, @"routingDevice != null");

            bool RoutingDeviceMatch(DanteDeviceDriver deviceDriver)
            {
                return ReferenceEquals(deviceDriver.DanteRoutingDeviceHost.RoutingDevice, routingDevice);
            }
            
            var deviceDrivers = DanteDevicesHost.Instance.HostedDevices
                .OfType<DanteDeviceDriver>()
                .Where(RoutingDeviceMatch);
            PriroraAssert.Assert(deviceDrivers != null, @"deviceDrivers != null");
            return deviceDrivers;
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            // The base handling runs first, then the driver is offered any existing routing device
            // with its name.
            base.HandleDeviceIntegrated(danteDeviceDriver);
            TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
        }

        protected override void HandleDeviceNameChanged(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceNameChanged(danteDeviceDriver);
            // A rename only triggers a lookup for a driver that has a host but no routing device.
            // A driver already bound keeps its device even when the new name no longer matches it.
            if (danteDeviceDriver?.DanteRoutingDeviceHost == null || danteDeviceDriver.DanteRoutingDeviceHost.RoutingDevice != null)
            {
                return;
            }
            TryAssignExistingRoutingDeviceToNewDeviceDriver(danteDeviceDriver);
        }

        /// <summary>
        /// Adapters from the Devices event signature to the single-argument methods above.
        /// </summary>
        private void TryAssignNewRoutingDeviceToExistingDeviceDrivers(object sender, RoutingDeviceEventArgs e)
        {
            TryAssignNewRoutingDeviceToExistingDeviceDrivers(e.RoutingDevice);
        }

        private void DeassignRoutingDeviceFromDeviceDrivers(object sender, RoutingDeviceEventArgs e)
        {
            DeassignRoutingDeviceFromDeviceDrivers(e.RoutingDevice);
        }
    }
}
