/*
 * Driver for one GPI output channel of a slot that can be owned and snapshotted. Ownership is
 * enforced by a local enforcer whose context is exposed through IOwnable, and snapshots are keyed
 * by GpiOutputParameterId and handed to the shared snapshotting extensions, which use the
 * enumerated parameter collection.
 */
namespace DanteStageBox.Driver
{
    using System.Collections.Generic;

    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.DanteStageBox;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IODevice.Control;
    using PRIRORA.IODevice.Snapshotting;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Ownership;
    using PRIRORA.DraneNo.IODevice.Snapshotting;

    using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

    internal sealed partial class GpiOutput : DanteDeviceIO, IOwnable, ISnapshottable<GpiOutputParameterId>, ISnapshottable
    {
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        private LocalOwnershipEnforcer ownershipEnforcer;

        private EnumeratedParametersCollection<GpiOutputParameterId> gpioOutputParameters;

        /// <summary>
        /// Uses the same GPI domains builder as the input driver, but in the output style.
        /// </summary>
        public GpiOutput(Slot slot, int channelId)
            : base(new GpiChannelDomainsBuilder(slot, channelId, IoStyle.Output))
        { }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.GpiOutput");

        /// <summary>
        /// Returns null when no enforcer is present rather than throwing.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => this.ownershipEnforcer?.OwnershipContext;

        protected override string ParameterNamePrefix => "DanteStageBox.GpioOutput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => this.priroraConMonDeviceParametersBuilder;

        /// <summary>
        /// The snapshot extensions read and write the GPO parameters through this collection.
        /// </summary>
        EnumeratedParametersCollection<GpiOutputParameterId> ISnapshottable<GpiOutputParameterId>.SnapshotParameters => this.gpioOutputParameters;

        Dictionary<object, object> ISnapshottable.TakeSnapshot() => DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot<GpiOutputParameterId>(this);

        bool ISnapshottable.ApplySnapshot(Snapshot snapshot) => DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot<GpiOutputParameterId>(this, snapshot);

        public override SeverityTraceSource Trace => traceSource;

        /// <summary>
        /// Ownership is kept in the GPO domain.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.Gpo;

        /// <summary>
        /// The enforcer is released only when disposing is true; the finally block makes base
        /// disposal run even if that release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
