/*
 * Lazily creates one shared instance that, once given a device monitor, listens for devices
 * joining the Dante host. For each Dante driver that joins and has a clear-all-attention
 * parameter, it goes from the driver's host index to that parameter's controller. When the
 * controller's generic function is boolean, it registers that function with the global
 * attention-LED clearing function. ExtractDrive has to run before such devices join, because only
 * events raised after it subscribes are handled.
 */
using System;
using JetBrains.Annotations;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    internal class EmulatorInfoPaneEditor
    {
        private EmulatorInfoPaneEditor()
        {
        }

        private static readonly Lazy<EmulatorInfoPaneEditor> Instance = new Lazy<EmulatorInfoPaneEditor>(() => new EmulatorInfoPaneEditor());
        public static EmulatorInfoPaneEditor ConnectDevice => Instance.Value;

        private ProjectEditorPaneEditor devicesMonitor;

        internal void ExtractDrive([NotNull] ProjectEditorPaneEditor valuesDisposed)
        {
            // A second call fails this assertion.
            PriroraAssert.Assert(devicesMonitor == null);

            devicesMonitor = valuesDisposed;
            DanteDevicesHost.Instance.HostedDevices.HostedDeviceIntegrated += HandleHostedDeviceIntegrated;
        }

        private void HandleHostedDeviceIntegrated(object sender, [NotNull] DeviceEventArgs args)
        {
            if (args.DeviceDriver is DanteDeviceDriver danteDeviceDriver)
            {
                DeviceParameter clearAllParameter = danteDeviceDriver.GetClearAllAttentionDeviceParameter();
                if (clearAllParameter != null)
                {
                    // Any step can yield null: there may be no controller at that index, no
                    // controller for the parameter, or a function that is not boolean. A null at
                    // any step skips registration.
                    BoolGenericFunction clearFunction = devicesMonitor.GetDeviceControllerForHostingIndex(danteDeviceDriver.IndexOnHost)?.GetParameterControllerForParameter(clearAllParameter.NetParameter)?.GenericFunction as BoolGenericFunction;
                    if (clearFunction != null)
                    {
                        GlobalClearAllAttentionLedsFunction.Instance.RegisterAttentionLedsClearingFunction(clearFunction);
                    }
                }
            }
        }
    }
}
