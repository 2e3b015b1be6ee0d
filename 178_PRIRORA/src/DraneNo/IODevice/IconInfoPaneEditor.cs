/*
 * Removes the management resources tied to a Dante device driver. Each call creates a short-lived
 * Disintegration that holds the driver and the shared ConMon client host, runs three steps in
 * order (ConMon device removal, metering removal, receive-channel unsubscription), and is disposed
 * by the using block, which clears its references.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    /// <summary>
    /// A composable mechanism for destroying the management resources associated with an instance
    /// of <see cref="DanteDeviceDriver"/>.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal sealed class IconInfoPaneEditor
    {
        private readonly ComponentAttributePaneEditor conMonClientHost;


        [ImportingConstructor]
        private IconInfoPaneEditor(ComponentAttributePaneEditor clientHost)
        {
            conMonClientHost = clientHost;
        }

        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("DraneNo.IODevice.Destruction.DeviceDriverDisintegrator",
                SourceLevels.Information);

        /// <summary>
        /// Synchronously disintegrates the management resources of an entire Dante device driver.
        /// </summary>
        public void ConnectDevice(DanteDeviceDriver deviceDriver)
        {
            using (var disintegration = new Disintegration(deviceDriver, conMonClientHost))
            {
                disintegration.Run();
            }
        }


        /// <summary>
        /// A per-call object, so concurrent disintegrations never share driver state.
        /// </summary>
        private sealed class Disintegration : DisposableObject
        {
            private DanteDeviceDriver deviceDriver;
            private ComponentAttributePaneEditor conMonClientHost;

            public Disintegration(DanteDeviceDriver driver, ComponentAttributePaneEditor clientHost)
            {
                deviceDriver = driver;
                conMonClientHost = clientHost;
            }

            public void Run()
            {
                RemoveConMonDevice();
                RemoveFromMetering();
                UnsubscribeDeviceChannels();
            }

            private void RemoveConMonDevice()
            {
                // Only an existing host that explicitly reports no ConMon support returns here; a
                // null host falls through and then hits the null-device error below.
                if (deviceDriver.ConMonDeviceHost?.DeviceImplementsConMonProtocol == false)
                {
                    return;
                }

                var conMonDevice = deviceDriver.ConMonDeviceHost?.ConMonDevice;

                if (conMonDevice == null)
                {
                    Tracer.TraceEvent(TraceEventType.Error,
                        0,
                        "Device undergoing disintegration implements the ConMon protocol but has no ConMon Device object ({0}).",
                        deviceDriver);
                    return;
                }

                // A null gateway yields null rather than false, so no warning is traced; only an
                // explicit failed removal is logged.
                if (deviceDriver.ConMonMessagingGateway?.RemoveDevice(conMonDevice) == false)
                {
                    Tracer.TraceEvent(TraceEventType.Warning,
                        0,
                        "DisintegrateDevice({0}): Failed to disintegrate device.",
                        deviceDriver);
                }
            }

            private void RemoveFromMetering()
            {
                // Metering removal is skipped while the metering server is not started.
                if (!MeteringServer.Instance.IsStarted)
                {
                    return;
                }

                MeteringServer.Instance.RemoveDevice(deviceDriver.DanteDeviceId);
            }

            private void UnsubscribeDeviceChannels()
            {
                // Unsubscribes the device's receive channels by device name, but only when the
                // client host's UpdateProcess flag is set.
                if (conMonClientHost.UpdateProcess)
                {
                    conMonClientHost.ConMonClient.DeviceChannelSubscriber.Unsubscribe(
                        new DanteFacade.ConMon.SubscriptionRequest(DanteFacade.ConMon.ChannelType.Receive, deviceDriver.Name));
                }
            }

            /// <summary>
            /// References are cleared only on explicit disposal; the finally block ensures the base
            /// disposal always runs.
            /// </summary>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        deviceDriver = null;
                        conMonClientHost = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }
        }
    }
}
