using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DanteApi;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting.IO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DanteRouting.Tests
{
    /// <summary>The program hands the network interface manager its adapters; here there are none to set up.</summary>
    internal sealed class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
        public event EventHandler SpecificationBecameReady { add { } remove { } }
        public bool SpecificationIsReady => false;
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
    }

    /// <summary>A Dante transmit channel as a routable source, as 181 wraps one.</summary>
    internal sealed class TxSource : IDanteAudioSource
    {
        public TxSource(TxChannel txChannel) { TxChannel = txChannel; }
        public TxChannel TxChannel { get; }
        public int Index => TxChannel.Index;
        public string RouteName => "Output";
        public RoutingPoint RoutingPoint => RoutingPoint.DanteTx;
    }

    /// <summary>A Dante receive channel as a routable dest, as 181 wraps one.</summary>
    internal sealed class RxDest : IDanteAudioDest
    {
        public RxDest(RxChannel rxChannel) { RxChannel = rxChannel; }
        public RxChannel RxChannel { get; }
        public int Index => RxChannel.Index;
        public string RouteName => "Input";
        public RoutingPoint RoutingPoint => RoutingPoint.DanteRx;
    }

    /// <summary>
    /// Dante devices on the stand-in network, opened for routing, and the IONet domains their
    /// channels are registered at in the Dante IO registry.
    /// </summary>
    internal static class DanteNet
    {
        private static byte nextId = 0x40;

        static DanteNet()
        {
            NetworkInterfaceManager.NetworkAdapterConfigurationProvider = new NoAdapterConfiguration();
            NetworkInterfaceManager.NetworkAdapterMonitor = new AllIpEnabledNetworkAdapterMonitor();
            var server = new Host("Audio server", new DeviceID("dante-routing-tests"), new Classification("Console"));
            NetManager.Instance.Domains.Register(server);
            NetManager.Instance.LocalId = server.HostID;
            // As the program's subscription trackers do at start-up, before any source is registered.
            GC.KeepAlive(AudioSourceLookup.Instance);
        }

        public static RoutingDevice Open(SimDevice sim)
        {
            sim.DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, nextId++ };
            DanteNetwork.Add(sim);
            RoutingDevice device = DanteAPI.Devices.OpenRemoteDevice(sim.Name);
            Assert.True(Until(() => device.State == DanteFacade.Routing.DeviceState.Active
                && device.DeviceTxChannels.AllChannels.Length == sim.Tx.Count
                && device.DeviceRxChannels.AllChannels.Length == sim.Rx.Count));
            return device;
        }

        /// <summary>A host for the device with one IO of the given style and its component.</summary>
        public static Component Publish(string deviceName, IoStyle style)
        {
            var host = new Host(deviceName, new DeviceID(deviceName), new Classification("Dante device"));
            NetManager.Instance.Domains.Register(host);
            var slot = new Slot(new SubHost(host, 1, "Dante"), 1, "Channels", Arrangement.Full);
            var io = new Io(slot, 1, style, deviceName + " " + style, Signals.Audio, 1);
            var component = new Component(io, 1, "1", Signals.Audio, 1);
            Assert.Empty(NetManager.Instance.Domains.Register(slot.Parent, slot, io, component));
            return component;
        }

        public static Component RegisterSource(IDanteAudioSource source, string deviceName)
        {
            var component = Publish(deviceName, IoStyle.Output);
            DanteIoRegistry.Instance.Sources.RegisterRange(new Dictionary<IDanteAudioSource, Component> { { source, component } });
            return component;
        }

        public static Component RegisterDest(IDanteAudioDest dest, string deviceName)
        {
            var component = Publish(deviceName, IoStyle.Input);
            DanteIoRegistry.Instance.Dests.RegisterRange(new Dictionary<IDanteAudioDest, Component> { { dest, component } });
            return component;
        }

        /// <summary>Waits up to five seconds for the condition.</summary>
        public static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
