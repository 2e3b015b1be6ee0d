/*
 * Abstract DeviceIOBuilder whose sealed BuildDeviceIO returns an empty array for any profile.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IONet;

namespace IODevice
{
	internal abstract class PathCollectionPaneEditor : DeviceIOBuilder
	{
		public sealed override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
		{
			return new DeviceIO[0];
		}
	}
}
