/*
 * Drives one GPIO input. The base is built from a domains builder for the slot and input index.
 * BuildParameters later creates the GpioInputParameterId parameters, makes the ConMon builder from
 * them and the base's Number, and attaches them all. Unlike the GPIO outputs, this driver keeps no
 * snapshot set and has no snapshot or ownership interfaces.
 */
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.MixedFormatStageBox;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// Driver for one GPIO input, built from the slot and input index with the input IO style.
    /// </summary>
    internal sealed class GpioInputDriver : DanteDeviceIO
    {
        /// <summary>
        /// Null until BuildParameters runs, so GetPriroraConMonDeviceParametersBuilder returns null
        /// before then.
        /// </summary>
        private IBuildsPriroraConMonDeviceParameters m_priroraConMonDeviceParametersBuilder;

        public GpioInputDriver(PRIRORA.IONet.Domains.Slot slot, int inputIndex)
            : base(new GpiChannelDomainsBuilder(slot, inputIndex, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Input))
        {
            PriroraAssert.Assert(slot != null);
        }

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.GpioInput."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return m_priroraConMonDeviceParametersBuilder;
        }

        /// <summary>
        /// Builds the GPIO's parameters (<see cref="GpioInputParameterId"/>).
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<GpioInputParameterId>(this);
            m_priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpioInputParameterId>(parameters, Number);

            var attached = parameters.Values.ToList();
            // The propagation policy is set on every parameter before attaching, and the base
            // builds last with the ownership parameter it is handed.
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }

        /// <summary>
        /// Shared by every GpioInputDriver and named by the full type name.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(GpioInputDriver).FullName);

        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }
    }
}
