/*
 * Describes a provider of fixed streams for devices of one classification, built from a given
 * driver.
 */
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RoutingEngine.Streaming;

namespace PRIRORA.DraneNo.IODevice.Routing.Construction
{
	public interface IProvidesStaticStreams
	{
		Classification DeviceClassification { get; }
		Stream[] GetStaticStreams( DraneNo.IODevice.DanteDeviceDriver danteDeviceDriver );
	}
}
