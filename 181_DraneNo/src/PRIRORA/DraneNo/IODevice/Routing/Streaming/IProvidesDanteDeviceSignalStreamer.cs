/*
 * Gives read-only access to the signal streamer associated with a Dante device.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice.Routing;

namespace PRIRORA.DraneNo.IODevice.Routing.Streaming
{
	public interface IProvidesDanteDeviceSignalStreamer
	{
		IStreamsSignalTypes SignalStreamer { get; }
	}
}
