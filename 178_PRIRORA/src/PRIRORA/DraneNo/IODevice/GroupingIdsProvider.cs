/*
 * Lazily created singleton that passes grouping lookups to a registered provider. When none is
 * registered, it falls back to the default provider's single "Network IO" group.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.IONet.Groups;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice
{
	public class GroupingIdsProvider : IProvidesGroupingIds
	{
		#region Singleton

		private GroupingIdsProvider()
		{
		}

		private static readonly Lazy<GroupingIdsProvider> instance =
			new Lazy<GroupingIdsProvider>(() => new GroupingIdsProvider());

		public static GroupingIdsProvider Instance
		{
			get { return instance.Value; }
		}

		#endregion

		#region Business Logic

		private IProvidesGroupingIds registeredProvider;

		public void RegisterProvider(IProvidesGroupingIds provider)
		{
			// The assert expects only one provider to be registered.
			PriroraAssert.Assert(registeredProvider == null, "Provider already set.");
			registeredProvider = provider;
		}

		public GroupingID GetGroupingId(DeviceOrigin deviceOrigin)
		{
			// Before any registration, every origin resolves to the default group.
			if (registeredProvider == null)
				return DefaultDeviceGroupingIdsProvider.Instance.GetGroupingId(deviceOrigin);

			return registeredProvider.GetGroupingId(deviceOrigin);
		}

		#endregion
	}
}
