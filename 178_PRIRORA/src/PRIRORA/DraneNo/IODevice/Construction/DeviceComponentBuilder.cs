/*
 * Base for components that react to the life of hosted Dante device drivers. When MEF satisfies
 * its imports, it subscribes to the host's added and removed device events. Each added driver gets
 * handlers for integration, renaming and readiness for audio routing, and each handler forwards to
 * a protected virtual hook. The integration and routing-ready handlers unsubscribe themselves, so
 * those hooks run at most once per subscription. Name changes keep reaching their hook until the
 * device is removed.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System;
    using System.ComponentModel.Composition;

    using PRIRORA.IODevice;

    using DraneNo.IODevice.Routing;

    using UtilsLib.Platform.Composition;

    public abstract class DeviceComponentBuilder : IPartImportsSatisfiedNotification
    {
        // Constructors
        protected DeviceComponentBuilder() { }

        // Methods
        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            DeviceCollection hostedDevices = DanteDevicesHost.Instance.HostedDevices;
            // The add and remove handlers are attached before HandleImportsSatisfied runs, so they
            // are already in place during subclass setup there.
            hostedDevices.AddedDevice += this.HostedDevices_AddedDevice;
            hostedDevices.RemovedDevice += this.HostedDevices_RemovedDevice;

            this.HandleImportsSatisfied();
        }

        private void HostedDevices_AddedDevice(object sender, PRIRORA.IODevice.DeviceEventArgs e)
        {
            // The cast throws InvalidCastException if a hosted driver is not a DanteDeviceDriver.
            DanteDeviceDriver danteDeviceDriver = (DanteDeviceDriver)e.DeviceDriver;
            danteDeviceDriver.IntegratedIntoEnvironment += this.DeviceDriver_IntegratedIntoEnvironment;
            danteDeviceDriver.NameChanged += this.DeviceDriver_NameChanged;
            danteDeviceDriver.DanteRoutingDeviceHost.ReadyForAudioRouting +=
                this.DanteRoutingDeviceHost_ReadyForAudioRouting;
            this.HandleDeviceAdded(danteDeviceDriver);
        }

        private void HostedDevices_RemovedDevice(object sender, PRIRORA.IODevice.DeviceEventArgs e)
        {
            DanteDeviceDriver danteDeviceDriver = (DanteDeviceDriver)e.DeviceDriver;
            // Removing a handler that has already unsubscribed itself does nothing, so these lines
            // also work after integration or routing readiness has fired.
            danteDeviceDriver.IntegratedIntoEnvironment -= this.DeviceDriver_IntegratedIntoEnvironment;
            danteDeviceDriver.NameChanged -= this.DeviceDriver_NameChanged;
            danteDeviceDriver.DanteRoutingDeviceHost.ReadyForAudioRouting -=
                this.DanteRoutingDeviceHost_ReadyForAudioRouting;
            this.HandleDeviceRemoved(danteDeviceDriver);
        }

        private void DeviceDriver_IntegratedIntoEnvironment(object sender, PRIRORA.IODevice.DeviceEventArgs e)
        {
            // The sender is the driver itself, which tells the handler which device to unhook.
            DanteDeviceDriver device = (DanteDeviceDriver)sender;
            device.IntegratedIntoEnvironment -= this.DeviceDriver_IntegratedIntoEnvironment;
            this.HandleDeviceIntegrated(device);
        }

        private void DeviceDriver_NameChanged(object sender, EventArgs e)
        {
            this.HandleDeviceNameChanged((DanteDeviceDriver)sender);
        }

        private void DanteRoutingDeviceHost_ReadyForAudioRouting(object sender, EventArgs e)
        {
            // Here the sender is the routing host, so the driver is reached through its
            // DeviceDriver property.
            DanteDeviceDriver danteDeviceDriver = ((DanteRoutingDeviceHost)sender).DeviceDriver;
            danteDeviceDriver.DanteRoutingDeviceHost.ReadyForAudioRouting -=
                this.DanteRoutingDeviceHost_ReadyForAudioRouting;

            this.HandleDeviceReadyForAudioRouting(danteDeviceDriver);
        }

        /// <summary>
        /// Every hook is empty by default, and subclasses override only the ones they need.
        /// </summary>
        protected virtual void HandleImportsSatisfied() { }

        protected virtual void HandleDeviceAdded(DanteDeviceDriver danteDeviceDriver) { }

        protected virtual void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver) { }

        protected virtual void HandleDeviceNameChanged(DanteDeviceDriver danteDeviceDriver) { }

        protected virtual void HandleDeviceReadyForAudioRouting(DanteDeviceDriver deviceDriver) { }

        protected virtual void HandleDeviceRemoved(DanteDeviceDriver danteDeviceDriver) { }

        /// <summary>
        /// Nested private exporter that registers as an IServerBootstrapComponent and traces its
        /// own construction.
        /// </summary>
        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export(typeof(IServerBootstrapComponent))]
        private sealed class BootstrapImporter : InitComponentImporter<DeviceComponentBuilder>,
            IServerBootstrapComponent
        {
            // Constructors
            [ImportingConstructor]
            private BootstrapImporter() : base()
            {
                this.TraceConstruction();
            }

            // Methods
            public void TraceConstruction()
            {
                ((IServerBootstrapComponent)this).TraceConstructionExtension();
            }
        }
    }
}
