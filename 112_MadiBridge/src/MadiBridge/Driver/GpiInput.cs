/*
 * Represents one GPI input channel in a slot, built from the slot, its channel number and the
 * Input I/O style. It supplies the parameter-name prefix, the parameter builder and the trace
 * source that the base device I/O class asks for.
 */
using PRIRORA.IODevice;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
namespace MadiBridge.Driver {
    internal sealed partial class GpiInput : DanteDeviceIO {
        private IBuildsPriroraConMonDeviceParameters _priroraConMonDeviceParametersBuilder;
        public GpiInput(Slot slot, int channelNumber)
            : base(new GpiChannelDomainsBuilder(slot, channelNumber, IoStyle.Input)) {
            // Enforces the rule that every input channel belongs to a non-null slot.
            PriroraAssert.Assert(slot != null);
        }

        private static readonly SeverityTraceSource _trace = new SeverityTraceSource(typeof(GpiInput).FullName);
        /// <summary>
        /// Parameter names for this channel start with this prefix, which keeps them apart from the
        /// output, device and diagnostic-event prefixes.
        /// </summary>
        protected sealed override string ParameterNamePrefix {
            get {
                return "MadiBridge.GpioInput.";
            }
        }
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
            return _priroraConMonDeviceParametersBuilder;
        }
        public override SeverityTraceSource Trace {
            get {
                return _trace;
            }
        }
    }
}
