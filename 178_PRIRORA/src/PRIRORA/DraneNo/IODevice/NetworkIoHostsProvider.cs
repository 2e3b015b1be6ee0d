using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{
	public static class NetworkIoHostsProvider
	{
		private static readonly string groupName = DefaultDeviceGroupingIdsProvider.DefaultGroupingId.Name;
		public static IEnumerable<Host> NetworkIoHosts
		{
			get
			{
				// Only hosts in the "Network IO" group are returned; a missing group, or one that
				// is not a host-ID-to-Domain dictionary, gives an empty list.
				var groupDomains =
					NetManager.Instance.Domains.AllGroups.TryGetValueOrDefault(groupName) as Dictionary<HostID, Domain>;

				if (groupDomains == null)
					return Enumerable.Empty<Host>();

				return groupDomains.Select(kvp => kvp.Value).OfType<Host>();
			}
		}
	}
}
