using System;
using JetBrains.Annotations;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;
using PRIRORA.UtilsLib;
using DraneNo.IODevice.GenericControl;

#pragma warning restore 1591 // Missing XML comment for publicly visible type or member
[assembly: AssemblyInfo("$Rev: 50849 $")]

namespace DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// The constructor argument is accepted and ignored; the attribute only has to exist so the
    /// assembly-level attribute above compiles.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}

namespace DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// Registers the clear-all-attention-leds function of each integrated Dante device with the <see cref="GlobalClearAllAttentionLedsFunction"/>.
    /// </summary>
    internal class GlobalClearAllAttentionLedsPluginController
    {
        #region Class Data and Constructors
        /// <summary>
        /// The controller that was initialised—responsible for the Dante device specific operations.
        /// </summary>
        [CanBeNull] private DanteDevicesMonitor controller;

        /// <summary>
        /// private constructor for singleton behaviour
        /// </summary>
        private GlobalClearAllAttentionLedsPluginController()
        {
        }
        #endregion

        /// <summary>
        /// a static instance of the singleton of the GlobalClearAllAttentionLedsPluginController class for when it is needed by plugin 
        /// </summary>
        [NotNull] private static readonly Lazy<GlobalClearAllAttentionLedsPluginController> instance =
            new Lazy<GlobalClearAllAttentionLedsPluginController>(() => new GlobalClearAllAttentionLedsPluginController());

        /// <summary>
        /// The GlobalClearAllAttentionLedsPluginController singleton used to implement global clearing of attention leds.
        /// </summary>
        [NotNull] public static GlobalClearAllAttentionLedsPluginController ResolveTreeNode
        {
            // Lazy creates the single instance on first access, so no work is done until the
            // plugin asks for it.
            get { return instance.Value; }
        }

        /// <summary>
        /// puts in place the functionality to deal with situations where a device has been integrated.
        /// </summary>
        /// <param name="controller">
        /// The controller to take ownership of.
        /// </param>
        internal void PublishQueue(DanteDevicesMonitor controller)
        {
            // Only one controller may be attached; a second call would subscribe the integration
            // handler a second time and register devices twice.
            PriroraAssert.Assert(this.controller == null);
            this.controller = controller;
            // The handler is added after the controller is stored, because the handler
            // dereferences the controller for every integrated device.
            DanteDevicesHost.Instance.HostedDevices.HostedDeviceIntegrated += HostedDeviceIntegrated;
        }

        /// <summary>
        /// registers the clear-all-attention function of the integrated device with the GlobalClearAllAttentionLeds function
        /// </summary>
        /// <param name="sender">
        /// The collection that has been updated with the new device.
        /// </param>
        /// <param name="e">
        /// The details of the integrated device.
        /// </param>
        private void HostedDeviceIntegrated(object sender, DeviceEventArgs e)
        {
            // Update GlobalClearAllAttendtionLeds if given device is a dante device.
            DanteDeviceDriver danteDeviceDriver = e.DeviceDriver as DanteDeviceDriver;
            // Devices that are not Dante devices have no clear-all-attention parameter and are
            // ignored.
            if (danteDeviceDriver == null)
            {
                return;
            }

            var danteFirmwarePage = danteDeviceDriver.GetClearAllAttentionDeviceParameter();
            // A Dante device without the clear-all-attention parameter is skipped.
            if (danteFirmwarePage == null)
            {
                return;
            }

            // Either lookup may yield null; the null-conditional chain lets a missing device or
            // parameter controller fall through to the type test below.
            var parameterController = controller.GetDeviceControllerForHostingIndex(
                (int)danteDeviceDriver.IndexOnHost)?.GetParameterControllerForParameter(danteFirmwarePage.NetParameter);
            // Only a boolean function can be registered with the global clear function; anything
            // else, including null, is skipped.
            if (!(parameterController?.GenericFunction is BoolGenericFunction getClearAllAttention))
            {
                return;
            }

            GlobalClearAllAttentionLedsFunction.Instance.RegisterAttentionLedsClearingFunction(getClearAllAttention);
        }
    }
}
