/*
 * Tears down a Dante device driver synchronously in a fixed order. First the shared disintegrator
 * removes its management resources, then the driver is removed from the hosted-device collection
 * with the Dispose removal policy, and finally the driver itself is disposed.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
    /// <summary>
    /// A composable mechanism for destroying instances of <see cref="DanteDeviceDriver"/>.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FunctionManagerPaneEditor
    {
        private readonly IconInfoPaneEditor disintegrator;


        [ImportingConstructor]
        private FunctionManagerPaneEditor(IconInfoPaneEditor deviceDriverDisintegrator)
        {
            disintegrator = deviceDriverDisintegrator;
        }

        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("DraneNo.IODevice.Destruction.DeviceDriverDestroyer");

        /// <summary>
        /// Synchronously tears down an entire Dante device driver.
        /// </summary>
        public void ConnectDevice(DanteDeviceDriver deviceDriver)
        {
            Tracer.TraceEvent(TraceEventType.Information, 0, "TearDownDeviceDriver({0}).", deviceDriver);

            // This runs first because disintegration reads the driver's ConMon host, device id and
            // name, which must still be intact.
            disintegrator.ConnectDevice(deviceDriver);

            RemoveFromHost(deviceDriver);

            deviceDriver.Dispose();
        }

        private void RemoveFromHost(DanteDeviceDriver deviceDriver)
        {
            // Removal uses the collection's Dispose policy, and ConnectDevice then disposes the
            // driver explicitly as well.
            DanteDevicesHost.Instance.HostedDevices.Remove(deviceDriver, DeviceCollection.RemovalPolicy.Dispose);
        }
    }
}
