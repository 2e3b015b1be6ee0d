/*
 * Driver for one GPI input channel of a slot, built with GPI domains in the input style and
 * exposing its parameter prefix, parameter builder and trace source.
 */
namespace DanteStageBox.Driver
{
    using PRIRORA.WelveZo;

    using PRIRORA.IONet.Domains;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.UtilsLib;

    using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

    internal sealed partial class GpiInput : DanteDeviceIO
    {
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        public GpiInput(Slot slot, int channelId)
            : base(new GpiChannelDomainsBuilder(slot, channelId, IoStyle.Input))
        {
            // Runs only after the base constructor has already received the slot, so it checks the
            // value rather than guarding the base call.
            PriroraAssert.Assert(slot != null);
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.GpiInput");

        protected override string ParameterNamePrefix => "DanteStageBox.GpioInput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => this.priroraConMonDeviceParametersBuilder;

        public override SeverityTraceSource Trace => traceSource;
    }
}
