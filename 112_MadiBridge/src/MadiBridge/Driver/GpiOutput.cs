/*
 * Represents one GPI output channel in a slot and, unlike the input channel, takes part in
 * ownership and snapshotting. It reports the Gpo ownership domain, which lets the device driver
 * collect its ownership context for the ownership macros. It exposes its snapshot parameter
 * collection and hands the taking and applying of snapshots to the shared snapshotting extensions,
 * typed by GpiOutputParameterId. Disposal releases its ownership enforcer before the base class
 * cleans up.
 */
using System.Collections.Generic;
using PRIRORA.IONet.Domains;
using PRIRORA.MadiBridge;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
namespace MadiBridge.Driver {
    internal sealed partial class GpiOutput : DanteDeviceIO, IOwnable, ISnapshottable<GpiOutputParameterId>, ISnapshottable {
        private IBuildsPriroraConMonDeviceParameters _priroraConMonDeviceParametersBuilder;
        private LocalOwnershipEnforcer _ownershipEnforcer;
        private EnumeratedParametersCollection<GpiOutputParameterId> _snapshotParameters;

        public GpiOutput(Slot slot, int channelNumber)
            : base(new GpiChannelDomainsBuilder(slot, channelNumber, IoStyle.Output)) { }

        static readonly SeverityTraceSource _trace = new SeverityTraceSource(typeof(GpiOutput).FullName);
        /// <summary>
        /// Yields null while no ownership enforcer is set, so code that collects these contexts can
        /// receive null entries.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext { get { return _ownershipEnforcer?.OwnershipContext; } }
        protected sealed override string ParameterNamePrefix {
            get {
                return "MadiBridge.GpioOutput.";
            }
        }
        EnumeratedParametersCollection<GpiOutputParameterId> ISnapshottable<GpiOutputParameterId>.SnapshotParameters {
            get {
                return _snapshotParameters;
            }
        }
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
            return _priroraConMonDeviceParametersBuilder;
        }
        /// <summary>
        /// Takes snapshot of the state of an instance of a <see cref="GpiOutput"/>.
        /// </summary>
        Dictionary<object, object> ISnapshottable.TakeSnapshot() {
            // Passes this object typed by GpiOutputParameterId, the same id type that
            // DriverComposer registers with Snapshot.AddKnownTypes.
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot<GpiOutputParameterId>(this);
        }
        /// <summary>
        /// Applies a previously taken snapshot to an instance of a <see cref="GpiOutput"/>.
        /// </summary>
        bool ISnapshottable.ApplySnapshot(Snapshot snapshot) {
            // Uses the same id type as TakeSnapshot, so a snapshot taken from one output can be
            // applied through this call.
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot<GpiOutputParameterId>(this, snapshot);
        }
        public override SeverityTraceSource Trace {
            get {
                return _trace;
            }
        }
        /// <summary>
        /// Returning Gpo is what makes RegisterOwnershipContexts in the device driver pick this
        /// channel up; GpiInput does not override this member.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.Gpo;
        protected sealed override void Dispose(bool disposing) {
            // The try/finally makes base disposal run even if disposing the enforcer throws. The
            // enforcer is only touched when disposing is true.
            try {
                if (disposing) {
                    _ownershipEnforcer?.Dispose();
                }
            } finally {
                base.Dispose(disposing);
            }
        }
    }
}
