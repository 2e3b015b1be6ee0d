/*
 * Drives one GPIO output with no ownership enforcement. BuildParameters creates the
 * GpioOutputWithoutOwnershipParameterId parameters, keeps them as the snapshot set and makes a
 * ConMon builder with no ownership domain. No enforcer or IOwnable context exists, and the
 * snapshot set and ConMon builder stay null until BuildParameters runs.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using System.Linq;
using PRIRORA.DraneNo.IODevice.Control;

namespace MixedFormatStageBox.Driver
{
    internal sealed class GpioOutputWithoutOwnershipDriver : DanteDeviceIO, ISnapshottable<GpioOutputWithoutOwnershipParameterId>, ISnapshottable
    {
        private IBuildsPriroraConMonDeviceParameters m_priroraConMonDeviceParametersBuilder;
        private EnumeratedParametersCollection<GpioOutputWithoutOwnershipParameterId> m_snapshotParameters;

        /// <summary>
        /// Uses the output IO style, as GpioOutputDriver does, while GPIO inputs use the input
        /// style.
        /// </summary>
        public GpioOutputWithoutOwnershipDriver(PRIRORA.IONet.Domains.Slot slot, int outputIndex)
            : base(new GpiChannelDomainsBuilder(slot, outputIndex, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Output))
        {

        }

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.GpioOutputWithoutOwnership."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return m_priroraConMonDeviceParametersBuilder;
        }

        EnumeratedParametersCollection<GpioOutputWithoutOwnershipParameterId> ISnapshottable<GpioOutputWithoutOwnershipParameterId>.SnapshotParameters
        {
            get
            {
                return m_snapshotParameters;
            }
        }

        System.Collections.Generic.Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            // The cast makes the extension work on the typed view, whose set is the one
            // BuildParameters stores.
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot((ISnapshottable<GpioOutputWithoutOwnershipParameterId>)this);
        }

        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot((ISnapshottable<GpioOutputWithoutOwnershipParameterId>)this, snapshot);
        }

        /// <summary>
        /// Builds the GPIO's parameters (<see cref="GpioOutputWithoutOwnershipParameterId"/>).
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // The collection is both the snapshot set and the source of every attached parameter.
            var parameters = m_snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<GpioOutputWithoutOwnershipParameterId>(this);
            // No OwnershipDomainId is passed, unlike GpioOutputDriver, and this class does not
            // override it.
            m_priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpioOutputWithoutOwnershipParameterId>(parameters, Number);

            var attached = parameters.Values.ToList();
            // The policy is configured on all parameters before they are attached, and the base is
            // built last with the ownership parameter argument.
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }

        /// <summary>
        /// One trace source shared by all instances, named by the full type name.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(GpioOutputWithoutOwnershipDriver).FullName);

        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }
    }
}
