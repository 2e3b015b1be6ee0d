using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.DanteDotNet.Network;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DanteDotNet.Tests
{
    /// <summary>The program hands the network interface manager its adapters; here there are none to set up.</summary>
    class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
        public event EventHandler SpecificationBecameReady { add { } remove { } }
        public bool SpecificationIsReady => false;
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;

        static NoAdapterConfiguration()
        {
            NetworkInterfaceManager.NetworkAdapterConfigurationProvider = new NoAdapterConfiguration();
            NetworkInterfaceManager.NetworkAdapterMonitor = new AllIpEnabledNetworkAdapterMonitor();
        }

        public static void Install() { }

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
