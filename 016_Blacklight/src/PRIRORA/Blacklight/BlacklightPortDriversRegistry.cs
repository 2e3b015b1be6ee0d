/*
 * Registers each port driver once, keyed by its core rank and GlobalIndex, and looks drivers up by
 * that same pair. Every access locks the shared dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight
{
	/// <summary>
	/// Process-wide map from core rank to ports keyed by global index. Only Main and Backup
	/// ranks exist, so other ranks throw KeyNotFoundException.
	/// </summary>
	public static class BlacklightPortDriversRegistry
	{
		private static readonly Dictionary<RedundancyRank, Dictionary<int, BlacklightPortDriver>>
			blacklightPorts = new RedundancyRank[] { RedundancyRank.Main, RedundancyRank.Backup }.ToDictionary(
				r => r,
				r => new Dictionary<int, BlacklightPortDriver>() );

		internal static void Register( BlacklightPortDriver blacklightPortDriver )
		{
			PriroraAssert.Assert( blacklightPortDriver != null, "blacklightPortDriver != null" );
			lock ( BlacklightPortDriversRegistry.blacklightPorts )
			{
				var portsByIndex = BlacklightPortDriversRegistry.blacklightPorts[blacklightPortDriver.DspCoreRedundancyRank];
				// A driver already present under its rank is rejected even at a different index.
				// This check scans all values of that rank.
				if ( portsByIndex.ContainsValue( blacklightPortDriver ) )
					throw new ArgumentException(
						"Blacklight port has already been registered", "blacklightPortDriver" );
				var index = blacklightPortDriver.GlobalIndex;
				// A second driver with the same GlobalIndex on the same rank is rejected.
				if ( portsByIndex.ContainsKey( index ) )
					throw new ArgumentException( "Index has already been registered", "blacklightPortDriver" );
				portsByIndex[index] = blacklightPortDriver;
			}
		}

		public static BlacklightPortDriver GetPortByGlobalIndex( RedundancyRank dspCoreRedundancyRank,
			int blacklightPortIndex )
		{
			lock ( BlacklightPortDriversRegistry.blacklightPorts )
			{
				// The index argument is matched against the GlobalIndex keys, with null passed as
				// the fallback for an unregistered index.
				return BlacklightPortDriversRegistry.blacklightPorts[dspCoreRedundancyRank]
					.TryGetValueOrDefault( blacklightPortIndex, null );
			}
		}
	}
}
