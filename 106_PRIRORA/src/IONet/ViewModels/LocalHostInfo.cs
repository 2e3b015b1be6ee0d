/*
 * Looks up the local host ID once, through INetQueryService, when the class is first used, and
 * caches it. It asserts that the ID is not HostID.Default.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.ViewModels;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;
using Imports = PRIRORA.IONet.ViewModels.Imports;

namespace IONet.ViewModels
{
	internal static class LocalHostInfo
	{
		private static readonly HostID localHostId;

		static LocalHostInfo() {
			localHostId = Imports.Instance.AccessService<INetQueryService, HostID>(service => service.GetLocalHostId());
			PriroraAssert.Assert(LocalHostId != HostID.Default, "LocalHostId is HostID.Default");
		}

		internal static HostID LocalHostId => localHostId;
	}
}
