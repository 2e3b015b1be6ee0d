// The construction of a GPI input's parameter, which the first commit's ConMon builder field stands
// for but nothing assigned.
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;

namespace DanteStageBox.Driver
{
    internal sealed partial class GpiInput
    {
        /// <summary>Builds the input's state (<see cref="GpiInputParameterId"/>), which the box reports.</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<GpiInputParameterId>(this);
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpiInputParameterId>(parameters, Number);
            var all = parameters.Values.ToList();
            all.ConfigureStatePropagationPolicy();
            AttachParameters(all.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
