using SB_32_24.Driver;
using PRIRORA.WelveZo.Device;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// A driver for a SB 32.24 "device" IO.
    /// </summary>
    public class DanteModule : DanteDeviceIO
    {
        #region instance

        /// <summary>
        /// This trace source uses a fixed name string, not the type name.
        /// </summary>
        static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.DanteModule");

        IBuildsPriroraConMonDeviceParameters parametersBuilder;

        /// <summary>
        /// The module is built from a device-level domains builder rather than a channel domains
        /// builder.
        /// </summary>
        public DanteModule(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number))
        {
        }

        public override SeverityTraceSource Trace { get { return trace; } }

        protected override string ParameterNamePrefix { get { return "SB_32_24.DanteModule."; } }

        #endregion instance

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() { return parametersBuilder; }
    }
}
