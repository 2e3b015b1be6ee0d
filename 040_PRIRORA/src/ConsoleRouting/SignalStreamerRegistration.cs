/*
 * Associates the imported DSP audio, GPI and MIDI signal streamers with the local host in the
 * streamer registry. This happens once, when the composition container creates this shared
 * bootstrap component.
 */
using System.ComponentModel.Composition;

using RoutingEngine = PRIRORA.RoutingEngine;
using Composition = PRIRORA.UtilsLib.Platform.Composition;
using IONet = PRIRORA.IONet;
using GpiIO = PRIRORA.GpiIO;
using MidiIO = PRIRORA.MidiIO;
using DspIO = PRIRORA.DspIO;

namespace ConsoleRouting
{
    [Export(typeof(Composition.IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SignalStreamerRegistration : Composition.ServerBootstrapComponent
    {
        [ImportingConstructor]
        private SignalStreamerRegistration(
            RoutingEngine.Streaming.SignalTypeStreamerRegistry registry,
            DspIO.DspAudioSignalStreamer dspStreamer,
            GpiIO.GpiSignalStreamer gpiStreamer, MidiIO.MidiSignalStreamer midiStreamer)
        {
            var localServiceHostId = IONet.NetManager.Instance.LocalId;
            // Collecting the streamers in one array gives each of them the same association call,
            // in the order DSP, GPI, MIDI. Another streamer would need both a constructor import
            // and an entry here.
            var streamers = new RoutingEngine.Streaming.IStreamsSignalTypes[]
            {
                dspStreamer, gpiStreamer, midiStreamer
            };

            foreach (var streamer in streamers)
                registry.AssociateStreamerWithHost(localServiceHostId, streamer);
        }
    }
}
