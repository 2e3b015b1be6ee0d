/*
 * Event data that passes a device driver to handlers; the driver reference is stored and returned
 * unchanged.
 */
using System;

namespace PRIRORA.IODevice
{
	[System.Runtime.Serialization.DataContract]
	public class DeviceEventArgs : EventArgs
	{
		#region Private fields

		private readonly DeviceDriverBase m_driverBase;

		#endregion

		#region Public properties

		public DeviceDriverBase DeviceDriver
		{
			get { return m_driverBase; }
		}

		#endregion

		#region Constructor

		public DeviceEventArgs(DeviceDriverBase driverBase)
		{
			m_driverBase = driverBase;
		}

		#endregion
	}
}
