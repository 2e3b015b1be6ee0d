/*
 * MEF shared part that tears down a Dante device driver. The constructor also publishes itself
 * through the static Instance for code outside composition. TearDownDeviceDriver logs,
 * disintegrates the device, removes it from the hosted devices and then disposes it.
 * Disintegration reads the driver's ConMon host, ID and name, so it must run before Dispose.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DraneNo.IODevice.Destruction
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class DeviceDriverDestroyer
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("DraneNo.IODevice.Destruction.DeviceDriverDestroyer");
        private static DeviceDriverDestroyer instance;
        private readonly global::DraneNo.IODevice.DeviceDriverDisintegrator disintegrator;

        [ImportingConstructor]
        private DeviceDriverDestroyer(global::DraneNo.IODevice.DeviceDriverDisintegrator disintegrator)
        {
            this.disintegrator = disintegrator;
            Instance = this;
        }

        /// <summary>
        /// Instance stays null until MEF constructs the part, and it holds the most recently
        /// constructed object.
        /// </summary>
        public static DeviceDriverDestroyer Instance { get => instance; private set => instance = value; }

        public void TearDownDeviceDriver(DanteDeviceDriver deviceDriver)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "TearDownDeviceDriver({0}).", deviceDriver);
            disintegrator.DisintegrateDevice(deviceDriver);
            RemoveFromHostedDevices(deviceDriver);
            deviceDriver.Dispose();
        }

        /// <summary>
        /// The host collection removes the driver whatever its status (Force); the driver is disposed
        /// after, by TearDownDeviceDriver.
        /// </summary>
        private void RemoveFromHostedDevices(DanteDeviceDriver deviceDriver) => DanteDevicesHost.Instance.HostedDevices.Remove(deviceDriver, PRIRORA.IODevice.DeviceCollection.RemovalPolicy.Force);
    }
}
