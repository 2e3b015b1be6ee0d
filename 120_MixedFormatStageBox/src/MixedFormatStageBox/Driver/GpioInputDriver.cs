using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// Driver for one GPIO input, built from the slot and input index with the analogue IO style.
    /// </summary>
    internal sealed class GpioInputDriver : DanteDeviceIO
    {
        private IBuildsPriroraConMonDeviceParameters m_priroraConMonDeviceParametersBuilder;

        public GpioInputDriver(PRIRORA.IONet.Domains.Slot slot, int inputIndex)
            : base(new GpiChannelDomainsBuilder(slot, inputIndex, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Analogue))
        {
            // Checked only after the base constructor has already passed the slot to
            // GpiChannelDomainsBuilder, so a null slot reaches that builder before this assertion.
            PriroraAssert.Assert(slot != null);
        }

        protected override string ParameterNamePrefix
        {
            // Prefix for this driver's parameter names; keep it distinct from the other GPIO
            // drivers' prefixes.
            get { return "MixedFormatStageBox.GpioInput."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return m_priroraConMonDeviceParametersBuilder;
        }

        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(GpioInputDriver).FullName);

        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }
    }
}
