/*
 * Singleton grouping provider that puts every device origin in one fixed "Network IO" group.
 */
using PRIRORA.IODevice;
using PRIRORA.IONet.Groups;

namespace PRIRORA.DraneNo.IODevice
{
	public sealed class DefaultDeviceGroupingIdsProvider : IProvidesGroupingIds
	{
		#region Declarations 

		private DefaultDeviceGroupingIdsProvider()
		{
		}

		public static readonly GroupingID DefaultGroupingId = new GroupingID("Network IO");
		#endregion

		#region Singleton
 
		private static readonly DefaultDeviceGroupingIdsProvider instance = new DefaultDeviceGroupingIdsProvider();

		public static DefaultDeviceGroupingIdsProvider Instance
		{
			get { return instance; }
		}

		#endregion

		#region Business Logic

		/// <summary>
		/// The origin is ignored. GroupingIdsProvider falls back to this method when no provider is
		/// registered.
		/// </summary>
		public GroupingID GetGroupingId(DeviceOrigin deviceOrigin)
		{
			return DefaultGroupingId;
		}

		#endregion
	}
}
