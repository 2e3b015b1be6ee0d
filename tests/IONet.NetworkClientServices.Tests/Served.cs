using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Domains.Slots;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Remote.Services.Logicals;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib.Platform.Composition;

namespace IONet.NetworkClientServices.Tests
{
    /// <summary>
    /// The audio server's side as the program joins it: 103's parts composed by MEF, its services made from their
    /// descriptors. (Its bootstrapper is left out: it opens them over reliable sessions, which Mono's WCF lacks.)
    /// </summary>
    internal static class Served
    {
        private static readonly Lazy<IDescribesService[]> s_descriptors = new Lazy<IDescribesService[]>(() =>
        {
            var catalog = new FilteredCatalog(new AssemblyCatalog(typeof(LogicalsFilteringExtensions).Assembly),
                part => ReflectionModelServices.GetPartType(part).Value.Name != "ServicesBootstrapper");
            var container = new CompositionContainer(catalog);
            container.GetExportedValues<IServerBootstrapComponent>();
            return container.GetExportedValues<IDescribesService>().ToArray();
        });

        public static NetManager Net => NetManager.Instance;

        public static T Service<T>() => (T)s_descriptors.Value.Single(d => d.ServiceContractType == typeof(T)).CreateInstanceOfService();

        /// <summary>Opens each service as BuildAndOpenManagedService does, over plain net.tcp.</summary>
        public static void OpenOverTcp()
        {
            foreach (var descriptor in s_descriptors.Value)
            {
                var bindings = new Binding[] { new NetTcpBinding(SecurityMode.None) };
                var service = descriptor.GetServiceInstanceContextMode() == InstanceContextMode.Single
                    ? new SplitSingletonManagedService(descriptor.ServiceContractType, descriptor.CreateInstanceOfService(), bindings)
                    : (ManagedService)new SplitPerSessionManagedService(descriptor.ServiceType, descriptor.ServiceContractType, bindings);
                service.OpenService();
            }
        }

        /// <summary>Publishes a device with one IO of <paramref name="ioStyle"/>: host, card, slot, IO.</summary>
        public static Io PublishIo(string hostName, IoStyle ioStyle = IoStyle.Source)
        {
            var host = new Host(hostName, new DeviceID(hostName), new Classification("Stagebox"));
            var card = new SubHost(host, 1, "Card");
            var slot = new Slot(card, 1, "Inputs", Arrangement.Full);
            var io = new Io(slot, 1, ioStyle, "Mic 1", Signals.Audio, 1);
            Net.Domains.Register(host, card, slot, io);
            return io;
        }

        public static LogicalDevice Logical(string name, params Domain[] domains) =>
            new LogicalDevice(name, new[] { new OrderedAddressSet(domains.Select((domain, index) => new { domain, index })
                .ToDictionary(entry => (ushort)entry.index, entry => entry.domain)) }, default(HostID));
    }
}
