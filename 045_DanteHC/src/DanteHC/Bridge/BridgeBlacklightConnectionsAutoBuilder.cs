/*
 * Builds TDM connections between the local Blacklight and remote hosts by reusing the auto-builder
 * base with the configured-device detector and the local connection factory. MEF imports both of
 * these and exports the class as an init component. It adds only its own trace source and the rule
 * for picking the remote terminal.
 */
namespace DanteHC.Bridge
{
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using PRIRORA.Blacklight;
    using PRIRORA.DanteHC.Bridge;
    using PRIRORA.DanteHC.Driver;
    using PRIRORA.DualDomainRouting;
    using PRIRORA.IONet.Connections;
    using PRIRORA.Severity;

    /// <summary>
    /// The class which is used to buildup TDM connections between the local Blacklight and remote hosts
    /// </summary>
    [Export(typeof(IDanteHcInitComponent))]
    internal sealed class BridgeBlacklightConnectionsAutoBuilder : TdmConnectionsAutoBuilder, IDanteHcInitComponent
    {
        /// <summary>
        /// Traces at Information level and above under this class's name.
        /// </summary>
        private readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(BridgeBlacklightConnectionsAutoBuilder), SourceLevels.Information);

        [ImportingConstructor]
        private BridgeBlacklightConnectionsAutoBuilder(DanteHcConfiguredDeviceDetector deviceDetector, LocalHostBlacklightConnectionFactory connectionFactory)
            : base(deviceDetector, connectionFactory)
        {
        }

        protected override SeverityTraceSource Trace => this.trace;

        /// <summary>
        /// The remote end is always Blacklight terminal port 1 (BlacklightTerminalPortNumber) on
        /// the given host.
        /// </summary>
        protected override Terminal GetRemoteTdmTerminal(PRIRORA.IONet.HostID remoteDeviceHostId) => remoteDeviceHostId.BuildBlacklightTerminal();
    }
}
