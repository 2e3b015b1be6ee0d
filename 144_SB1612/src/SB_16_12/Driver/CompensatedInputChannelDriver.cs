/*
 * Drives one compensated analogue input channel built from CompensatedAnalogueInputParameterId,
 * with mic and line gains, their compensation points, a pad and a mute switch. BuildFrom makes a
 * numbered run of channels for a slot. BuildParameters must be called once afterwards, because it
 * fills the fields, the two gain handlers that UpdateDeviceGainRange configures, and the
 * parameters builder. Compared with AnalogueInputChannelDriver, it has no mode switch, reset
 * parameters, read-only projector, ownership enforcer, snapshot support or Dispose override.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;

using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.SB_16_12;

namespace SB_16_12.Driver {
	internal sealed class CompensatedInputChannelDriver : AudioInputChannel, ITransmittedChannel {
		[NotNull]
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.CompensatedInputChannelDriver");

		private IBuildsPriroraConMonDeviceParameters priroraParametersBuilder;
		private SwitchDeviceParameter micMuteSwitchParameter;
		private SignalOverloadFlagDeviceParameter micSignalOverloadFlagParameter;
		private LatchingFlagDeviceParameter lineSignalOverloadFlagParameter;
		private GainAdjustmentHandler micGainAdjustmentHandler;
		private GainAdjustmentHandler lineGainAdjustmentHandler;
		private StringDeviceParameter alternativeNameStringParameter;
		private StringDeviceParameter labelStringParameter;
		private GainDeviceParameter micGainParameter;
		private CompensatedGainDeviceParameter micGainCompensationPointParameter;
		private SwitchDeviceParameter micPadSwitchParameter;
		private GainDeviceParameter lineGainParameter;
		private CompensatedGainDeviceParameter lineGainCompensationPointParameter;

		/// <summary>
		/// Channel numbers run from indexNumber for count entries, so 5 and 4 give 5, 6, 7 and 8;
		/// count 0 yields an empty array and the asserts still pass.
		/// </summary>
		[NotNull]
		public new static CompensatedInputChannelDriver[] BuildFrom([NotNull] Slot slot, ushort indexNumber, ushort count) {
			var args = new ChannelFactory { slot = slot };
			PriroraAssert.Assert(args.slot != null, "slot != null");
			var returnValue = Enumerable.Range(indexNumber, count).Select(args.BuildOne).ToArray();
			PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
			PriroraAssert.Assert(
				PriroraAssert.ForAll(returnValue, x => x != null),
				"One or more result entries are null."
			);
			return returnValue;
		}

		/// <summary>
		/// Returns the Mute parameter, which is null until BuildParameters has run.
		/// </summary>
		[NotNull]
		public BoolDeviceParameter<bool> MuteSwitch => micMuteSwitchParameter;

		protected sealed override string ParameterNamePrefix => "SB_16_12.CompensatedAnalogueInput.";

		[NotNull]
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
			return priroraParametersBuilder;
		}

		[CanBeNull]
		public override StringDeviceParameter NameParameter => alternativeNameStringParameter;

		[NotNull]
		public sealed override StringDeviceParameter LabelParameter => labelStringParameter;

		/// <summary>
		/// The setters are private and only BuildParameters assigns these, so they stay null before
		/// it runs.
		/// </summary>
		[CanBeNull]
		internal GainDeviceParameter MicGainParameter {
			get { return micGainParameter; }
			private set { micGainParameter = value; }
		}

		[CanBeNull]
		private CompensatedGainDeviceParameter MicGainCompensationPointParameter {
			get { return micGainCompensationPointParameter; }
			set { micGainCompensationPointParameter = value; }
		}

		[CanBeNull]
		private SwitchDeviceParameter PadParameter {
			get { return micPadSwitchParameter; }
			set { micPadSwitchParameter = value; }
		}

		[CanBeNull]
		internal GainDeviceParameter LineGainParameter {
			get { return lineGainParameter; }
			private set { lineGainParameter = value; }
		}

		[CanBeNull]
		private CompensatedGainDeviceParameter LineGainCompensationPointParameter {
			get { return lineGainCompensationPointParameter; }
			set { lineGainCompensationPointParameter = value; }
		}

		/// <summary>
		/// Configures said channel's gain modifiers.
		/// </summary>
		public void UpdateDeviceGainRange([NotNull] IntDeviceParameter gainLimit) {
			// The same limit parameter goes to both handlers, with null as the first argument each
			// time.
			PriroraAssert.Assert(gainLimit != null);
			// ReSharper disable AssignNullToNotNullAttribute
			micGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainLimit);
			lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainLimit);
			// ReSharper restore AssignNullToNotNullAttribute
		}

		/// <summary>
		/// Builds the channel's parameters (<see cref="CompensatedAnalogueInputParameterId"/>): the gains
		/// and compensation points that the box compensates, which the channel shows.
		/// </summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter) {
			// The builder's collection is used as it is, since no parameters are added here; it
			// feeds both the field assignments and the parameters builder.
			var parameters = ParameterRangeBuilder.Instance.BuildParameters<CompensatedAnalogueInputParameterId>(this);
			alternativeNameStringParameter = (StringDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Name];
			labelStringParameter = (StringDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Label];
			// The meter slot is assigned first so the overload flag can be linked to it just
			// after.
			MeterSlotParameter = (MeterSlotDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Level];
			// The LevelClipFlag parameter is both the base's SignalOverloadFlagParameter and the
			// first entry of SignalOverloadFlags.
			SignalOverloadFlagParameter = micSignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[CompensatedAnalogueInputParameterId.LevelClipFlag];
			micSignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
			lineSignalOverloadFlagParameter = (LatchingFlagDeviceParameter)parameters[CompensatedAnalogueInputParameterId.CompensatedSignalClipFlag];
			micMuteSwitchParameter = (SwitchDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Mute];
			MicGainParameter = (GainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.MicGain];
			LineGainParameter = (GainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.LineGain];
			PadParameter = (SwitchDeviceParameter)parameters[CompensatedAnalogueInputParameterId.Pad];
			MicGainCompensationPointParameter = (CompensatedGainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.MicGainCompensationPoint];
			LineGainCompensationPointParameter = (CompensatedGainDeviceParameter)parameters[CompensatedAnalogueInputParameterId.LineGainCompensationPoint];
			// The handlers need the gain fields set above, so they must come after the property
			// assignments.
			micGainAdjustmentHandler = new GainAdjustmentHandler(micGainParameter);
			lineGainAdjustmentHandler = new GainAdjustmentHandler(lineGainParameter);
			// Passes OwnershipDomainId, which is AnalogueInputChannel, the same as for the plain
			// analogue input.
			priroraParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<CompensatedAnalogueInputParameterId>(parameters, Number, OwnershipDomainId);

			var attached = parameters.Values.ToList();
			attached.ConfigureStatePropagationPolicy();
			AttachParameters(attached.ToArray());
			// Runs after attachment, once the name and label are set; the base build comes last.
			RefreshName();
			base.BuildParameters(localOwnershipParameter);
		}

		/// <summary>
		/// Shares the AnalogueInputChannel domain with AnalogueInputChannelDriver.
		/// </summary>
		public override DomainId? OwnershipDomainId => DomainId.AnalogueInputChannel;

		/// <summary>
		/// Returns flags that will be set when a signal overload occurs on
		/// the analogue input.
		/// </summary>
		[NotNull, ItemNotNull]
		public IEnumerable<BoolDeviceParameter<bool>> SignalOverloadFlags => new BoolDeviceParameter<bool>[] {
			micSignalOverloadFlagParameter,
			lineSignalOverloadFlagParameter
		};

		public override SeverityTraceSource Trace => TraceSource;

		/// <summary>
		/// Uses the compensated domains builder rather than the plain input's
		/// AudioChannelDomainsBuilder; the constructor is private so only BuildFrom creates
		/// channels.
		/// </summary>
		private CompensatedInputChannelDriver([NotNull] Slot slot, int number)
		: base(new CompensatedAudioChannelDomainsBuilder(slot, number, 1, RoutingAssignerArgs.IoStyle.Input)) {
		}

		/// <summary>
		/// Holds the slot so BuildOne works as a method group in Select.
		/// </summary>
		private sealed class ChannelFactory {
			[UsedImplicitly]
			public Slot slot;

			[NotNull]
			internal CompensatedInputChannelDriver BuildOne(int number) {
				return new CompensatedInputChannelDriver(slot, number);
			}
		}
	}
}
