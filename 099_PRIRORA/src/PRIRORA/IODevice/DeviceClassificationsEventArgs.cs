/*
 * Event data holding a classification array, serialised as a data contract through its private
 * field.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
	[DataContract]
	public class DeviceClassificationsEventArgs : EventArgs
	{
		[DataMember]
		private readonly Classification[] m_classifications;

		public DeviceClassificationsEventArgs(Classification[] classifications)
		{
			m_classifications = classifications;
		}

		public Classification[] Classifications
		{
			// Returns a shallow clone, so callers replacing entries don't alter the stored array.
			get { return (Classification[])m_classifications.Clone(); }
		}
	}
}
