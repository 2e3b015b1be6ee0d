/*
 * Converts between the SyncSource enum and the integer sync codes used on the wire, in both
 * directions. It uses two dictionaries that mirror each other. Both Try methods return false for a
 * value with no entry instead of throwing.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
	/// <summary>
	/// Utility functions and data associated with the SyncSource.
	/// </summary>
	internal static class SyncSourceHelpers
	{
		#region Members

		/// <summary>
		/// The codes are 0 to 8, then 10; there is no 9, so TryGetSyncSource(9) returns false.
		/// </summary>
		public const int SyncInternal = 0,
			SyncWord = 1,
			SyncMadi = 2,
			SyncAes = 3,
			SyncDanteMaster = 4,
			SyncDanteSlave = 5,
			SyncBlacklight = 6,
			SyncOcp = 7,
			SyncVideo = 8,
			SyncMadiOnBlacklight = 10;

		/// <summary>
		/// A new SyncSource mapping must be added to both this table and SyncSources, or the
		/// conversion only works in one direction.
		/// </summary>
		private static readonly Dictionary<SyncSource, int> SyncValues = new Dictionary<SyncSource, int>
		{
			{SyncSource.Internal, SyncInternal},
			{SyncSource.Word, SyncWord},
			{SyncSource.Madi, SyncMadi},
			{SyncSource.Aes, SyncAes},
			{SyncSource.DanteMaster, SyncDanteMaster},
			{SyncSource.DanteSlave, SyncDanteSlave},
			{SyncSource.Blacklight, SyncBlacklight},
			{SyncSource.Ocp, SyncOcp},
			{SyncSource.Video, SyncVideo},
			{SyncSource.MadiOnBlacklight, SyncMadiOnBlacklight}
		};

		private static readonly Dictionary<int, SyncSource> SyncSources = new Dictionary<int, SyncSource>
		{
			{SyncInternal, SyncSource.Internal},
			{SyncWord, SyncSource.Word},
			{SyncMadi, SyncSource.Madi},
			{SyncAes, SyncSource.Aes},
			{SyncDanteMaster, SyncSource.DanteMaster},
			{SyncDanteSlave, SyncSource.DanteSlave},
			{SyncBlacklight, SyncSource.Blacklight},
			{SyncOcp, SyncSource.Ocp},
			{SyncVideo, SyncSource.Video},
			{SyncMadiOnBlacklight, SyncSource.MadiOnBlacklight}
		};

		#endregion

		#region Public Methods

		/// <summary>
		/// An extension method on SyncSource. Any enum member not in the table, such as an Invalid
		/// member if the enum has one, returns false with value 0.
		/// </summary>
		public static bool TryGetSyncValue(
			this SyncSource source, out int value)
		{
			return SyncValues.TryGetValue(
				source,
				out value);
		}

		/// <summary>
		/// Reverse lookup. For example, 6 gives Blacklight and 10 gives MadiOnBlacklight; an
		/// unknown code returns false with the default SyncSource.
		/// </summary>
		public static bool TryGetSyncSource(
			int value, out SyncSource source)
		{
			return SyncSources.TryGetValue(
				value,
				out source);
		}
		#endregion
	}
}
