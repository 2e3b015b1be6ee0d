using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// GPIO output with no ownership: it implements no IOwnable and sets no ownership domain, and
    /// otherwise matches GpioOutputDriver.
    /// </summary>
    internal sealed class GpioOutputWithoutOwnershipDriver : DanteDeviceIO, ISnapshottable<GpioOutputWithoutOwnershipParameterId>, ISnapshottable
    {
        private IBuildsPriroraConMonDeviceParameters m_priroraConMonDeviceParametersBuilder;
        private EnumeratedParametersCollection<GpioOutputWithoutOwnershipParameterId> m_snapshotParameters;

        /// <summary>
        /// Uses the digital IO style, as GpioOutputDriver does, while GPIO inputs use the analogue
        /// style.
        /// </summary>
        public GpioOutputWithoutOwnershipDriver(PRIRORA.IONet.Domains.Slot slot, int outputIndex)
            : base(new GpiChannelDomainsBuilder(slot, outputIndex, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Digital))
        {

        }

        protected override string ParameterNamePrefix
        {
            // A separate prefix keeps its parameter names apart from those of the owned GPIO
            // output.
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

        /// <summary>
        /// Snapshots carry GpioOutputWithoutOwnershipParameterId, which DriverComposer registers as
        /// a known type.
        /// </summary>
        System.Collections.Generic.Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot((ISnapshottable<GpioOutputWithoutOwnershipParameterId>)this);
        }

        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot((ISnapshottable<GpioOutputWithoutOwnershipParameterId>)this, snapshot);
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(GpioOutputWithoutOwnershipDriver).FullName);

        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }
    }
}
