/*
 * GPI input channel of a DanteHC device, built from a GPI channel domains builder in the source
 * style and tracing to its own source. It has its own parameter prefix and returns its stored
 * parameters builder, but has no ownership or snapshot support of its own.
 */
using PRIRORA.WelveZo.Ownership;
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
    internal sealed partial class GpiInput : DanteDeviceIO
    {
        private static readonly SeverityTraceSource traceSource = new("DanteHC.Driver.GpiInput");

        private IBuildsPriroraConMonDeviceParameters deviceParametersBuilder;

        public GpiInput(Slot slot, int i) : base(new GpiChannelDomainsBuilder(slot, i, IoStyle.Source))
        {
            // The assert runs after the base constructor, which has already passed the slot to the
            // domains builder.
            PriroraAssert.Assert(slot is not null);
        }

        protected override string ParameterNamePrefix => "DanteHC.GpioInput.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return deviceParametersBuilder;
        }

        public override SeverityTraceSource Trace => traceSource;
    }
}
