using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DraneNo.Construction;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DraneNo.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>The program hands DraneNo its network adapters; here there are none to set up.</summary>
    internal sealed class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
        public event EventHandler SpecificationBecameReady { add { } remove { } }
        public bool SpecificationIsReady => false;
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
    }

    internal sealed class TestMetering : IServesMetering
    {
        public int Starts, Stops;
        public void Start() => Starts++;
        public void Stop() => Stops++;
        public void RemoveDevice(DeviceId deviceId) { }
        public void Dispose() { }
    }

    /// <summary>What a program's Dante environment does with the nodes it is told of: here, lists their names.</summary>
    internal sealed class TestEnvironment : DraneNoEnvironment
    {
        public readonly ConcurrentQueue<string> Added = new ConcurrentQueue<string>();

        public TestEnvironment(IServesMetering meteringServer) : base(meteringServer) { }

        protected override void ProcessNodeAdded(NetworkNode node) => Added.Enqueue(((Device)node).Name);
    }

    internal static class Dante
    {
        static Dante()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.Cryptography.Cryptography.SetCryptographyProvider(
                new PRIRORA.TalbeVik.Platform.Cryptography.PcCryptography(new TraceSource("PcCryptography")));
            GC.KeepAlive(TestAssigner.Instance);
            // As the audio server does at start-up.
            CoreComponentsInitialiser.Init(new CoreComponentsInitialiserFactories(
                () => new NoAdapterConfiguration(), () => new AllIpEnabledNetworkAdapterMonitor()));
        }

        public static void Setup() { }

        /// <summary>
        /// The program's composition, done once: its bootstrap components with its Dante environment.
        /// What the ConMon client config held right after it is kept, as later tests change it.
        /// </summary>
        public static readonly Lazy<Bootstrapped> Bootstrap = new Lazy<Bootstrapped>(() =>
        {
            var metering = new TestMetering();
            var environment = new TestEnvironment(metering);
            var container = new CompositionContainer(new AssemblyCatalog(typeof(DraneNoEnvironment).Assembly));
            container.ComposeExportedValue<DraneNoEnvironment>(environment);
            int components = container.GetExportedValues<IServerBootstrapComponent>().Count();
            ClientConfig config = DanteAPI.ConMonClientConfig;
            return new Bootstrapped
            {
                Components = components, Environment = environment, Metering = metering, RequestLimit = config.RequestLimit,
                MeteringChannel = config.IsChannelEnabled(ChannelType.Metering), SerialChannel = config.IsChannelEnabled(ChannelType.Serial),
            };
        });

        internal sealed class Bootstrapped
        {
            public int Components;
            public TestEnvironment Environment;
            public TestMetering Metering;
            public uint? RequestLimit;
            public bool MeteringChannel, SerialChannel;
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
