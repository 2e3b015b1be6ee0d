/*
 * Represents a GPI input channel on a slot. The constructor hands the base class a channel-domain
 * builder in Gpi style. The class supplies the parameter name prefix, a conMon parameter builder
 * and a trace source shared by every instance.
 */
using PRIRORA.DanteHC.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace DanteHC.Driver
{
    internal sealed class DialogContextPaneEditor : DanteDeviceIO
    {
        private IBuildsPriroraConMonDeviceParameters priroraConMonParameterBuilder;

        public DialogContextPaneEditor(Slot host, int indexOnSlot)
            : base(new GpiChannelDomainsBuilder(host, indexOnSlot, IoStyle.Gpi))
        {
            // Runs only after the base constructor has already received a builder made from host.
            PriroraAssert.Assert(host != null);
        }

        /// <summary>
        /// Static, so every GPI input channel writes to this one named trace source.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteHC.Driver.GpiInput");

        protected override string ParameterNamePrefix
        {
            get
            {
                return "DanteHC.GpioInput.";
            }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonParameterBuilder; // Provides the standard HC PriroraConMon parameters.
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return trace;
            }
        }
    }
}
