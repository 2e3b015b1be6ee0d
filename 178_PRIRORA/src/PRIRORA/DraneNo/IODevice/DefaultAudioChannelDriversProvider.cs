/*
 * Supplies a driver's audio channels by running a caller-given selector over the driver's audio
 * I/O collection, which is fetched once at construction. Both channel lists use the same selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;

namespace PRIRORA.DraneNo.IODevice
{
	/// <summary>
	/// Basic <see cref="IProvidesAudioChannelDrivers"/> implementation.
	/// </summary>
	public class DefaultAudioChannelDriversProvider : IProvidesAudioChannelDrivers
	{
		private DeviceIOCollection audioCollection;
		private Func<DeviceIOCollection, IEnumerable<DanteDeviceIO>> selectChannels;

		public DefaultAudioChannelDriversProvider(DanteDeviceDriver driver, Func<DeviceIOCollection, IEnumerable<DanteDeviceIO>> selectAudioChannelDrivers)
		{
			// The collection is captured here only. If the driver has no audio collection, it
			// stays null and both lists return empty.
			audioCollection = driver.GetDeviceIOCollection(SubHostId.Audio);
			selectChannels = selectAudioChannelDrivers;
		}

		public IEnumerable<DanteDeviceIO> AllChannels
		{
			get { return audioCollection == null ? Enumerable.Empty<DanteDeviceIO>() : selectChannels(audioCollection); }
		}

		public IEnumerable<DanteDeviceIO> RoutingMappedChannels
		{
			// Gives the same result as AllChannels, and the selector is called again on every
			// read.
			get { return audioCollection == null ? Enumerable.Empty<DanteDeviceIO>() : selectChannels(audioCollection); }
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				// After disposal both fields are null, so the channel properties return empty
				// sequences.
				audioCollection = null;
				selectChannels = null;
			}
		}
	}
}
