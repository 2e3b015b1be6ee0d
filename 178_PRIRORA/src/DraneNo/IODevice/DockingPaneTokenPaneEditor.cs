using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.IODevice;
using PRIRORA.IONet.Groups;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using Debug = System.Diagnostics.Debug;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Integrates a given Dante device driver into a specified environment, where it becomes
    /// available for use.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DockingPaneTokenPaneEditor
    {
        /// <summary>
        /// The shared ComponentAttributePaneEditor, passed to both helper classes so they can reach
        /// the services and the ConMon client.
        /// </summary>
        private readonly ComponentAttributePaneEditor environment;

        [ImportingConstructor]
        private DockingPaneTokenPaneEditor(
            ComponentAttributePaneEditor environment)
        {
            this.environment = environment;
        }

        private static readonly TraceSource traceSource = new SeverityTraceSource("DraneNo.IODevice.Construction.DeviceDriverIntegrator");

        /// <summary>
        /// Integrates the driver's underlying IODriver with the provided environment.
        /// Any initialization that requires knowledge of the device type or resource should
        /// be delayed until the device driver's Browse() method is called.
        /// </summary>
        /// <param name="deviceDriver">The DanteDeviceDriver being integrated.</param>
        /// <param name="origin">Stores addresses available via Device objects.</param>
        /// <returns>False in the rare case that Dante IODevice fails to hook the device driver
        /// into its environment. Otherwise, the return value is true.</returns>
        public bool ConnectDevice(
            DanteDeviceDriver deviceDriver, DeviceOrigin origin)
        {
            // A null driver is reported and traced but not stopped; IntegrateDriverEtAl.Run then
            // dereferences it and throws.
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            if (deviceDriver == null)
            {
                DockingPaneTokenPaneEditor.traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null.");
            }

            // The helper is disposed straight after Run, which drops its references to the driver
            // and the environment.
            using (
                var integrateDriverEtAl = new IntegrateDriverEtAl(
                    deviceDriver,
                    origin,
                    environment
                    )
                )
            {
                return integrateDriverEtAl.Run();
            }
        }

        /// <summary>
        /// Extracts information about the device from the BrowsedDeviceProperties
        /// object, and provides it to the device driver.
        /// </summary>
        /// <param name="deviceDriver">The device driver.</param>
        /// <param name="browsedDeviceProperties">Device properties obtained through the
        ///  Browse() and GetDeviceProperties() methods.</param>
        /// <returns>false if the device driver has not been browsed.</returns>
        public bool ExtractDrive(DanteDeviceDriver deviceDriver, BrowsedDeviceProperties browsedDeviceProperties)
        {

            // The asserts only report problems; a null driver or null properties will fail on the
            // next call.
            PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
            PriroraAssert.Assert(browsedDeviceProperties != null, "browsedDeviceProperties != null");

            // Provide device-specific information to the driver:
            deviceDriver.DetachAddinAndSplitFunction(browsedDeviceProperties);

            // Perform device state initialization.  Can't meter until driver has
            // browsed so we know how many channels there are:
            using (var initializeDeviceState = new InitializeDeviceState(deviceDriver, this.environment))
            {
                // Returns false when the driver still reports that it has not been browsed, and
                // then metering is not set up.
                return initializeDeviceState.Run();
            }
        }

        #region Classes

        /// <summary>
        /// Hooks a device driver into the environment, then initializes
        /// the device state.
        /// </summary>
        private sealed class IntegrateDriverEtAl : DisposableObject
        {
            private DanteDeviceDriver deviceDriver;
            private readonly DeviceOrigin origin;
            private ComponentAttributePaneEditor environment;

            public IntegrateDriverEtAl(
                DanteDeviceDriver deviceDriver,
                DeviceOrigin origin,
                ComponentAttributePaneEditor environment
                )
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null,
                    "environment != null");

                if (deviceDriver == null)
                {
                    DockingPaneTokenPaneEditor.traceSource.TraceEvent(TraceEventType.Error, 0, "Device Driver is Null.");
                }
                if (environment == null)
                {
                    DockingPaneTokenPaneEditor.traceSource.TraceEvent(TraceEventType.Error, 0, "Integration Environment is Null.");
                }

                this.deviceDriver = deviceDriver;
                this.origin = origin;
                this.environment = environment;
            }

            public bool Run()
            {
            
                // Integration must succeed before anything else; on failure no group is assigned,
                // nothing is subscribed and metering is skipped.
                bool succeeded = deviceDriver.IntegrateIntoEnvironment(environment.AddSymbol);
                if (!succeeded)
                {
                    DockingPaneTokenPaneEditor.traceSource.TraceEvent(TraceEventType.Error, 0,
                        "Device driver for {0} failed to integrate into environment.",
                        deviceDriver.Name);
                    return false;
                }

                // Order is group assignment, then channel subscription, then state setup, each
                // relying on the integrated driver.
                AssignToGroup();

                SubscribeToReceiveChannels();

                using (var initializeDeviceState = new InitializeDeviceState(deviceDriver, environment))
                {
                    // The result is ignored: a driver not yet browsed still counts as integrated,
                    // and its metering is set up later by ExtractDrive.
                    initializeDeviceState.Run();
                }

                return true;
            }

            private void AssignToGroup()
            {
            

                // The grouping id comes from the device origin, so drivers with the same origin
                // get the same group.
                GroupingID groupingId = GroupingIdsProvider.Instance.GetGroupingId(origin);

                environment.AddSymbol.Services.Get<PRIRORA.IONet.NetManager>().Domains.AssignToGroup(
                    deviceDriver.NetHost.Address,
                    groupingId);

            }

            private void SubscribeToReceiveChannels()
            {
                // Skipped while the bypass state is active; in that case ConMonClient is not
                // touched, so it can be null then.
                if (environment.UpdateProcess)
                {
                    environment.ConMonClient.DeviceChannelSubscriber.Subscribe(new DanteFacade.ConMon.SubscriptionRequest(
                                                                                        DanteFacade.ConMon.ChannelType.ReceiveChannels,
                                                                                        deviceDriver.Name
                                                                                    ));
                }
            }
                

            /// <summary>
            /// Only the references are cleared; the driver and environment themselves are not
            /// disposed, because they are owned elsewhere.
            /// </summary>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        deviceDriver = null;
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
        /// Configures the device and triggers metering.
        /// </summary>
        private sealed class InitializeDeviceState : DisposableObject
        {
            private DanteDeviceDriver deviceDriver;
            private ComponentAttributePaneEditor environment;

            /// <summary>
            /// Initializes initializeDeviceState object.
            /// </summary>
            public InitializeDeviceState(
                DanteDeviceDriver deviceDriver,
                ComponentAttributePaneEditor environment
                )
            {
                PriroraAssert.Assert(deviceDriver != null, "deviceDriver != null");
                PriroraAssert.Assert(environment != null, "environment != null");

                this.deviceDriver = deviceDriver;
                this.environment = environment;
            }

            /// <summary>
            /// Configures metering if the device driver has been browsed.
            /// Returns false if it has not been browsed.
            /// </summary>
            public bool Run()
            {
                // Metering needs the channel count, which only exists once the driver has been
                // browsed.
                if (!deviceDriver.HasBeenBrowsed)
                {
                    return false;
                }

                ConfigureMetering();
                return true;
            }

            private void ConfigureMetering()
            {
                // Configure metering only if the metering server is started:
                if (!MeteringServer.Instance.IsStarted)
                {
                    // If metering is started after this point, the device is not connected here
                    // and needs another initialisation call.
                    return;
                }

                // Get the device Id for the metering client:
                DanteFacade.DeviceId danteDeviceId = deviceDriver.DanteDeviceId;
                PriroraAssert.Assert(danteDeviceId != null, "danteDeviceId != null");

                // A failed connection is only traced; Run still returns true.
                if (
                    !MeteringServer.Instance.ConnectClient(
                        new TreeNodeSetPaneEditor(
                            deviceDriver,
                            danteDeviceId,
                            deviceDriver.DanteChannelRanges)
                        )
                    )
                {
                    DockingPaneTokenPaneEditor.traceSource.TraceEvent(TraceEventType.Error, 0,
                        "Failed to configure channel metering for Dante device \"{0}\".",
                        deviceDriver.Name);
                }
            }

            /// <summary>
            /// As above, the shared objects outlive this helper, so only the references are
            /// dropped.
            /// </summary>
            protected override void Dispose(bool canDisposeManagedResources)
            {
                try
                {
                    if (canDisposeManagedResources)
                    {
                        deviceDriver = null;
                        environment = null;
                    }
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }
        }

        #endregion

    }
}
