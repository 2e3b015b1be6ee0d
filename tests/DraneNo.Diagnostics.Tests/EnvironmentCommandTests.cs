using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace PRIRORA.DraneNo.Diagnostics.Tests
{
    public class EnvironmentCommandTests
    {
        /// <summary>A program's Dante environment with the serial channel on and no metering server.</summary>
        sealed class SerialEnvironment : DraneNoEnvironment
        {
            public override bool SerialIsEnabled => true;
        }

        /// <summary>The program hands the network interface manager its adapters; here there are none to set up.</summary>
        sealed class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
        {
            public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
            public event EventHandler SpecificationBecameReady { add { } remove { } }
            public bool SpecificationIsReady => false;
            public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
        }

        static string Type(CmdLevel root, string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            Interp.Instance.CurrentLevel = root;
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        // The diagnostics parts are composed as the server composes its bootstrap components, with
        // the program's environment; the Tempest level's ENVironment command shows its channels,
        // and "available" follows the ConMon client.
        [Fact]
        public void EnvironmentShowsTheChannelsAndWhetherTheConMonClientExists()
        {
            NetworkInterfaceManager.NetworkAdapterConfigurationProvider = new NoAdapterConfiguration();
            NetworkInterfaceManager.NetworkAdapterMonitor = new AllIpEnabledNetworkAdapterMonitor();
            CmdLevel root = Interp.Instance.CurrentLevel;
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(ICommand).Assembly), new AssemblyCatalog(typeof(ServiceDiscovery.ServiceDiscoveryCommandLevel).Assembly)));
            container.ComposeExportedValue<DraneNoEnvironment>(new SerialEnvironment());
            container.GetExportedValues<IServerBootstrapComponent>();

            string[] table = Type(root, "DANTE Tempest ENVironment\n").Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            int heading = Array.IndexOf(table, "available  metering  serial  vendor b'cast");
            Assert.True(heading >= 0, string.Join("\n", table));
            Assert.Equal(new string(' ', 21) + "X", table[heading + 2]);

            GC.KeepAlive(DanteAPI.ConMonClient);
            table = Type(root, "DANTE Tempest ENVironment\n").Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            heading = Array.IndexOf(table, "available  metering  serial  vendor b'cast");
            Assert.Equal("X" + new string(' ', 20) + "X", table[heading + 2]);
        }
    }
}
