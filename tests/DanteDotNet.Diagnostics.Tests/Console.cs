using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DanteDotNet.Diagnostics.Tests
{
    /// <summary>
    /// The program's console: the diagnostics part is composed as the server composes its bootstrap components,
    /// and lines are typed into the interpreter.
    /// </summary>
    static class DanteConsole
    {
        static readonly CmdLevel Root;

        static DanteConsole()
        {
            NetworkInterfaceManager.NetworkAdapterConfigurationProvider = new NoAdapterConfiguration();
            NetworkInterfaceManager.NetworkAdapterMonitor = new AllIpEnabledNetworkAdapterMonitor();
            DanteAPI.StartBrowsing();
            Root = Interp.Instance.CurrentLevel;
            var container = new CompositionContainer(new AssemblyCatalog(typeof(ICommand).Assembly));
            container.GetExportedValues<IServerBootstrapComponent>();
        }

        public static string Type(string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            Interp.Instance.CurrentLevel = Root;
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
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

        /// <summary>The program hands the network interface manager its adapters; here there are none to set up.</summary>
        class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
        {
            public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
            public event EventHandler SpecificationBecameReady { add { } remove { } }
            public bool SpecificationIsReady => false;
            public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
        }
    }
}
