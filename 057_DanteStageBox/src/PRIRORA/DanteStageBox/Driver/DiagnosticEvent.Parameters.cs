// The construction of a diagnostic event's parameter, which the first commit's ConMon builder field
// stands for but nothing assigned.
using System.Linq;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;

namespace PRIRORA.DanteStageBox.Driver
{
    public sealed partial class DiagnosticEvent
    {
        /// <summary>Builds the event's count (<see cref="DiagnosticEventParameterId"/>), which the box reports.</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<DiagnosticEventParameterId>(this);
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DiagnosticEventParameterId>(parameters, Number);
            var all = parameters.Values.ToList();
            all.ConfigureStatePropagationPolicy();
            AttachParameters(all.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
