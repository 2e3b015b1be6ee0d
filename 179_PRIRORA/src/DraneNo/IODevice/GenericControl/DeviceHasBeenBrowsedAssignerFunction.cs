using System;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;

namespace DraneNo.IODevice.GenericControl
{
    /// <summary>
    /// The part of a control page that shows whether or not a given device has been browsed.
    /// </summary>
    internal sealed class DeviceHasBeenBrowsedAssignerFunction : DeviceStatusAssignerFunction
    {
        /// <summary>
        /// Constructs a new DeviceHasBeenBrowsedAssignerFunction instance.
        /// </summary>
        /// <param name="functionId">
        /// The new function's <see cref="GenericFunction.FunctionId"/>.
        /// </param>
        public DeviceHasBeenBrowsedAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.Led, LedValueEventArgs.Off)
        {
        }

        #region Overrideds

        /// <see cref="DeviceStatusAssignerFunction.HandleDeviceChanged"/>
        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            // The base class runs its device-change handling first, then this class moves its own
            // subscription.
            base.HandleDeviceChanged(oldDeviceDriver);

            if (oldDeviceDriver != null)
            {
                // Detach from the previous device so its browse changes no longer refresh this
                // LED.
                oldDeviceDriver.HasBeenBrowsedChanged -= DeviceHasBeenBrowsedChanged;
            }

            DanteDeviceDriver deviceDriver = DanteDeviceDriver;
            if (deviceDriver != null)
            {
                // Subscribe to the current device so a change in its browsed state refreshes the
                // LED.
                deviceDriver.HasBeenBrowsedChanged += DeviceHasBeenBrowsedChanged;
            }
        }

        private void DeviceHasBeenBrowsedChanged(object sender, EventArgs e)
        {
            // Refresh is expected to end in RefreshDisplays, which recomputes the LED.
            Refresh();
        }

        /// <see cref="GenericFunctionTemplate.RefreshDisplays"/>
        protected override void RefreshDisplays()
        {
            SendToDisplays(GetLedValue());
        }

        /// <summary>
        /// The LED is on only when a device is attached and has been browsed; every other case is
        /// off.
        /// </summary>
        private LedValueEventArgs GetLedValue()
        {
            var deviceDriver = DanteDeviceDriver;
            if (deviceDriver == null)
            {
                return LedValueEventArgs.Off;
            }

            if (!deviceDriver.HasBeenBrowsed)
            {
                return LedValueEventArgs.Off;
            }

            return LedValueEventArgs.On;
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// Summary ={Factory passes that is responsible for building and connecting the appropriate components.}
        /// </summary>
        public class Factory : IBuildsDeviceControlComponent //NO_BUILD Code used by task system.
        {
            #region IBuildsDeviceControlComponent Members

            /// <see cref="IBuildsDeviceControlComponent.Build"/>
            IDeviceControlComponent IBuildsDeviceControlComponent.Build(AssignerRegularity previousInstanceId, int length)
            {
                // "DeviceHasBeenBrowsed" names the function built for this component.
                return new DeviceHasBeenBrowsedAssignerFunction(new FunctionId("DeviceHasBeenBrowsed", previousInstanceId, length));
            }
            #endregion
        }
        #endregion
    }
}
