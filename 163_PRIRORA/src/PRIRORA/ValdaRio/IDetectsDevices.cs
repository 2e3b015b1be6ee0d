using System.Collections.Generic;

namespace PRIRORA.ValdaRio
{
	/// <summary>
	/// Devices communicating over a particular transport e.g Serial Ports, JTAG, Ethernet need to implement
	/// this interface
	/// </summary>
	public interface IDetectsDevices
	{
		/// <summary>
		/// String identifying the device detection 
		/// </summary>
		string DetectionType { get; }

		/// <summary>
		/// Return whether detection library is available
		/// </summary>
		bool LibraryIsPresent();

		/// <summary>
		/// Returns the detection library version, if that has any meaning for the library
		/// </summary>
		bool GetLibraryVersion(out string libraryVersion);

		/// <summary>
		/// Returns the devices that have been detected over a particular transport
		/// </summary>
		bool DetectDevices(out List<PriroraDeviceCommunication> devices);
	}
}
