/*
 * Builds local-host terminals for Blacklight ports by adding BlacklightPortOffset to the port
 * index. It is exported both as itself and as LocalHostTdmConnectionFactory, and one shared
 * instance serves all importers.
 */
using System.ComponentModel.Composition;
using PRIRORA.BulkIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Factory class for Blacklight communications addresses.
    /// </summary>
    [Export]
    [Export(typeof(LocalHostTdmConnectionFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class LocalHostBlacklightConnectionFactory : LocalHostTdmConnectionFactory
    {

        private const short BlacklightPortOffset = 1; // The first port on Blacklight is port 1, others are always after.

        private LocalHostBlacklightConnectionFactory()
            : base(BlacklightCommunicationsProtocol.Instance)
        { }


        public Terminal GetLocalBlacklightTerminal(BlacklightPortDriver portDriver)
        {
            PriroraAssert.Assert(portDriver != null, "GetLocalBlacklightTerminal: portDriver is null");
            // GetLocalTerminal ignores signalFlow, so passing Tx does not change the terminal.
            return GetLocalTerminal((short)portDriver.IndexInRange, SignalFlows.Tx);
        }

        public override Terminal GetLocalTerminal(short localTdmPortIndex, SignalFlows signalFlow)
        {
            // Index 0 becomes port 1 and index 3 becomes port 4; the sum is an int, so it is cast
            // back to short.
            return new Terminal(LocalHostId, (short)(BlacklightPortOffset + localTdmPortIndex));
        }
    }
}
