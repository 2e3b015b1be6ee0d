/*
 * Lists four device origins, with Unknown as the default zero value.
 */
namespace PRIRORA.IODevice
{
	public enum DeviceOrigin
	{
		Unknown,
		Forced,
		Loaded,
		Detected
	}
}
