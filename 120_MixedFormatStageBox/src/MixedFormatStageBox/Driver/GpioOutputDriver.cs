/*
 * Drives one GPIO output that enforces its own local ownership. BuildParameters creates the
 * GpioOutputParameterId parameters and keeps them as the snapshot set. It also wraps the
 * LocalOwnership parameter among them in an enforcer, which IOwnable exposes. Until
 * BuildParameters runs, the ownership context, snapshot set and ConMon builder are null. Every
 * output of this type reports the Gpo ownership domain, which also goes to its ConMon builder, and
 * Dispose releases the enforcer before the base.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IONet.Domains;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using System.Linq;
using PRIRORA.DraneNo.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class GpioOutputDriver : DanteDeviceIO, IOwnable, ISnapshottable<GpioOutputParameterId>, ISnapshottable
    {
        private IBuildsPriroraConMonDeviceParameters m_priroraConMonDeviceParametersBuilder;
        private LocalOwnershipEnforcer m_localOwnershipEnforcer;
        private EnumeratedParametersCollection<GpioOutputParameterId> m_snapshotParameters;

        public GpioOutputDriver(Slot slot, int outputIndex)
            : base(new GpiChannelDomainsBuilder(slot, outputIndex, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Output))
        {

        }

        /// <summary>
        /// Explicit implementation, so the context is reached only through an IOwnable reference.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                // Returns null rather than throwing while no enforcer exists.
                return m_localOwnershipEnforcer == null ? null : m_localOwnershipEnforcer.OwnershipContext;
            }
        }

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.GpioOutput."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return m_priroraConMonDeviceParametersBuilder;
        }

        EnumeratedParametersCollection<GpioOutputParameterId> ISnapshottable<GpioOutputParameterId>.SnapshotParameters
        {
            get
            {
                return m_snapshotParameters;
            }
        }

        System.Collections.Generic.Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            // The cast hands the extension the typed view backed by m_snapshotParameters.
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot((ISnapshottable<GpioOutputParameterId>)this);
        }

        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot((ISnapshottable<GpioOutputParameterId>)this, snapshot);
        }

        /// <summary>
        /// Builds the GPIO's parameters (<see cref="GpioOutputParameterId"/>) and its own ownership of its state.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = m_snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<GpioOutputParameterId>(this);
            // The context uses this driver's own LocalOwnership parameter, not the
            // localOwnershipParameter argument, which only the base receives. Its lookup delegate
            // captures the local collection, so ids resolve against the same set that is
            // snapshotted.
            m_localOwnershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<GpioOutputParameterId>(
                (LocalOwnershipStateDeviceParameter)parameters[GpioOutputParameterId.LocalOwnership], NetDomains, id => parameters[id]));
            // Passing OwnershipDomainId gives the ConMon builder the Gpo domain;
            // GpioOutputWithoutOwnershipDriver omits this argument.
            m_priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpioOutputParameterId>(parameters, Number, OwnershipDomainId);

            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            // The base builds last, after every parameter is attached.
            base.BuildParameters(localOwnershipParameter);
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(GpioOutputDriver).FullName);

        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }

        public override DomainId? OwnershipDomainId
        {
            // Places every output of this type in the GPO ownership domain.
            get { return DomainId.Gpo; }
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even when disposing the enforcer throws.
            try
            {
                if (disposing)
                {
                    // An enforcer never set by BuildParameters is skipped.
                    m_localOwnershipEnforcer?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
