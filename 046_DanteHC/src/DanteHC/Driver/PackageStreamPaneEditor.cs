/*
 * Defines the driver for the Dante HC SRC classification. Its attributes declare a 256 by 256
 * matrix, 12 gain inputs and outputs, no GPIs and two PSUs. All behaviour comes from
 * LineEditorPaneEditor, and this class adds only its two trace sources.
 */
using System.Diagnostics;
using PRIRORA.DanteHC.Annotations;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.Severity;

namespace DanteHC.Driver
{
    /// <summary>
    ///     PRIRORA Device that communicates with Dante Hardware Controller.
    /// </summary>
    [DeviceClassification("Dante HC SRC")]
    [DeviceSpecification(
        matrixInputs: 256,
        matrixOutputs: 256,
        gainInputs: 12,
        gainOutputs: 12,
        gpiInputs: 0,
        gpiOutputs: 0,
        PsuCount = 2,
        ImplementsPriroraConMonProtocol = true)]
    [DanteHcDeviceContracts]
    internal sealed class PackageStreamPaneEditor : LineEditorPaneEditor
    {
        /// <summary>
        /// Passes straight to the base constructor, which asserts that host is not null.
        /// </summary>
        public PackageStreamPaneEditor(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteHC.Driver.DanteHcSrcDeviceDriver");
        /// <summary>
        /// Fixed at Information level, so informational output is kept apart from the main trace.
        /// </summary>
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteHC.Driver.DanteHcSrcDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        ///     Severity trace utilized by this instance.
        /// </summary>
        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => infoTrace;
    }
}
