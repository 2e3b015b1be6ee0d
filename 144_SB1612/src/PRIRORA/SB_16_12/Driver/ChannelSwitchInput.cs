/*
 * Represents one audio input of the channel switch as a Dante device IO whose parameters come from
 * the ChannelSwitchInputParameterId enum. The constructor only sets up the network domains.
 * BuildParameters must run next, because it creates the parameter store that three things read:
 * the snapshot members, the ownership enforcer and the builder returned by
 * GetPriroraConMonDeviceParametersBuilder. Dispose releases the enforcer before handing on to the
 * base class.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Control;
using System.Linq;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SB_16_12.Driver {
	public class ChannelSwitchInput : DanteDeviceIO, ISnapshottable<ChannelSwitchInputParameterId>, ISnapshottable {
		[NotNull]
		private static readonly Severity.SeverityTraceSource TraceSource = new Severity.SeverityTraceSource("SB_16_12.Driver.ChannelSwitchInput");
		[NotNull]
		private LocalOwnershipEnforcer ownershipEnforcer;

		private IBuildsPriroraConMonDeviceParameters priroraParametersBuilder;

		/// <summary>
		/// Filled by BuildParameters and null until then, so the snapshot view and the ownership
		/// lookup both depend on that call having run.
		/// </summary>
		private EnumeratedParametersCollection<ChannelSwitchInputParameterId> childpropStore;

		[NotNull]
		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
			return priroraParametersBuilder;
		}

		public ChannelSwitchInput([NotNull] Slot slot, int number)
			: base(new DeviceIODomainsBuilder(slot, number, 1, RoutingAssignerArgs.IoStyle.Input, IONet.Signals.Audio, 1)) {
		}

		[NotNull]
		protected override string ParameterNamePrefix { get; } = "SB_16_12.ChannelSwitch.";

		[NotNull]
		EnumeratedParametersCollection<ChannelSwitchInputParameterId> ISnapshottable<ChannelSwitchInputParameterId>.SnapshotParameters => childpropStore;

		/// <summary>
		/// An explicit interface member can't be called as this.TakeSnapshot(), so this call binds
		/// to another TakeSnapshot reachable on the instance and does not recurse; ApplySnapshot
		/// below forwards the same way.
		/// </summary>
		[NotNull]
		Dictionary<object, object> ISnapshottable.TakeSnapshot() {
			return this.TakeSnapshot();
		}

		bool ISnapshottable.ApplySnapshot(PRIRORA.IODevice.Snapshotting.Snapshot snapshot) {
			return this.ApplySnapshot(snapshot);
		}

		/// <summary>
		/// Builds the switch's parameters (<see cref="ChannelSwitchInputParameterId"/>) and their ownership,
		/// which is the device's.
		/// </summary>
		public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter) {
			childpropStore = ParameterRangeBuilder.Instance.BuildParameters<ChannelSwitchInputParameterId>(this);
			// The lambda reads childpropStore each time it is called, so the enforcer resolves ids
			// against the store built just above; ownership state comes from the caller's
			// localOwnershipParameter.
			ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<ChannelSwitchInputParameterId>(
				localOwnershipParameter, NetDomains, id => childpropStore[id]));
			priroraParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<ChannelSwitchInputParameterId>(childpropStore, Number);

			// The parameters get their propagation policy and are attached before the base build
			// runs, which comes last.
			var parameters = childpropStore.Values.ToList();
			parameters.ConfigureStatePropagationPolicy();
			AttachParameters(parameters.ToArray());
			base.BuildParameters(localOwnershipParameter);
		}

		public override Severity.SeverityTraceSource Trace => TraceSource;

		protected override void Dispose(bool disposing) {
			// The base Dispose sits in finally so it still runs if disposing the enforcer throws.
			try {
				if (disposing) {
					ownershipEnforcer.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}
	}
}
