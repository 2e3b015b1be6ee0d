/*
 * Identifies a message source by display name and DSP redundancy rank.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.AudioEngineLib
{
	public interface IRxMessageSource
	{
		string DisplayName { get; }
		RedundancyRank DspRedundancyRank { get; }
	}
}
