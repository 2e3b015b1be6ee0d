// The construction of an analogue output's parameters, which the first commit's fields hold (the
// snapshot collection, the attention switch, the name and label, the ConMon builder) but nothing
// assigned.
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace DanteStageBox.Driver
{
    internal sealed partial class AnalogueOutputChannelDriver
    {
        /// <summary>Builds one parameter per <see cref="AnalogueOutputParameterId"/>.</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            eParameters = ParameterRangeBuilder.Instance.BuildParameters<AnalogueOutputParameterId>(this);
            nameParameter = (StringDeviceParameter)eParameters[AnalogueOutputParameterId.Name];
            labelParameter = (StringDeviceParameter)eParameters[AnalogueOutputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)eParameters[AnalogueOutputParameterId.Level];
            SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)eParameters[AnalogueOutputParameterId.SignalClipFlag];
            SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
            muteParameter = (SwitchDeviceParameter)eParameters[AnalogueOutputParameterId.Attention];
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueOutputParameterId>(eParameters, Number);

            var parameters = eParameters.Values.ToList();
            parameters.ConfigureStatePropagationPolicy();
            AttachParameters(parameters.ToArray());
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
