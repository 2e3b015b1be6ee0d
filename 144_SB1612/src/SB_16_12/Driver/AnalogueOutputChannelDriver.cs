/*
 * Drives one analogue output channel. BuildFrom makes a numbered run of channels for a slot.
 * BuildParameters must be called once after construction, because it fills the parameter store and
 * the name, label, meter and overload fields that the other members return. Snapshots run over
 * that store through the explicit ISnapshottable members. Unlike the input drivers, it keeps no
 * gain handlers, mode or ownership enforcer of its own.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SB_16_12;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SB_16_12.Driver {
	internal sealed class AnalogueOutputChannelDriver : PRIRORA.DraneNo.IODevice.AudioOutputChannel, ISnapshottable<AnalogueOutputParameterId>, ISnapshottable {
		[NotNull]
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.AnalogueOutputChannelDriver");

		private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;
		private EnumeratedParametersCollection<AnalogueOutputParameterId> propStore;
		private StringDeviceParameter alternativeNameStringParameter;
		private StringDeviceParameter labelStringParameter;

		/// <summary>
		/// The new modifier hides a BuildFrom inherited from the base. As with the inputs,
		/// indexNumber 3 and count 2 give channels 3 and 4, and count 0 gives an empty array.
		/// </summary>
		[NotNull]
		public new static AnalogueOutputChannelDriver[] BuildFrom([NotNull] Slot slot, ushort indexNumber, ushort count) {
			var args = new ChannelFactory { slot = slot };
			PriroraAssert.Assert(args.slot != null, "slot != null");
			var returnValue = Enumerable.Range(indexNumber, count).Select(args.BuildOne).ToArray();
			PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
			PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, x => x != null), "returnValue.All(!null)");
			return returnValue;
		}

		protected sealed override string ParameterNamePrefix => "SB_16_12.AnalogueOutput.";

		[NotNull]
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
			return priroraConMonDeviceParametersBuilder;
		}

		[NotNull]
		EnumeratedParametersCollection<AnalogueOutputParameterId> ISnapshottable<AnalogueOutputParameterId>.SnapshotParameters => propStore;

		/// <summary>
		/// An explicit interface member isn't reachable as this.TakeSnapshot(), so this binds to
		/// another TakeSnapshot on the instance and does not recurse.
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

		/// <summary>Builds the channel's parameters (<see cref="AnalogueOutputParameterId"/>).</summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter) {
			propStore = ParameterRangeBuilder.Instance.BuildParameters<AnalogueOutputParameterId>(this);
			alternativeNameStringParameter = (StringDeviceParameter)propStore[AnalogueOutputParameterId.Name];
			labelStringParameter = (StringDeviceParameter)propStore[AnalogueOutputParameterId.Label];
			// The meter slot must be set first, because the overload flag is linked to it two
			// lines down.
			MeterSlotParameter = (MeterSlotDeviceParameter)propStore[AnalogueOutputParameterId.Level];
			SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)propStore[AnalogueOutputParameterId.SignalClipFlag];
			SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
			// Built without an ownership domain id, unlike the builders in the input drivers.
			priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<AnalogueOutputParameterId>(propStore, Number);

			var parameters = propStore.Values.ToList();
			parameters.ConfigureStatePropagationPolicy();
			AttachParameters(parameters.ToArray());
			// RefreshName follows attachment, when the name and label parameters are set; the base
			// build runs last.
			RefreshName();
			base.BuildParameters(localOwnershipParameter);
		}

		public override SeverityTraceSource Trace => TraceSource;

		private AnalogueOutputChannelDriver([NotNull] Slot slot, int number)
		: base(new AudioChannelDomainsBuilder(slot, number, 1, RoutingAssignerArgs.IoStyle.Output)) {
		}

		/// <summary>
		/// Carries the slot into BuildOne so Select can use it as a method group.
		/// </summary>
		private sealed class ChannelFactory {
			[NotNull]
			// ReSharper disable once NotNullMemberIsNotInitialized
			public Slot slot;

			[NotNull]
			internal AnalogueOutputChannelDriver BuildOne(int number) {
				return new AnalogueOutputChannelDriver(slot, number);
			}
		}
	}
}
