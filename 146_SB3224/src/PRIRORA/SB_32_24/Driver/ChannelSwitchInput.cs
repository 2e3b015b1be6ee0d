using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// One of the SB 32.24's AES pair switches: while enabled, its digital input pair takes the last
    /// two analogue slots of the routing map (see <see cref="InputAudioChannelDriversProvider"/>).
    /// </summary>
    public class ChannelSwitchInput : DanteDeviceIO, ISnapshottable<ChannelSwitchInputParameterId>
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_32_24.Driver.ChannelSwitchInput");

        private EnumeratedParametersCollection<ChannelSwitchInputParameterId> parameters;
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;
        private LocalOwnershipEnforcer ownershipEnforcer;

        public ChannelSwitchInput(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Input, Signals.Audio, 1u))
        {
            // Built with the switch, not in BuildParameters: the driver's routing map reads the enable
            // switches whenever its routing device changes, which may be before the IO parameters are built.
            parameters = ParameterRangeBuilder.Instance.BuildParameters<ChannelSwitchInputParameterId>(this);
            EnabledParameter = (BoolDeviceParameter<bool>)parameters[ChannelSwitchInputParameterId.Enable];
        }

        /// <summary>Whether the switch routes its digital pair.</summary>
        public BoolDeviceParameter<bool> EnabledParameter { get; private set; }

        protected override string ParameterNamePrefix => "SB_32_24.ChannelSwitch.";

        public override SeverityTraceSource Trace => TraceSource;

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => priroraConMonDeviceParametersBuilder;

        /// <summary>
        /// Attaches the switch's parameters (<see cref="ChannelSwitchInputParameterId"/>); those subject to
        /// ownership follow the device's own ownership.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<ChannelSwitchInputParameterId>(
                localOwnershipParameter, NetDomains, id => parameters[id]));
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<ChannelSwitchInputParameterId>(parameters, Number);

            List<DeviceParameter> attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }

        EnumeratedParametersCollection<ChannelSwitchInputParameterId> ISnapshottable<ChannelSwitchInputParameterId>.SnapshotParameters => parameters;

        Dictionary<object, object> ISnapshottable.TakeSnapshot() => this.TakeSnapshot();

        bool ISnapshottable.ApplySnapshot(PRIRORA.IODevice.Snapshotting.Snapshot snapshot) => this.ApplySnapshot(snapshot);

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ownershipEnforcer?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
