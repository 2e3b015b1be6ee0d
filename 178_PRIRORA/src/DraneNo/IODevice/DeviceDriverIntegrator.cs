using System.ComponentModel.Composition;
using System.Diagnostics;

using DanteFacade.ConMon;

using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Integrates a device driver into the NetManager.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DeviceDriverIntegrator
    {
        /// <summary>
        /// The <see cref="IntegrationEnvironment"/> integration environment.
        /// </summary>
        private readonly IntegrationEnvironment environment;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDriverIntegrator"/> class.
        /// </summary>
        /// <param name="environment">The <see cref="IntegrationEnvironment"/> integration environment.</param>
        [ImportingConstructor]
        private DeviceDriverIntegrator(IntegrationEnvironment environment)
        {
            // A shared MEF part, so this environment is the one every integration and metering
            // connection uses.
            this.environment = environment;
        }

        /// <summary>
        /// The trace source
        /// </summary>
        private static readonly TraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.Construction.DeviceDriverIntegrator");

        /// <summary>
        /// Integrates a device driver into an environment.
        /// </summary>
        /// <param name="deviceDriver">The driver to integrate.</param>
        /// <param name="deviceOrigin">The device's origin (ie, how it was discovered).</param>
        /// <returns>True if the device has been integrated, false otherwise.</returns>
        public bool Integrate(DanteDeviceDriver deviceDriver, DeviceOrigin deviceOrigin)
        {
            // The assert only reports a null driver; the trace logs it, and execution then
            // continues into Integration with the null.
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            if (deviceDriver == null)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null.");
            }

            // The Integration is disposed after each call, so it holds the driver and environment
            // only while integration runs.
            using (var integration = new Integration(deviceDriver, deviceOrigin, environment))
            {
                return integration.Integrate();
            }
        }

        /// <summary>
        /// Applies the browsed properties to the device driver and connects its channel metering.
        /// </summary>
        /// <param name="deviceDriver">The device driver to update.</param>
        /// <param name="browsedDeviceProperties">The device's browsed properties (ie, how it was browsed over the network).</param>
        /// <returns>True if the device driver has been browsed and its metering was connected, false otherwise.</returns>
        public bool ApplyBrowsedProperties(DanteDeviceDriver deviceDriver, BrowsedDeviceProperties browsedDeviceProperties)
        {
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // The browsed properties are applied before metering connects, because Connect does
            // nothing until the driver reports HasBeenBrowsed.
            deviceDriver.ApplyLateBrowsedProperties(browsedDeviceProperties);

            using (var meteringConnector = new MeteringConnector(deviceDriver, environment))
            {
                return meteringConnector.Connect();
            }
        }

        /// <summary>
        /// Encapsulates the details of integration into the environment.
        /// </summary>
        private sealed class Integration : DisposableObject
        {
            /// <summary>
            /// The driver being integrated into the NetManager.
            /// </summary>
            private DanteDeviceDriver driver;

            /// <summary>
            /// The origin of the device being integrated into the NetManager.
            /// </summary>
            private readonly DeviceOrigin origin;

            /// <summary>
            /// The <see cref="IntegrationEnvironment"/> integration environment.
            /// </summary>
            private IntegrationEnvironment environment;

            /// <summary>
            /// Initializes a new instance of the <see cref="Integration"/> class.
            /// </summary>
            /// <param name="driver">The device driver to integrate into the NetManager.</param>
            /// <param name="origin">The origin of the device being integrated into the NetManager.</param>
            /// <param name="environment">The <see cref="IntegrationEnvironment"/> integration environment.</param>
            public Integration(DanteDeviceDriver driver, DeviceOrigin origin, IntegrationEnvironment environment)
            {
                // Null arguments are traced but not rejected; Integrate would then fail on first
                // use of the null field.
                PriroraAssert.Assert(driver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");
                if (driver == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null.");
                }

                if (environment == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Integration Environment is Null.");
                }

                this.driver = driver;
                this.origin = origin;
                this.environment = environment;
            }

            /// <summary>
            /// Integrates a device driver into an environment.
            /// </summary>
            /// <returns>True if integration was successful, false otherwise.</returns>
            public bool Integrate()
            {
                // If the driver does not join the environment, grouping, ConMon subscription and
                // metering are all skipped, and the result is false.
                if (!driver.IntegrateIntoEnvironment(environment.ListEmulator))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Device driver for {0} failed to integrate into environment.", driver.Name);
                    return false;
                }

                // Grouping needs driver.NetHost, so it runs only after the driver has joined the
                // environment.
                this.GroupDevice();

                this.SubscribeToConMon();

                // The metering result is ignored: an unbrowsed driver or a stopped metering server
                // still counts as integrated.
                using (var meteringConnector = new MeteringConnector(driver, environment))
                {
                    meteringConnector.Connect();
                }

                return true;
            }

            /// <summary>
            /// Groups the device to its host's group, based on the specified origin.
            /// </summary>
            private void GroupDevice()
            {
                // The group comes from how the device was discovered, so devices with the same
                // origin end up in the same group.
                var groupingId = GroupingIdsProvider.Instance.GetGroupingId(origin);
                environment.ListEmulator.Services.Get<NetManager>().Domains.AssignToGroup(driver.NetHost.Address, groupingId);
            }

            /// <summary>
            /// Subscribes the device to Conmon.
            /// </summary>
            private void SubscribeToConMon()
            {
                // The subscription is made only when ExitEmulator is true; otherwise the driver
                // gets no vendor broadcast channel subscription.
                if (environment.ExitEmulator)
                {
                    environment.ConMonClient.DeviceChannelSubscriber.Subscribe(new SubscriptionRequest(ChannelType.VendorBroadcast, driver.Name));
                }
            }

            /// <summary>
            /// When overridden in a derived class, releases unmanaged and - optionally - managed resources.
            /// </summary>
            /// <param name="canDisposeManagedResources">Indicates whether managed resources can be disposed.</param>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                // The finally makes sure base disposal runs even if clearing the fields throws.
                try
                {
                    if (canDisposeManagedResources)
                    {
                        // The references are dropped so a disposed helper keeps neither the driver
                        // nor the environment alive.
                        driver = null;
                        environment = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }
        }

        /// <summary>
        /// Encapsulates the details of connecting the channel metering of a device.
        /// </summary>
        private sealed class MeteringConnector : DisposableObject
        {
            /// <summary>
            /// The driver whose metering is connected.
            /// </summary>
            private DanteDeviceDriver driver;

            /// <summary>
            /// The <see cref="IntegrationEnvironment"/> integration environment.
            /// </summary>
            private IntegrationEnvironment environment;

            /// <summary>
            /// Initializes a new instance of the <see cref="MeteringConnector"/> class.
            /// </summary>
            /// <param name="driver">The device driver whose metering is connected.</param>
            /// <param name="environment">The <see cref="IntegrationEnvironment"/> integration environment.</param>
            public MeteringConnector(DanteDeviceDriver driver, IntegrationEnvironment environment)
            {
                PriroraAssert.Assert(driver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");

                this.driver = driver;
                this.environment = environment;
            }

            /// <summary>
            /// Connects the channel metering of a browsed device driver.
            /// </summary>
            /// <returns>True if the device driver has been browsed, false otherwise.</returns>
            public bool Connect()
            {
                // An unbrowsed driver has no channel ranges to meter yet, so false is returned and
                // nothing is connected.
                if (!driver.HasBeenBrowsed)
                {
                    return false;
                }

                this.ConnectChannelMetering();

                // True means the driver was browsed, not that metering was connected; a stopped
                // server or a failed connect still returns true.
                return true;
            }

            /// <summary>
            /// Connects a Channel Metering Client for the device.
            /// </summary>
            private void ConnectChannelMetering()
            {
                // While the metering server is not started this is a silent no-op with no trace.
                if (!MeteringServer.Instance.IsStarted)
                {
                    return;
                }

                var danteDeviceId = driver.DanteDeviceId;
                PriroraAssert.Assert(danteDeviceId != null, "danteDeviceId != null");
                // A failed connect is only traced, so the integration carries on.
                if (!MeteringServer.Instance.ConnectClient(new MeteringClient(driver, danteDeviceId, driver.DanteChannelRanges)))
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, @"Failed to configure channel metering for Dante device ""{0}"".", driver.Name);
                }
            }

            /// <summary>
            /// When overridden in a derived class, releases unmanaged and - optionally - managed resources.
            /// </summary>
            /// <param name="canDisposeManagedResources">Indicates whether managed resources can be disposed.</param>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        driver = null;
                        environment = null;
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
