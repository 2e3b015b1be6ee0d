/*
 * Abstract IHasDeviceIO base; reading DeviceIOCollections throws NotSupportedException instead of
 * returning any collections.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IODevice;


namespace IODevice
{
	internal abstract class ConnectionContextPaneEditor : IHasDeviceIO
	{
		public IEnumerable<DeviceIOCollection> DeviceIOCollections { get { throw new NotSupportedException(); } }
	}
}
