/*
 * Defines the driver for the DanteHC classification, which DeploymentTreePaneEditor builds. Its
 * attributes declare a 512 by 512 matrix, 12 gain inputs and outputs, no GPIs and two PSUs. It
 * inherits its behaviour from LineEditorPaneEditor and adds its own trace sources and a
 * diagnostic-events builder.
 */
using System.Diagnostics;
using PRIRORA.DanteHC.Annotations;
using PRIRORA.DanteHC.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.Severity;

namespace DanteHC.Driver
{
    /// <summary>
    ///     PRIRORA Device that communicates with Dante Hardware Controller.
    /// </summary>
    [DeviceClassification("DanteHC")]
    [DeviceSpecification(
        matrixInputs: 512,
        matrixOutputs: 512,
        gainInputs: 12,
        gainOutputs: 12,
        gpiInputs: 0,
        gpiOutputs: 0,
        PsuCount = 2,
        ImplementsPriroraConMonProtocol = true)]
    [DanteHcDeviceContracts]
    internal sealed class ServerServicePaneEditor : LineEditorPaneEditor
    {
        internal ServerServicePaneEditor(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteHC.Driver.DanteHcDeviceDriver");
        /// <summary>
        /// Source fixed at Information level, so informational messages are kept apart from the
        /// main trace.
        /// </summary>
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteHC.Driver.DanteHcDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        ///     Severity trace utilized by this instance.
        /// </summary>
        public override SeverityTraceSource Trace => trace;

        public override SeverityTraceSource InfoTrace => infoTrace;

        /// <summary>
        /// Gives this driver diagnostic events built by SolutionSettingsPaneEditor; the SRC driver
        /// does not override this builder.
        /// </summary>
        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        {
            return new SolutionSettingsPaneEditor();
        }
    }
}
