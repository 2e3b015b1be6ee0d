// The construction of the driver's own parameters, which the first commit's fields hold and its
// overrides use (the GPO ownership macros, the parameter list and its ConMon builder) but nothing
// assigned. The HC's device ids (083) have no sync switch and no device ownership, so those fields
// stay unset.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRORA.DanteHC;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace DanteHC.Driver
{
    internal abstract partial class DanteHcDeviceDriverBase
    {
        /// <summary>
        /// Builds one parameter per <see cref="DeviceParameterId"/>, named "DanteHC.Device.&lt;id&gt;":
        /// the name and GPIO-fitted flag (read-only), the three macros over all GPOs, and the reset.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
            var name = new StringDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.Name)));
            var gpioFitted = new SwitchDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.GpioFitted)), true);
            name.UpdateReadOnly(ReadOnlyAttribute.Yes, true);
            gpioFitted.UpdateReadOnly(ReadOnlyAttribute.Yes, true);
            gpiDisableMacroParameter = new OwnAllUnownedDomainsDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.OwnAllUnownedGpos)));
            gpiEnableMacroParameter = new OwnOrTakeAllDomainsDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.OwnOrTakeAllGpos)));
            gpiDisableOrOnMacroParameter = new ReleaseAllOwnedDomainsDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.ReleaseAllOwnedGpos)));
            var parameters = new Dictionary<DeviceParameterId, DeviceParameter>
            {
                { DeviceParameterId.Name, name },
                { DeviceParameterId.GpioFitted, gpioFitted },
                { DeviceParameterId.OwnAllUnownedGpos, gpiDisableMacroParameter },
                { DeviceParameterId.OwnOrTakeAllGpos, gpiEnableMacroParameter },
                { DeviceParameterId.ReleaseAllOwnedGpos, gpiDisableOrOnMacroParameter },
                { DeviceParameterId.DeviceReset, new ResetDeviceMacroDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.DeviceReset))) },
            };
            _deviceParameters = parameters.Values.ToList();
            _deviceParameters.ConfigureStatePropagationPolicy();
            deviceParametersBuilder = new PriroraConMonDeviceParametersBuilder<DeviceParameterId>(new EnumeratedParametersCollection<DeviceParameterId>(parameters));
            base.BuildDeviceParameters();
        }
    }
}
