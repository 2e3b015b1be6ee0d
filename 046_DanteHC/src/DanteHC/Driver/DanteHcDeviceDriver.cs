/*
 * Concrete DanteHC device driver. Its attributes declare the device specification, classification
 * and contracts. The class itself adds two static trace sources and a builder for its diagnostic
 * events, and takes everything else from DanteHcDeviceDriverBase.
 */
using System.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.DanteHC.Annotations;

namespace DanteHC.Driver
{
    [DeviceSpecification(512, 512, 12, 12, 0, 0, PsuCount = 2, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("DanteHC", false)]
    [DanteHcDeviceContracts]
    internal sealed class DanteHcDeviceDriver : DanteHcDeviceDriverBase
    {
        internal DanteHcDeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

        /// <summary>
        /// These are static, so every driver of this type writes to the same named sources; the
        /// info source is fixed at the Information level.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteHC.Driver.DanteHcDeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteHC.Driver.DanteHcDeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace => traceSource;
        public override SeverityTraceSource InfoTrace => infoTrace;

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        {
            return new DiagnosticEventsBuilder();
        }
    }
}
