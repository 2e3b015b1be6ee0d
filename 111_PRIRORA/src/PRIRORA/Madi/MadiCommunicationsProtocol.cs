using System;
using PRIRORA.BulkIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.Madi
{
	/// <summary>
	/// Communications protocol for MADI
	/// </summary>
	public class MadiCommunicationsProtocol : TdmCommunicationsProtocol
	{
		/// <summary>
		/// Protocol title
		/// </summary>
		public const string Title = "MADI";

		public MadiCommunicationsProtocol() : base (Title) {}

		#region Singleton Accessor

		/// <summary>
		/// Lazy creation gives one shared protocol instance, which the protocol is compared by
		/// elsewhere in this plug-in.
		/// </summary>
		private static readonly Lazy<MadiCommunicationsProtocol> instance = new Lazy<MadiCommunicationsProtocol>();
		private static readonly Classification MadiClassification = new Classification( Title );

		public static MadiCommunicationsProtocol Instance
		{
			get { return instance.Value; }
		}

		#endregion

		public override int GetChannelCount( int sampleRateHz, Signals signal )
		{
			switch ( signal )
			{
				case Signals.Clock:
					// Clock always reports 32 channels, whatever the sample rate.
					return 32;

				case Signals.Audio:
					// "If you use a working sample rate of 44.1kHz or 48kHz, the maximum number of 64ch audio channel entities is 64/bidirectional port.
					// On the other hand, if you use a working sample rate of 88.2kHz or 96kHz, the maximum number of audio channels is
					// 32ch/bidirectional port."
					if ( sampleRateHz <= 48000 )
					{
						return 64;
					}
					else if ( sampleRateHz <= 96000 )
					{
						return 32;
					}
					else
					{
						return 0;
					}

				case Signals.Relays:
					return 16;

				case Signals.Gpi:
					return 16;

				default:
					return 0;
			}
		}

		public override Connection BuildConnection( ConnectionID id, RedundancyRank redundancy = RedundancyRank.Main )
		{
			var conn = new Connection( id, MadiClassification, this.SupportedSignals, redundancy, false );
			// New MADI connections are marked as up as soon as they are built, without waiting for
			// a link check.
			conn.NetStatus = NetworkStatus.Online;

			return conn;
		}
	}
}
