using System.ComponentModel.Composition.Hosting;
using System.Linq;
using PRIRORA.BulkIO;
using PRIRORA.DspIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace PRIRORA.ConsoleIO.Tests
{
    public class LocalAudioIORegistryTests
    {
        private sealed class LocalHostProvider : IProvidesLocalHost
        {
            public Host LocalHost { get; set; }
        }

        // The console's local host, its sub hosts (made by the sub host lookup) and the local
        // audio I/O registry, composed as the audio server composes them; a MADI connector's
        // channels are registered as a slot of the FX loop sub host (which the broadcast console
        // names "MADI Port"), its inputs (DSP sources) in one
        // range and its outputs (DSP dests) in another range for the same slot. Each channel
        // becomes a published I/O domain, with a component per leg, that the DSP I/O registry
        // resolves to the channel.
        [Fact]
        public void RegistersAMadiPortAsIONetInputsAndOutputs()
        {
            var host = new Host("Console", new DeviceID("consoleio-console"), new Classification("Console"));
            NetManager.Instance.Domains.Register(host);
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new LocalHostProvider { LocalHost = host });
            new CompositionContainer(new TypeCatalog(typeof(SubHostLookup), typeof(LocalAudioIORegistry)))
                .GetExportedValues<IServerBootstrapComponent>().ToArray();

            var connector = MadiConnector.CreateRange(new[] { 0 }, new[] { 0 }, new[] { 0 },
                new MadiClock(SampleRate.Rate48KHZ), new ConnectorMemories(), new DspCard())[0];
            var inputs = connector.AllRoutableInputs;
            var outputs = connector.AllRoutableOutputs;
            var registry = LocalAudioIORegistry.Instance;
            registry.Register(new AudioSlotIORange(SubHostID.EffectsLoop, 3) { SlotName = "MADI 1", Sources = inputs });
            registry.Register(new AudioSlotIORange(SubHostID.EffectsLoop, 3) { SlotName = "MADI 1", Dests = outputs });

            var madi = SubHostLookup.Instance.GetSubHost(SubHostID.EffectsLoop);
            Assert.Equal("MADI Port", madi.Name);
            var slot = madi.SubDomains.OfType<Slot>().Single();
            Assert.Equal("MADI 1", slot.Name);
            Assert.Equal(Arrangement.Router, slot.ArrangementOfSubDomains);

            var sources = NetManager.Instance.Domains.GetSubDomains(slot.Address, IoStyle.Source);
            var dests = NetManager.Instance.Domains.GetSubDomains(slot.Address, IoStyle.Destination);
            Assert.Equal(inputs.Length, sources.Length);
            Assert.Equal(outputs.Length, dests.Length);
            for (var channel = 0; channel < inputs.Length; channel++)
            {
                var input = inputs[channel];
                var output = outputs[channel];
                var source = (Io)registry.DspIoRegistry.Sources.GetDomain(input);
                var dest = (Io)registry.DspIoRegistry.Dests.GetDomain(output);
                Assert.Contains(source, sources);
                Assert.Contains(dest, dests);
                Assert.Equal(input.RouteName, source.Name);
                Assert.Equal(Signals.Audio, source.CarriedSignals);
                Assert.Same(input, registry.DspIoRegistry.Sources.GetByAddress(source.Address));
                Assert.Same(output, registry.DspIoRegistry.Dests.GetByAddress(dest.Address));
                Assert.Equal(input.NumLegs(), NetManager.Instance.Domains.GetSubDomains(source.Address).Length);
                Assert.Equal(output.NumLegs(), NetManager.Instance.Domains.GetSubDomains(dest.Address).Length);
            }
        }
    }
}
