/*
 * Abstract base that claims to provide audio channel drivers, yet both channel lists throw
 * NotSupportedException; subclasses supply only Dispose.
 */
using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
	internal abstract class ViewConverterPluginEventArgs : IProvidesAudioChannelDrivers
	{
		public abstract void Dispose();

		IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.AllChannels => throw new NotSupportedException();

		IEnumerable<DanteDeviceIO> IProvidesAudioChannelDrivers.RoutingMappedChannels => throw new NotSupportedException();
	}
}
