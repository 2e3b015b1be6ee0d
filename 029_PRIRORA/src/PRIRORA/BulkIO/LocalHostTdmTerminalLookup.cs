/*
 * Looks up the local host's TDM transmit and receive terminals for a given communications
 * protocol. It is exported as a shared ILooksUpLocalHostTdmTerminals part. It searches the
 * imported LocalHostTdmConnectionFactory components for the one whose protocol matches, then
 * passes the request to that factory's GetLocalTerminal with the matching signal flow.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;

namespace PRIRORA.BulkIO
{
    [Export(typeof(ILooksUpLocalHostTdmTerminals))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LocalHostTdmTerminalLookup
        : InitComponentImporter<LocalHostTdmConnectionFactory>, ILooksUpLocalHostTdmTerminals
    {
        private LocalHostTdmConnectionFactory FindConnectionFactory(
            TdmCommunicationsProtocol communicationsProtocol)
        {
            // Returns the first factory whose protocol equals the argument, so if two factories
            // share a protocol the earlier one wins; returns null when none matches.
            return Components.FirstOrDefault(f => f.CommunicationsProtocol.Equals(communicationsProtocol));
        }//method end

        Terminal ILooksUpLocalHostTdmTerminals.GetTxTerminal(TdmCommunicationsProtocol communicationsProtocol, int localTdmPortIndex)
        {
            LocalHostTdmConnectionFactory localHostTdmConnectionFactory = this.FindConnectionFactory(communicationsProtocol);
            // A null factory means no imported component handles this protocol.
            if (localHostTdmConnectionFactory == null)
            {
                throw new ArgumentException(
                    "Unsupported protocol", "communicationsProtocol");
            }
            // The port index is cast from int to short to match GetLocalTerminal's parameter.
            return localHostTdmConnectionFactory.GetLocalTerminal(
                    (short)localTdmPortIndex, SignalFlows.Tx);
        }//method end

        Terminal ILooksUpLocalHostTdmTerminals.GetRxTerminal(TdmCommunicationsProtocol communicationsProtocol, int localTdmPortIndex)
        {
            LocalHostTdmConnectionFactory localHostTdmConnectionFactory = this.FindConnectionFactory(communicationsProtocol);
            if (localHostTdmConnectionFactory == null)
            {
                throw new ArgumentException(
                    "Unsupported protocol", "communicationsProtocol");
            }
            return localHostTdmConnectionFactory.GetLocalTerminal(
                (short)localTdmPortIndex, SignalFlows.Rx);
        }//method end

    }//class END
}//namespace END
