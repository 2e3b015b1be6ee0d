/*
 * GPI output channel whose ownership and snapshot state sit in private fields and are exposed
 * through explicit interface members. The driver base collects this channel's ownership context
 * when it registers the GPI macro parameters, because the channel's ownership domain is Gpo.
 * Taking and applying snapshots is delegated to shared extension methods, and the enumerated
 * parameter collection is exposed as SnapshotParameters. Disposal releases the ownership enforcer
 * before the base class.
 */
using System.Collections.Generic;
using PRIRORA.DanteHC;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteHC.Driver
{
    /// <summary>
    /// GPI output channel, built as a destination; it is owned in the Gpo domain and can be
    /// snapshotted.
    /// </summary>
    internal sealed partial class GpiOutput : DanteDeviceIO, IOwnable, ISnapshottable<GpiOutputParameterId>
    {
        private static readonly SeverityTraceSource traceSource = new("DanteHC.Driver.GpiOutput");

        private IBuildsPriroraConMonDeviceParameters deviceParametersBuilder;

        private LocalOwnershipEnforcer localOwnershipEnforcer;

        private EnumeratedParametersCollection<GpiOutputParameterId> gpiOutputParameters;

        public GpiOutput(Slot slot, int i) : base(new GpiChannelDomainsBuilder(slot, i, IoStyle.Destination))
        {
        }

        /// <summary>
        /// The null-conditional means an output with no enforcer reports a null context instead of
        /// throwing.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => localOwnershipEnforcer?.OwnershipContext;

        protected override string ParameterNamePrefix => "DanteHC.GpioOutput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return deviceParametersBuilder;
        }

        /// <summary>
        /// Exposes the gpiOutputParameters field directly, with no copy.
        /// </summary>
        EnumeratedParametersCollection<GpiOutputParameterId> ISnapshottable<GpiOutputParameterId>.SnapshotParameters
        {
            get { return gpiOutputParameters; }
        }

        Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot(this);
        }

        /// <summary>
        /// The extension method's boolean result is passed straight back to the caller.
        /// </summary>
        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot(this, snapshot);
        }

        public override SeverityTraceSource Trace => traceSource;

        /// <summary>
        /// RegisterOwnershipContexts in the driver base filters on this value.
        /// </summary>
        public override DomainId? OwnershipDomainId => DomainId.Gpo;

        /// <summary>
        /// The enforcer is disposed only on managed disposal, and a missing enforcer is tolerated.
        /// The finally block keeps base disposal running if that step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing) localOwnershipEnforcer?.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
