/*
 * Serializable Dante device settings that carry a device snapshot, a channel snapshot and
 * capabilities through data contract serialization. Known types are declared on the class and
 * registered at type load so these members can round-trip.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice
{
    /// <summary>
    /// Serializable settings of a Dante device.
    /// </summary>
    [DataContract]
	[KnownType(typeof(SubHostId))]
	[KnownType(typeof(Snapshot))]
	[KnownType(typeof(DanteDeviceChannelsSnapshot))]
	[KnownType(typeof(Capabilities))]
	public class DanteDeviceSettings : DeviceSettings, IHasCapabilities
	{
		#region Declarations 

		private Snapshot deviceSnapshot;
		private DanteDeviceChannelsSnapshot channelsSnapshot;
		private Capabilities capabilities;
		/// <summary>
		/// Runs once, before first use of the type. It adds this class to the base known-type list,
		/// and adds the analogue input mode and ownership state types to Snapshot's known types.
		/// </summary>
		static DanteDeviceSettings()
		{
			AddKnownTypes(new[] { typeof(DanteDeviceSettings) });
			Snapshot.AddKnownTypes(new[] { typeof(AnalogueInputMode), typeof(OwnershipState) });
		}

		#endregion

        #region DataMemberss

		/// <summary>
		/// Plain field wrappers with no validation, so a null value is stored and serialized as it
		/// is.
		/// </summary>
		[DataMember]
		public Snapshot DeviceSnapshot
		{
			get { return deviceSnapshot; }
			set { deviceSnapshot = value; }
        }

		[DataMember]
		public DanteDeviceChannelsSnapshot ChannelsSnapshot
		{
			get { return channelsSnapshot; }
			set { channelsSnapshot = value; }
        }

		[DataMember]
		public Capabilities Capabilities
		{
			get { return capabilities; }
			set { capabilities = value; }
        }

		#endregion
	}
}
