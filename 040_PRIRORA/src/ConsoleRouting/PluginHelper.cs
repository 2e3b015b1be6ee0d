/*
 * Composed once as a shared bootstrap component. Its constructor associates each injected streamer
 * (DSP audio, GPI and MIDI) with the local host id in the shared streamer registry. It keeps no
 * state once construction ends.
 */
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.GpiIO;
using PRIRORA.MidiIO;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;

namespace ConsoleRouting
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal  sealed class  PluginHelper : ServerBootstrapComponent
    {
        [ImportingConstructor]
        private PluginHelper(SignalTypeStreamerRegistry registry, DspAudioSignalStreamer dspAudioSignalStreamer, GpiSignalStreamer gpiSignalStreamer, MidiSignalStreamer midiSignalStreamer)
        {
            // The local id is read once, so all three associations use the same host.
            HostID localHostId = NetManager.Instance.LocalId;
            IStreamsSignalTypes[] streamers = new IStreamsSignalTypes[] { dspAudioSignalStreamer, gpiSignalStreamer, midiSignalStreamer };
            foreach (var streamer in streamers)
            {
                registry.AssociateStreamerWithHost(localHostId, streamer);
            }
        }
    }
}
