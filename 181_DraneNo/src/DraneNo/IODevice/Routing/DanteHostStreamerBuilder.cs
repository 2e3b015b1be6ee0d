/*
 * Registers the one shared audio signal streamer against each integrated Dante device's network
 * host ID in the SignalTypeStreamerRegistry. The DeviceComponentBuilder hook
 * HandleDeviceIntegrated delivers each device. The base handler runs first, then the association.
 * Both dependencies are supplied by MEF through the importing constructor.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteRouting;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DraneNo.IODevice.Routing
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(DeviceComponentBuilder))]
    internal sealed class DanteHostStreamerBuilder : DeviceComponentBuilder
    {
        readonly SignalTypeStreamerRegistry streamerRegistry;
        readonly DanteAudioSignalStreamer audioSignalStreamer;

        [ImportingConstructor]
        DanteHostStreamerBuilder([Import] SignalTypeStreamerRegistry streamerRegistry, [Import] DanteAudioSignalStreamer audioSignalStreamer)
        {
            this.streamerRegistry = streamerRegistry;
            this.audioSignalStreamer = audioSignalStreamer;
        }

        protected override void HandleDeviceIntegrated(DanteDeviceDriver danteDeviceDriver)
        {
            base.HandleDeviceIntegrated(danteDeviceDriver);

            AssociateAudioStreamerWithHost(danteDeviceDriver);
        }

        void AssociateAudioStreamerWithHost(DanteDeviceDriver danteDeviceDriver)
        {
            var hostID = danteDeviceDriver.NetHost.Address.HostID;
            // Every host is associated with the same audioSignalStreamer instance. The key is the
            // host ID taken from the driver's network address.
            streamerRegistry.AssociateStreamerWithHost(hostID, audioSignalStreamer);
        }
    }
}
