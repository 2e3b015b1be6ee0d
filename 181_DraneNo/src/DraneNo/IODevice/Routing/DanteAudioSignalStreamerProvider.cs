/*
 * Exposes the MEF-supplied DanteAudioSignalStreamer under the IProvidesDanteDeviceSignalStreamer
 * contract, so importers of that contract collect it alongside any other exported streamers.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteRouting;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice.Routing.Streaming;

namespace DraneNo.IODevice.Routing
{
    [Export(typeof(IProvidesDanteDeviceSignalStreamer))]
    internal sealed class DanteAudioSignalStreamerProvider : IProvidesDanteDeviceSignalStreamer
    {
        IStreamsSignalTypes signalStreamer;

        [ImportingConstructor]
        DanteAudioSignalStreamerProvider(DanteAudioSignalStreamer audioSignalStreamer)
        {
            // The streamer is set once here; the private setter keeps it fixed afterwards.
            SignalStreamer = audioSignalStreamer;
        }

        public IStreamsSignalTypes SignalStreamer
        {
            get => signalStreamer;
            private set => signalStreamer = value;
        }
    }
}
