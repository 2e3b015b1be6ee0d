// The construction of a compensated input's parameters, which the first commit's fields hold (the
// gains, flags, adjustment handlers, name, label and ConMon builder) but nothing assigned.
using System.Linq;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DanteStageBox.Annotations;

namespace PRIRORA.DanteStageBox.Driver
{
	internal sealed partial class CompensatedInputChannelDriver
	{
		/// <summary>
		/// Builds one parameter per <see cref="CompensatedAudioInputChannelParameterId"/>: what the box
		/// compensates, which the channel shows (its gains and switches are read-only).
		/// </summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
		{
			var parameters = ParameterRangeBuilder.Instance.BuildParameters<CompensatedAudioInputChannelParameterId>(this);
			m_nameParameter = (StringDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.Name];
			m_labelParameter = (StringDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.Label];
			MeterSlotParameter = (MeterSlotDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.Level];
			SignalOverloadFlagParameter = m_signalOverloadParameter = (SignalOverloadFlagDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.LevelClipFlag];
			m_signalOverloadParameter.MeterSlotParameter = MeterSlotParameter;
			m_latchingFlagParameter = (LatchingFlagDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.CompensatedSignalClipFlag];
			m_switchParameter = (SwitchDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.Attention];
			m_gainParameter = (GainDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.MicGain];
			m_gainAdjustmentHandler = new GainAdjustmentHandler(m_gainParameter);
			m_secondaryGainAdjustmentHandler = new GainAdjustmentHandler((GainDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.LineGain]);
			m_conMonParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<CompensatedAudioInputChannelParameterId>(parameters, Number, OwnershipDomainId);

			var all = parameters.Values.ToList();
			all.ConfigureStatePropagationPolicy();
			AttachParameters(all.ToArray());
			m_gainAdjustmentHandler.ConfigureChannelGainRangeModifiers((SwitchDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.Pad],
				System.Math.Abs(MicGainPadAmountAttribute.PadAmountDecibels), (SwitchDeviceParameter)parameters[CompensatedAudioInputChannelParameterId.AutoPadEnable]);
			RefreshName();
			base.BuildParameters(localOwnershipParameter);
		}
	}
}
