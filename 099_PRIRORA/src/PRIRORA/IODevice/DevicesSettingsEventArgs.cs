/*
 * Event data holding a device settings array, serialised through its private field. The getter
 * returns a shallow clone, so callers cannot replace the stored entries.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
	[DataContract]
	public class DevicesSettingsEventArgs : EventArgs
	{
		[DataMember]
		private readonly DeviceSettings[] m_deviceSettings;

		public DevicesSettingsEventArgs(DeviceSettings[] deviceSettings)
		{
			m_deviceSettings = deviceSettings;
		}

		public DeviceSettings[] DevicesSettings
		{
			get { return (DeviceSettings[])m_deviceSettings.Clone(); }
		}
	}
}
