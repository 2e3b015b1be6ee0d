/*
 * Builds version data from component info; two of the three methods also take a card number.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.IO
{
	public interface IBuildsFirmwareVersionData
	{
		VersionData Get023VersionData(VersionedComponentInfo info, int cardNum);
		VersionData Get053VersionData(VersionedComponentInfo info, int cardNum);
		VersionData Get041VersionData(VersionedComponentInfo info);
	}
}
