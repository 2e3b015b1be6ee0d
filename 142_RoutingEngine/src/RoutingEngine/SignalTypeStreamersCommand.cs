/*
 * Implements the console command "SignalTypeStreamers", which prints tables of signal-type
 * streamers held in a streamer registry. OnCommand picks one mode in priority order: the installed
 * switch lists every registered streamer, a host argument prints one host, and otherwise every
 * known host is printed. For a host, the name is resolved to an address, the domain is looked up,
 * and two sections follow: internal streamers stored under the host ID, then streamers attached to
 * each terminal whose HostID matches. All output goes through one shared tabulator.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;

namespace RoutingEngine
{
    internal sealed class SignalTypeStreamersCommand {
        private const string HostArgumentName = "host";
        private const string InstalledArgumentName = "installed";

        /// <summary>
        /// Static and shared by all instances; the last column shows the runtime type of each
        /// streamer.
        /// </summary>
        private static readonly Tabulator<IStreamsSignalTypes> streamersTabulator =
            new Tabulator<IStreamsSignalTypes>(new ColumnDefinition<IStreamsSignalTypes>("signal types", st => st.SignalTypes),
                                               new ColumnDefinition<IStreamsSignalTypes>("supports internal", st => st.SupportsInternalStreams.ToCheckMarkString()),
                                               new ColumnDefinition<IStreamsSignalTypes>("type name", st => st.GetType()));

        private readonly Router router;
        private readonly SignalTypeStreamerRegistry streamerRegistry;

        public SignalTypeStreamersCommand(Router router, SignalTypeStreamerRegistry streamerRegistry) {
            this.router = router;
            this.streamerRegistry = streamerRegistry;
        }

        /// <summary>
        /// A new Cmd is built on every read of this property.
        /// </summary>
        public Cmd Command {
            get {
                return new Cmd("SignalTypeStreamers",
                               "Print information about streaming capabilities for supported signal types.",
                               OnCommand,
                               new OptionalArgument(HostArgumentName, "Filter by a specific host."),
                               new SwitchArgument('s', InstalledArgumentName, "Print all installed signal streamers"));
            }
        }

        void OnCommand(UserArgumentValues args) {
            // The installed switch wins, so a host argument given with it is ignored.
            if (args.ArgumentIsPresent(InstalledArgumentName)) {
                PrintInstalledStreamers();
                return;
            }

            string urlFilter;
            if (args.GetValueForArgument(HostArgumentName, out urlFilter)) {
                PrintHostStreamers(urlFilter);
                return;
            }

            PrintAllHosts();
        }

        void PrintInstalledStreamers() {
            var signalStreamers = streamerRegistry.SignalStreamers;

            Console.WriteLine("Installed signal streamers ({0} in total):", signalStreamers.Count);
            Console.WriteLine(streamersTabulator.Tabulate(signalStreamers));
        }

        /// <summary>
        /// Only full masking is rejected here; whether the address maps to a host is left to the
        /// lookup in the Address overload.
        /// </summary>
        void PrintHostStreamers(string hostName) {
            var debugDomAddress = NetManager.Instance.Domains.Resolve(hostName);
            if (debugDomAddress.IsFullyMasked) {
                Console.WriteLine("Error: failed to resolve a host from \"{0}\".", hostName);
                return;
            }

            PrintHostStreamers(debugDomAddress);
        }

        void PrintHostStreamers(Address address) {
            // The host ID keys both the internal-streamer dictionary and the terminal filter
            // below.
            var debugDomHostId = address.HostID;

            var dom = NetManager.Instance.Domains.Lookup(address);
            if (dom == null) {
                Console.WriteLine("Error: no host associated with {0}.", address);
                return;
            }

            var debugDomSignalStreamers = streamerRegistry.InternalSignalStreamersByHostId;
            // A missing host entry prints a note but does not stop the method; the terminal
            // section still runs.
            if (!debugDomSignalStreamers.ContainsKey(debugDomHostId))
                Console.WriteLine("No internal signal streamers associated with {0}.", dom);
            else {
                var signalStreamers = debugDomSignalStreamers[debugDomHostId];

                Console.WriteLine("Signal streamers within {0} ({1} in total):", dom, signalStreamers.Count);
                Console.WriteLine(streamersTabulator.Tabulate(signalStreamers));
            }

            // Materialized so the count and the loop use the same snapshot of associations whose
            // terminal belongs to this host.
            var debugDomSignalStreamersByTerminal = streamerRegistry.SignalStreamersByTerminal
                                                                .Where(assocPair => assocPair.Key.HostID == debugDomHostId)
                                                                .ToArray();

            var count = debugDomSignalStreamersByTerminal.Length;
            if (count == 0)
                Console.WriteLine("No signal streamers associated with any terminals of {0}.", dom);
            else {
                Console.WriteLine("Signal streamers at terminals of {0} ({1} in total):", dom, count);
                foreach (var signalStreamerAssociation in debugDomSignalStreamersByTerminal) {
                    // The terminal is labelled with its port decoration before its streamers are
                    // tabulated.
                    var debugDomSignalStreamerTerminal = signalStreamerAssociation.Key.ToDecoratedString(DecoratedStringFlags.Port);

                    Console.WriteLine("At terminal " + debugDomSignalStreamerTerminal + ":");
                    Console.WriteLine(streamersTabulator.Tabulate(signalStreamerAssociation.Value));
                }
            }
        }

        void PrintAllHosts() {
            // Each host goes straight to the Address overload, so no name resolution happens here.
            foreach (var host in NetManager.Instance.Hosts.AllHosts.Select(host => host.Address))
                PrintHostStreamers(host);
        }
    }
}
