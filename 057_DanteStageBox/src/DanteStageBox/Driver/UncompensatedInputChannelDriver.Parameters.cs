// The construction of an analogue input's parameters, which the first commit's fields hold (the
// gains, switches and flags, the read-only handlers, the ownership enforcer, the snapshot
// collection and the ConMon builder) but nothing assigned.
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
	internal sealed partial class UncompensatedInputChannelDriver
	{
		/// <summary>
		/// Builds one parameter per <see cref="AnalogueInputParameterId"/> (the gain compensation
		/// resets over the gain and point their <see cref="GainCompensationResetterAttribute"/>
		/// names); the mic gain is the gain its adjustment handler and the gain sweep drive, the pad
		/// shifts its range, and the channel's own ownership governs the parameters subject to it.
		/// </summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
		{
			var built = ParameterRangeBuilder.Instance.BuildParameters<AnalogueInputParameterId>(this).ToDictionary(p => p.Key, p => p.Value);
			m_name = (StringDeviceParameter)built[AnalogueInputParameterId.Name];
			m_label = (StringDeviceParameter)built[AnalogueInputParameterId.Label];
			MeterSlotParameter = (MeterSlotDeviceParameter)built[AnalogueInputParameterId.Level];
			SignalOverloadFlagParameter = m_overload = (SignalOverloadFlagDeviceParameter)built[AnalogueInputParameterId.LevelClipFlag];
			m_overload.MeterSlotParameter = MeterSlotParameter;
			m_clip = (LatchingFlagDeviceParameter)built[AnalogueInputParameterId.CompensatedSignalClipFlag];
			m_reset = (SwitchDeviceParameter)built[AnalogueInputParameterId.Attention];
			m_analogueInputMode = (AnalogueInputModeDeviceParameter)built[AnalogueInputParameterId.Mode];
			m_wallVolume = (GainDeviceParameter)built[AnalogueInputParameterId.MicGain];
			LineGainParameter = (GainDeviceParameter)built[AnalogueInputParameterId.LineGain];
			PadParameter = (SwitchDeviceParameter)built[AnalogueInputParameterId.Pad];
			AutoPadParameter = (SwitchDeviceParameter)built[AnalogueInputParameterId.AutoPadEnable];
			MicGainCompensationPointParameter = (CompensatedGainDeviceParameter)built[AnalogueInputParameterId.MicGainCompensationPoint];
			foreach (var resetter in AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, GainCompensationResetterAttribute>().Where(entry => entry.Value != null))
			{
				built[resetter.Key] = new DirectResetGainCompensationDeviceParameter(
					new ParameterContext { Host = this, Name = typeof(AnalogueInputParameterId) + "." + resetter.Key },
					(DecibelValueDeviceParameter)built[resetter.Value.CompensatedGainParameterId],
					(DecibelValueDeviceParameter)built[resetter.Value.CompensationPointParameterId],
					resetter.Value.GainBeforeCompensation);
			}
			m_lastGainAdjustment = (ResetGainCompensationDeviceParameter)built[AnalogueInputParameterId.ResetMicGainCompensation];
			m_lastGainAdjustmentPSU = (ResetGainCompensationDeviceParameter)built[AnalogueInputParameterId.ResetLineGainCompensation];
			m_propStore = new EnumeratedParametersCollection<AnalogueInputParameterId>(built);

			m_gainAdjuster = new GainAdjustmentHandler(m_wallVolume);
			AUTOPAD_Handler = new AutoPadReadOnlyHandler(AutoPadParameter, Marked<ReadOnlyWhileAutoPadEngagedAttribute>(built));
			m_resetDisposable = new MicModeAutoReadOnlyHandler(m_analogueInputMode, Marked<MicModeOnlyAttribute>(built));
			m_autoPadDisposable = new AuditionAutoReadOnlyHandler((SwitchDeviceParameter)built[AnalogueInputParameterId.Audition], Marked<ReadOnlyDuringAuditionAttribute>(built));
			m_ownershipContext = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<AnalogueInputParameterId>(
				(LocalOwnershipStateDeviceParameter)built[AnalogueInputParameterId.LocalOwnership], NetDomains, id => m_propStore[id]));
			m_builder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueInputParameterId>(m_propStore, Number, OwnershipDomainId);

			var parameters = m_propStore.Values.ToList();
			parameters.ConfigureStatePropagationPolicy();
			AttachParameters(parameters.ToArray());
			// The pad shifts the mic gain's range by the pad amount once the pad's net parameter exists.
			m_gainAdjuster.ConfigureChannelGainRangeModifiers(PadParameter, System.Math.Abs(MicGainPadAmountAttribute.PadAmountDecibels), AutoPadParameter);
			RefreshName();
			base.BuildParameters(localOwnershipParameter);
		}

		/// <summary>The parameters whose ids carry <typeparamref name="TAttribute"/>.</summary>
		private static DeviceParameter[] Marked<TAttribute>(Dictionary<AnalogueInputParameterId, DeviceParameter> built) where TAttribute : System.Attribute =>
			AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, TAttribute>().Where(entry => entry.Value != null).Select(entry => built[entry.Key]).ToArray();
	}
}
