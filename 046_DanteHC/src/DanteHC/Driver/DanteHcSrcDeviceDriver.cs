/*
 * Driver for the Dante HC SRC device, which its attribute classifies apart from DanteHC. It adds
 * only its own static trace sources and, unlike DanteHcDeviceDriver, does not override the
 * diagnostic events builder.
 */
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.Severity;
using PRIRORA.DanteHC.Annotations;

namespace DanteHC.Driver
{
    [DeviceClassification("Dante HC SRC", false)]
    [DeviceSpecification(256, 256, 12, 12, 0, 0, PsuCount = 2, ImplementsPriroraConMonProtocol = true)]
    [DanteHcDeviceContracts]
    internal sealed class DanteHcSrcDeviceDriver : DanteHcDeviceDriverBase
    {
        public DanteHcSrcDeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

        /// <summary>
        /// The distinct source names keep this driver's traces apart from those of
        /// DanteHcDeviceDriver.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteHC.Driver.DanteHcSrcDeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteHC.Driver.DanteHcSrcDeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace => traceSource;
        public override SeverityTraceSource InfoTrace => infoTrace;
    }
}
