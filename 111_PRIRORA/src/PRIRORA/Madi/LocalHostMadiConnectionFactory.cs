using System.ComponentModel.Composition;
using PRIRORA.BulkIO;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;

namespace PRIRORA.Madi
{
	/// <summary>
	/// Connection factory for MADI.
	/// </summary>
	[Export]
	[PartCreationPolicy( CreationPolicy.Shared )]
	[Export( typeof( LocalHostTdmConnectionFactory ) )]
	public sealed class LocalHostMadiConnectionFactory : LocalHostTdmConnectionFactory
	{
		/// <summary>
		/// The index offset to use for MADI channels
		/// </summary>
		public const short IndexOffsetForMadi = 100;

		private LocalHostMadiConnectionFactory() : base( MadiCommunicationsProtocol.Instance )
		{
		}

		/// <summary>
		/// Gets the local MADI terminal.
		/// </summary>
		/// <param name="portDriver">The port driver.</param>
		/// <param name="signalFlow">The signal flow.</param>
		/// <returns></returns>
		public Terminal GetLocalMadiTerminal ( MadiPortDriver portDriver, SignalFlows signalFlow )
		{
			PriroraAssert.Assert (portDriver != null, "GetLocalMadiTerminal: portDriver is null");

			// The port's global index is narrowed to short, so it must fit in that range.
			return GetLocalTerminal ( ( short ) portDriver.GlobalIndex, signalFlow );
		}

		/// <summary>
		/// Gets the local terminal on this host.
		/// </summary>
		/// <param name="localTdmPortIndex">Index of the local TDM port.</param>
		/// <param name="signalFlow"></param>
		/// <returns></returns>
		public override Terminal GetLocalTerminal ( short localTdmPortIndex, SignalFlows signalFlow )
		{
			var connectorPair = MadiConnector.Get ( localTdmPortIndex );
			PriroraAssert.Assert (connectorPair != null, "GetLocalTerminal: connectorPair is null");
			// Transmit uses the connector's Tx index and receive its Rx index, so the two flows
			// get different terminals.
			var device = signalFlow == SignalFlows.Tx ? connectorPair.TxIndex : connectorPair.RxIndex;

			// MADI terminals start at 100 to keep them apart from other TDM terminal numbers, e.g.
			// device 3 gives terminal 103.
			return new Terminal (this.LocalHostId, ( short )( IndexOffsetForMadi + device ));
		}
	}
}
