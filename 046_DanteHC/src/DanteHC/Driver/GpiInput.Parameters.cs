// The construction of a GPI input's parameter, which the first commit's ConMon builder field
// stands for but nothing assigned.
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.DanteHC;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace DanteHC.Driver
{
    internal sealed partial class GpiInput
    {
        /// <summary>
        /// Builds the input's state (<see cref="GpiInputParameterId"/>), "DanteHC.GpioInput.State",
        /// which the device reports and nothing here writes.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var state = new SwitchDeviceParameter(this.BuildDeviceParameterContext(nameof(GpiInputParameterId.State)));
            state.UpdateReadOnly(ReadOnlyAttribute.Yes, true);
            var parameters = new Dictionary<GpiInputParameterId, DeviceParameter> { { GpiInputParameterId.State, state } };
            deviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpiInputParameterId>(new EnumeratedParametersCollection<GpiInputParameterId>(parameters), Number);
            var all = new DeviceParameter[] { state };
            all.ConfigureStatePropagationPolicy();
            AttachParameters(all);
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
