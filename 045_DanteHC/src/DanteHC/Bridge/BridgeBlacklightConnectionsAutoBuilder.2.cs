/*
 * Specializes TdmConnectionsAutoBuilder for the DanteHC bridge by giving it its own trace source
 * and a mapping from a remote host ID to a Blacklight terminal. MEF exports it as an init
 * component and passes the injected device detector and local-host connection factory straight to
 * the base class.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.Blacklight;
using PRIRORA.DanteHC.Bridge;
using PRIRORA.DanteHC.Driver;
using PRIRORA.DualDomainRouting;
using PRIRORA.IONet.Connections;
using PRIRORA.Severity;

namespace DanteHC.Bridge
{
    [Export(typeof(IDanteHcInitComponent))]
    internal sealed class BridgeBlacklightConnectionsAutoBuilder : TdmConnectionsAutoBuilder, IDanteHcInitComponent
    {
        /// <summary>
        /// Information level keeps verbose events out of this source, and the separate name lets
        /// this builder's output be filtered on its own.
        /// </summary>
        private readonly SeverityTraceSource trace =
            new SeverityTraceSource("BridgeBlacklightConnectionsAutoBuilder", SourceLevels.Information);

        [ImportingConstructor]
        private BridgeBlacklightConnectionsAutoBuilder(EditorFactoryPaneEditor configuredDeviceDetector,
                                     LocalHostBlacklightConnectionFactory connectionFactory)
            : base(configuredDeviceDetector, connectionFactory)
        {
        }

        protected override SeverityTraceSource Trace
        {
            get { return this.trace; }
        }

        /// <summary>
        /// Every remote host ID maps to its Blacklight terminal; no other terminal kind is
        /// returned.
        /// </summary>
        protected override Terminal GetRemoteTdmTerminal(PRIRORA.IONet.HostID remoteDeviceHostId)
        {
            return HostExtensions.BuildBlacklightTerminal(remoteDeviceHostId);
        }
    }
}
