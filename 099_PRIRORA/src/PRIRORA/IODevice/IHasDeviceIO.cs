/*
 * Exposes a component's device I/O as a sequence of collections.
 */
namespace PRIRORA.IODevice
{
	using System.Collections.Generic;

	public interface IHasDeviceIO
	{
		IEnumerable<DeviceIOCollection> DeviceIOCollections { get; }
	}
}
