// The construction of a GPI input's parameter, which the first commit's ConMon builder field
// stands for but nothing assigned.
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo;

namespace MadiBridge.Driver {
    internal sealed partial class GpiInput {
        /// <summary>
        /// Builds the input's state, "MadiBridge.GpioInput.State", which the device reports and
        /// nothing here writes.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter) {
            var state = new SwitchDeviceParameter(this.BuildDeviceParameterContext("State"));
            state.UpdateReadOnly(this, state: true);
            _priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceParametersProvider(new[] {
                this.BuildPriroraConMonParameter(ParameterId.GpiState, state, new VersionedActionHistory(Enumerable.Empty<ISpecifiesVersionedAction>()))
            });
            var parameters = new DeviceParameter[] { state };
            parameters.ConfigureStatePropagationPolicy();
            AttachParameters(parameters);
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
