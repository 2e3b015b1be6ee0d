/*
 * Declares an event raised once routables are registered against a device.
 */
using System;

namespace PRIRORA.DraneNo.IODevice.Routing
{
	public interface IRegistersRoutablesAgainstChannelDrivers
	{
		event EventHandler<DeviceAudioSourcesAndDestsEventArgs> RegisteredRoutablesAgainstDevice;
	}
}
