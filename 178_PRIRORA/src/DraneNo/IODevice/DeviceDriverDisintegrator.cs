/*
 * Removes a Dante device driver from the ConMon messaging gateway, the metering server and a
 * vendor broadcast channel subscription. One shared MEF part gets the integration environment
 * through its importing constructor. Each call wraps the driver in a short-lived nested disposable
 * that runs the three removals in order and then drops its references. ConMon failures are written
 * to the trace source, not thrown.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Shared creation policy makes the container give every importer the same instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DeviceDriverDisintegrator
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("DraneNo.IODevice.Destruction.DeviceDriverDisintegrator", SourceLevels.Information);

        private readonly IntegrationEnvironment configuration;

        [ImportingConstructor]
        private DeviceDriverDisintegrator(IntegrationEnvironment configuration)
        {
            this.configuration = configuration;
        }

        public void DisintegrateDevice(PRIRORA.DraneNo.IODevice.DanteDeviceDriver deviceDriver)
        {
            // The using block clears the per-call references even when a removal step throws.
            using (var disintegration = new DeviceDisintegration(deviceDriver, configuration)) disintegration.Disintegrate();
        }

        private sealed class DeviceDisintegration : DisposableObject
        {
            private PRIRORA.DraneNo.IODevice.DanteDeviceDriver deviceDriver;
            private IntegrationEnvironment configuration;

            public DeviceDisintegration(PRIRORA.DraneNo.IODevice.DanteDeviceDriver deviceDriver, IntegrationEnvironment configuration)
            {
                this.deviceDriver = deviceDriver;
                this.configuration = configuration;
            }

            public void Disintegrate()
            {
                // If one step throws, the later steps are skipped.
                RemoveFromConMon();
                RemoveFromMetering();
                UnsubscribeChannels();
            }

            private void RemoveFromConMon()
            {
                // A missing host makes this null rather than false, so only an explicit false
                // exits here; a null host falls through and reaches the error trace below.
                if (deviceDriver.ConMonDeviceHost?.DeviceImplementsConMonProtocol == false) return;
                var conMonDevice = deviceDriver.ConMonDeviceHost?.ConMonDevice;
                if (conMonDevice == null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Device undergoing disintegration implements the ConMon protocol but has no ConMon Device object ({0}).", deviceDriver);
                    return;
                }

                // A null gateway makes the comparison null, not false, so no warning is written;
                // only an explicit false from RemoveDevice warns.
                if (deviceDriver.ConMonMessagingGateway?.RemoveDevice(conMonDevice) == false) Trace.TraceEvent(TraceEventType.Warning, 0, "DisintegrateDevice({0}): Failed to disintegrate device.", deviceDriver);
            }

            private void RemoveFromMetering()
            {
                // When the metering server is not started, the device is left untouched there.
                if (!PRIRORA.DraneNo.Metering.MeteringServer.Instance.IsStarted) return;
                PRIRORA.DraneNo.Metering.MeteringServer.Instance.RemoveDevice(deviceDriver.DanteDeviceId);
            }

            private void UnsubscribeChannels()
            {
                // Unsubscribes the vendor broadcast channel subscription under the device's name, and only
                // when ExitEmulator is set.
                if (configuration.ExitEmulator) configuration.ConMonClient.DeviceChannelSubscriber.Unsubscribe(new SubscriptionRequest(ChannelType.VendorBroadcast, deviceDriver.Name));
            }

            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        deviceDriver = null;
                        configuration = null;
                    }
                }
                finally
                {
                    // Base disposal runs in the finally block even if clearing the references
                    // fails.
                    base.Dispose(canDisposeManagedResources);
                }
            }
        }
    }
}
