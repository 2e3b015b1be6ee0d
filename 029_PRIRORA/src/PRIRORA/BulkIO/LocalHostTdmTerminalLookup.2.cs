/*
 * Looks up the local host's TDM transmit or receive terminal for a given protocol by delegating to
 * the imported LocalHostTdmConnectionFactory that serves it. A single shared instance is exported,
 * and the InitComponentImporter base supplies the factories as Components.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIRORA.BulkIO {
	[Export(typeof(ILooksUpLocalHostTdmTerminals))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class LocalHostTdmTerminalLookup : InitComponentImporter<LocalHostTdmConnectionFactory>, ILooksUpLocalHostTdmTerminals {
		
		public LocalHostTdmTerminalLookup() {
		}

		private LocalHostTdmConnectionFactory FindFactory(TdmCommunicationsProtocol communicationsProtocol) {
			// Returns the first factory whose protocol equals the request, or null when none
			// matches, which both callers turn into an ArgumentException.
			return Components.FirstOrDefault(factory => factory.CommunicationsProtocol.Equals(communicationsProtocol));
		}

		Terminal ILooksUpLocalHostTdmTerminals.GetTxTerminal(TdmCommunicationsProtocol communicationsProtocol, int hostId) {
			LocalHostTdmConnectionFactory components = this.FindFactory(communicationsProtocol);
			if (null == components) {
				throw new ArgumentException("Unsupported protocol", "communicationsProtocol");
			}
			// The host id is narrowed to short, so a value outside the short range does not pass
			// through unchanged.
			return components.GetLocalTerminal((short)hostId, SignalFlows.Transmit);
		}

		Terminal ILooksUpLocalHostTdmTerminals.GetRxTerminal(TdmCommunicationsProtocol communicationsProtocol, int hostId) {
			LocalHostTdmConnectionFactory components = this.FindFactory(communicationsProtocol);
			if (null == components) {
				throw new ArgumentException("Unsupported protocol", "communicationsProtocol");
			}
			return components.GetLocalTerminal((short)hostId, SignalFlows.Receive);
		}
	}
}
