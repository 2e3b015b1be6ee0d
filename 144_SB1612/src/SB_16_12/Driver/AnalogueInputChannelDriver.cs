/*
 * Drives one analogue input channel that runs in mic or line mode, each mode with its own gain and
 * compensation point. BuildFrom creates a numbered run of channels for a slot. BuildParameters
 * must then be called once, because it fills every field the other members read: the parameter
 * store used by snapshots and the parameters builder, the gain handlers used by
 * UpdateDeviceGainRange, the read-only projector and the ownership enforcer. GainParameter picks
 * the mic or line reset parameter from the current mode, and Dispose releases the projector and
 * the enforcer before the base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_16_12;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver {
	internal sealed class AnalogueInputChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable<AnalogueInputParameterId>, ISnapshottable {
		[NotNull]
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.AnalogueInputChannelDriver");

		private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;
		private SwitchDeviceParameter micMuteSwitchParameter;
		private AnalogueInputModeDeviceParameter inputLevelMapParameter;
		private SignalOverloadFlagDeviceParameter micSignalOverloadFlagParameter;
		private LatchingFlagDeviceParameter lineSignalOverloadFlagParameter;
		/// <summary>
		/// These reset parameters are created in BuildParameters rather than taken from the range
		/// builder's output; GainParameter returns one of them depending on the mode.
		/// </summary>
		private ResetGainCompensationDeviceParameter micModeGainParameter;
		private ResetGainCompensationDeviceParameter lineModeGainParameter;
		private GainAdjustmentHandler micGainAdjustmentHandler;
		private MicModeAutoReadOnlyHandler micModeReadOnlyProjector;
		private GainAdjustmentHandler lineGainAdjustmentHandler;
		private LocalOwnershipEnforcer ownershipEnforcer;
		/// <summary>
		/// Wraps the dictionary built in BuildParameters, including the two reset parameters added
		/// there by hand.
		/// </summary>
		private EnumeratedParametersCollection<AnalogueInputParameterId> propStore;
		private StringDeviceParameter alternativeNameStringParameter;
		private StringDeviceParameter labelStringParameter;
		private GainDeviceParameter micGainParameter;
		private CompensatedGainDeviceParameter micGainCompensationPointParameter;
		private SwitchDeviceParameter micPadSwitchParameter;
		private GainDeviceParameter lineGainParameter;
		private CompensatedGainDeviceParameter lineGainCompensationPointParameter;

		/// <summary>
		/// Numbers channels consecutively from indexNumber, so indexNumber 1 and count 16 give
		/// channels 1 to 16, and count 0 gives an empty array. The factory holds the slot so Select
		/// can take BuildOne as a method group. The asserts check for one non-null channel per
		/// number.
		/// </summary>
		[NotNull]
		public static AnalogueInputChannelDriver[] BuildFrom([NotNull] Slot slot, ushort indexNumber, ushort count) {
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
		/// The null-conditional yields null until BuildParameters has created the enforcer.
		/// </summary>
		[NotNull]
		PRIRORA.DraneNo.IODevice.Ownership.IOwnershipContext PRIRORA.DraneNo.IODevice.Ownership.IOwnable.OwnershipContext => ownershipEnforcer?.OwnershipContext;

		[NotNull]
		public BoolDeviceParameter<bool> MuteSwitch => micMuteSwitchParameter;

		[NotNull]
		public PRIRORA.DraneNo.IODevice.Control.EnumDeviceParameter<AnalogueInputMode> InputLevelSwitch => inputLevelMapParameter;

		[NotNull]
		protected sealed override string ParameterNamePrefix => "SB_16_12.AnalogueInput.";

		[NotNull]
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
			return priroraConMonDeviceParametersBuilder;
		}

		[NotNull]
		EnumeratedParametersCollection<AnalogueInputParameterId> ISnapshottable<AnalogueInputParameterId>.SnapshotParameters => propStore;

		/// <summary>
		/// An explicit interface member isn't reachable as this.TakeSnapshot(), so this binds to
		/// another TakeSnapshot on the instance and does not recurse; ApplySnapshot forwards the
		/// same way.
		/// </summary>
		[NotNull]
		Dictionary<object, object> ISnapshottable.TakeSnapshot() {
			return this.TakeSnapshot();
		}

		bool ISnapshottable.ApplySnapshot(PRIRORA.IODevice.Snapshotting.Snapshot snapshot) {
			return this.ApplySnapshot(snapshot);
		}

		[CanBeNull]
		public override StringDeviceParameter NameParameter => alternativeNameStringParameter;

		[NotNull]
		public sealed override StringDeviceParameter LabelParameter => labelStringParameter;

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
		/// Parameter that controls device channel gain in the mode selected by
		/// <see cref="InputLevelSwitch"/>.
		/// </summary>
		[NotNull]
		public ResetGainCompensationDeviceParameter GainParameter {
			get {
				// With the mode parameter at Mic this returns the mic reset parameter (offset 10);
				// any other mode returns the line one (offset 0). Both fields are set only in
				// BuildParameters, which the assert relies on.
				var gainParameter = (AnalogueInputMode)inputLevelMapParameter.Value == AnalogueInputMode.Mic ? micModeGainParameter : lineModeGainParameter;
				PriroraAssert.Assert(gainParameter != null);
				return gainParameter;
			}
		}

		/// <summary>
		/// Configures said channel's gain modifiers.
		/// </summary>
		public void UpdateDeviceGainRange([NotNull] IntDeviceParameter gainLimit) {
			// Both handlers get the same limit parameter, so the mic and line ranges follow one
			// shared value; the first argument is null for each.
			PriroraAssert.Assert(gainLimit != null);
			// ReSharper disable AssignNullToNotNullAttribute
			micGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainLimit);
			lineGainAdjustmentHandler.ConfigureDeviceGainRangeModifiers(null, gainLimit);
			// ReSharper restore AssignNullToNotNullAttribute
		}

		/// <summary>
		/// Returns flags that will be set when a signal overload occurs on
		/// the analogue input.
		/// </summary>
		[NotNull, ItemNotNull]
		public IEnumerable<BoolDeviceParameter<bool>> SignalOverloadFlags => new BoolDeviceParameter<bool>[] {
			micSignalOverloadFlagParameter,
			lineSignalOverloadFlagParameter
		};

		/// <summary>
		/// Builds the channel's parameters (<see cref="AnalogueInputParameterId"/>): its mic and line
		/// gains with their compensation points and the resets between them, the mic-only switches that
		/// line mode makes read-only, and the channel's own ownership of the parameters subject to it.
		/// </summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter) {
			// The result is copied into a mutable dictionary so the two reset parameters can be
			// stored under their ids before propStore wraps it.
			var built = ParameterRangeBuilder.Instance.BuildParameters<AnalogueInputParameterId>(this).ToDictionary(p => p.Key, p => p.Value);
			alternativeNameStringParameter = (StringDeviceParameter)built[AnalogueInputParameterId.Name];
			labelStringParameter = (StringDeviceParameter)built[AnalogueInputParameterId.Label];
			// The meter slot is assigned before the overload flag so the flag can be linked to it
			// two steps later.
			MeterSlotParameter = (MeterSlotDeviceParameter)built[AnalogueInputParameterId.Level];
			// The LevelClipFlag parameter is both the base's SignalOverloadFlagParameter and the
			// first entry of SignalOverloadFlags; the latching CompensatedSignalClipFlag is the
			// second.
			SignalOverloadFlagParameter = micSignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)built[AnalogueInputParameterId.LevelClipFlag];
			micSignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
			lineSignalOverloadFlagParameter = (LatchingFlagDeviceParameter)built[AnalogueInputParameterId.CompensatedSignalClipFlag];
			micMuteSwitchParameter = (SwitchDeviceParameter)built[AnalogueInputParameterId.Mute];
			inputLevelMapParameter = (AnalogueInputModeDeviceParameter)built[AnalogueInputParameterId.Mode];
			MicGainParameter = (GainDeviceParameter)built[AnalogueInputParameterId.MicGain];
			LineGainParameter = (GainDeviceParameter)built[AnalogueInputParameterId.LineGain];
			PadParameter = (SwitchDeviceParameter)built[AnalogueInputParameterId.Pad];
			MicGainCompensationPointParameter = (CompensatedGainDeviceParameter)built[AnalogueInputParameterId.MicGainCompensationPoint];
			LineGainCompensationPointParameter = (CompensatedGainDeviceParameter)built[AnalogueInputParameterId.LineGainCompensationPoint];
			// A reset puts the mic compensation point 10 dB below the mic gain (the SB 32.24's null offset, 073),
			// the line one at the line gain.
			built[AnalogueInputParameterId.ResetMicGainCompensation] = micModeGainParameter = new DirectResetGainCompensationDeviceParameter(
				this.BuildDeviceParameterContext(nameof(AnalogueInputParameterId.ResetMicGainCompensation)), micGainParameter, micGainCompensationPointParameter, 10);
			// Like the mic reset above, this one takes gain and compensation-point fields assigned
			// earlier, so both resets must follow those assignments; each new object is stored
			// both in the dictionary and in its mode field.
			built[AnalogueInputParameterId.ResetLineGainCompensation] = lineModeGainParameter = new DirectResetGainCompensationDeviceParameter(
				this.BuildDeviceParameterContext(nameof(AnalogueInputParameterId.ResetLineGainCompensation)), lineGainParameter, lineGainCompensationPointParameter, 0);
			// Created after the resets are added, so snapshots, ownership and the parameters
			// builder all see them.
			propStore = new EnumeratedParametersCollection<AnalogueInputParameterId>(built);

			micGainAdjustmentHandler = new GainAdjustmentHandler(micGainParameter);
			lineGainAdjustmentHandler = new GainAdjustmentHandler(lineGainParameter);
			// Gathers every parameter whose id's enum entry carries MicModeOnlyAttribute, dropping
			// entries with a null value, and hands them to the projector with the mode parameter.
			// The lookup goes through built, so a reset id marked this way would be included too.
			micModeReadOnlyProjector = new MicModeAutoReadOnlyHandler(inputLevelMapParameter,
				AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, PRIRORA.DraneNo.PriroraVendor.Annotations.MicModeOnlyAttribute>()
					.Where(entry => entry.Value != null).Select(entry => built[entry.Key]).ToArray());
			// Ownership state comes from the channel's own LocalOwnership parameter, not from the
			// argument; the lambda reads propStore lazily, and propStore is already set at this
			// point.
			ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<AnalogueInputParameterId>(
				(LocalOwnershipStateDeviceParameter)built[AnalogueInputParameterId.LocalOwnership], NetDomains, id => propStore[id]));
			// Passes OwnershipDomainId as well, which the output driver's builder call leaves out.
			priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueInputParameterId>(propStore, Number, OwnershipDomainId);

			var parameters = propStore.Values.ToList();
			parameters.ConfigureStatePropagationPolicy();
			AttachParameters(parameters.ToArray());
			// RefreshName runs after attachment, once the name and label fields hold their
			// parameters; the base build comes last.
			RefreshName();
			base.BuildParameters(localOwnershipParameter);
		}

		public override SeverityTraceSource Trace => TraceSource;

		public override DomainId? OwnershipDomainId => DomainId.AnalogueInputChannel;

		protected sealed override void Dispose(bool disposing) {
			// The projector is disposed before the enforcer; the base Dispose is in finally so it
			// still runs if either one throws.
			try {
				if (disposing) {
					micModeReadOnlyProjector.Dispose();
					ownershipEnforcer.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Private, so channels are made only through BuildFrom.
		/// </summary>
		private AnalogueInputChannelDriver([NotNull] Slot slot, int number)
		: base(new AudioChannelDomainsBuilder(slot, number, 1, RoutingAssignerArgs.IoStyle.Input)) {
		}

		/// <summary>
		/// Holds the slot so BuildOne can be passed to Select without a closure.
		/// </summary>
		private sealed class ChannelFactory {
			[UsedImplicitly]
			public Slot slot;

			[NotNull]
			internal AnalogueInputChannelDriver BuildOne(int number) {
				return new AnalogueInputChannelDriver(slot, number);
			}
		}
	}
}
