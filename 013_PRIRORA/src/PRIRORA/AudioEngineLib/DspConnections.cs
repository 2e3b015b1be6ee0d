using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib
{
	/// <summary>
	/// This class describes one or more connections to the DSP (main and backup), providing
	/// useful helper functions that allows the AudioEngine to send messages to the same DSP.
	/// </summary>
	public class DspConnections : ISendsToConnections
	{
		private readonly Dictionary<RedundancyRank, Connection> connectionsByRank;
		/// <summary>
		/// Defaults to the enum's zero value until SetActiveRank sets it; ActiveConnection throws if no
		/// connection has that rank.
		/// </summary>
		private RedundancyRank activeRank;

		public DspConnections(Connection dspConnection)
			: this(new[] { dspConnection })
		{ }

		public DspConnections(Connection mainDspConnection, Connection backupDspConnection)
			: this(new[] { mainDspConnection, backupDspConnection })
		{ }

		private DspConnections(
			IEnumerable<Connection> connections)
		{
			// ToDictionary throws if two connections share a redundancy rank, so main and backup
			// must differ.
			this.connectionsByRank = connections.ToDictionary(connection => connection.DspRedundancyRank);
		}

		/// <summary>
		/// Gets the DSP connection that is currently active.
		/// </summary>
		public Connection ActiveConnection
		{
			get
			{
				return this.connectionsByRank[this.activeRank];
			}
		}

		/// <summary>
		/// Gets the connections to the DSP.
		/// </summary>
		public IEnumerable<Connection> Connections
		{
			get
			{
				return this.connectionsByRank.Values;
			}
		}

		/// <summary>
		/// Gets the RedundancyRanks of the connections to the DSP.
		/// </summary>
		public IEnumerable<RedundancyRank> RedundancyRanksWithConnections
		{
			get
			{
				return this.connectionsByRank.Keys;
			}
		}

		/// <summary>
		/// Gets the sole connection to the DSP, or null if there is not exactly
		/// one connection.
		/// </summary>
		public Connection SoleConnection
		{
			get
			{
				// With both main and backup present there is no sole connection, so callers get
				// null.
				if (this.connectionsByRank.Count != 1)
				{
					return null;
				}

				return this.connectionsByRank.Values.First();
			}
		}

		/// <summary>
		/// Sends to every connection, active or not, so a backup DSP stays in step.
		/// </summary>
		public void SendMessage(
			TxMessage txMessage,
			bool overridePublished = false)
		{
			foreach (Connection connection in this.connectionsByRank.Values)
			{
				connection.SendMessage(txMessage, overridePublished);
			}
		}

		/// <summary>
		/// Registers the handler for the given message on every connection.
		/// </summary>
		internal void RegisterHandler(int messageId, Connection.StubInfo handler)
		{
			foreach (Connection connection in this.Connections)
			{
				connection.RegisterHandler(messageId, handler);
			}
		}

		public Connection GetConnection(RedundancyRank redundancyRank)
		{
			Connection connection;
			// Returns null when no connection has that rank.
			this.connectionsByRank.TryGetValue(redundancyRank, out connection);
			return connection;
		}

		public bool ConnectionIsActiveConnection(Connection connection)
		{
			return connection == this.ActiveConnection;
		}

		public bool MessageSourceIsActiveConnection(IRxMessageSource messageSource)
		{
			return messageSource == this.ActiveConnection;
		}

		/// <summary>
		/// Switches the active rank only when a connection with that rank exists; returns true even
		/// if it was already active.
		/// </summary>
		internal bool SetActiveRank(RedundancyRank rank)
		{
			bool changedRank = false;

			if (this.connectionsByRank.TryGetValue(rank, out _))
			{
				this.activeRank = rank;
				changedRank = true;
			}
			return changedRank;
		}
	}
}
