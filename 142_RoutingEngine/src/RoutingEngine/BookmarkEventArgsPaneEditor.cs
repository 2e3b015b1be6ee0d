/*
 * Registers a console command that prints the signal-type streamers the registry holds: every
 * installed streamer, those of one host, or those of all known hosts. The command property hands
 * Execute to the interpreter, which picks one of three print paths from the parsed arguments. Host
 * output has two groups: internal streamers keyed by host id, and streamers at terminals whose
 * host id matches. Every listing is written to the console through one shared three-column table.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.EventArguments;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.RoutingEngine.Streaming.Codec;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal sealed class BookmarkEventArgsPaneEditor
    {
        private const string HostArgument = "host";
        private const string InstalledArgument = "installed";
        private readonly Router router;
        private readonly SignalTypeStreamerRegistry registry;

        public BookmarkEventArgsPaneEditor(Router router, SignalTypeStreamerRegistry registry)
        {
            this.router = router;
            this.registry = registry;
        }

        /// <summary>
        /// Shared by every listing; the last column shows the runtime type, so the concrete class
        /// appears even though only the interface is known.
        /// </summary>
        private static readonly Tabulator<IStreamsSignalTypes> StreamerTable = new Tabulator<IStreamsSignalTypes>(
            new ColumnDefinition<IStreamsSignalTypes>[]
            {
                new ColumnDefinition<IStreamsSignalTypes>(
                    "signal types",
                    signalStreamer => signalStreamer.SignalTypes),
                new ColumnDefinition<IStreamsSignalTypes>(
                    "supports internal",
                    signalStreamer => signalStreamer.SupportsInternalStreams.ToCheckMarkString()),
                new ColumnDefinition<IStreamsSignalTypes>(
                    "type name",
                    signalStreamer => signalStreamer.GetType()),
            });

        /// <summary>
        /// Built anew on each read; the argument names are the same constants Execute queries, so
        /// renaming one side alone would break the lookup.
        /// </summary>
        public Cmd OpenSolution
        {
            get
            {
                return new Cmd(
                    "SignalTypeStreamers",
                    "Print information about streaming capabilities for supported signal types.",
                    Execute,
                    new OptionalArgument(HostArgument, "Filter by a specific host."),
                    new SwitchArgument('s', InstalledArgument, "Print all installed signal streamers"));
            }
        }

        private void Execute(UserArgumentValues arguments)
        {
            // The installed switch wins over a host filter: with both given, only the installed
            // list is printed.
            if (arguments.ArgumentIsPresent(InstalledArgument))
            {
                PrintInstalledStreamers();
                return;
            }

            if (arguments.GetValueForArgument(HostArgument, out string hostName))
            {
                PrintHost(hostName);
                return;
            }

            PrintAllHosts();
        }

        private void PrintInstalledStreamers()
        {
            var signalStreamers = registry.SignalStreamers;
            Console.WriteLine("Installed signal streamers ({0} in total):", signalStreamers.Count);
            Console.WriteLine(StreamerTable.Tabulate(signalStreamers, false));
        }

        private void PrintHost(string hostName)
        {
            Address address = NetManager.Instance.Domains.Resolve(hostName);
            // A fully masked address is how a failed resolution shows here, so the address
            // overload is never tried.
            if (address.IsFullyMasked)
            {
                Console.WriteLine("Error: failed to resolve a host from \"{0}\".", hostName);
                return;
            }

            PrintHost(address);
        }

        private void PrintHost(Address address)
        {
            var hostId = address.HostID;
            // The domain name labels every later line; without one nothing more is printed for
            // this address.
            DomainName hostDomain = NetManager.Instance.Domains.Lookup(address);
            if (hostDomain == null)
            {
                Console.WriteLine("Error: no host associated with {0}.", address);
                return;
            }

            var internalStreamers = registry.InternalSignalStreamersByHostId;
            // Missing internal streamers only adds a note; the terminal section below still runs.
            if (!internalStreamers.ContainsKey(hostId))
            {
                Console.WriteLine("No internal signal streamers associated with {0}.", hostDomain);
            }
            else
            {
                var signalTypeStreamers = internalStreamers[hostId];
                Console.WriteLine(
                    "Signal streamers within {0} ({1} in total):",
                    hostDomain,
                    signalTypeStreamers.Count);
                Console.WriteLine(StreamerTable.Tabulate(signalTypeStreamers, false));
            }

            // Terminal streamers are keyed by terminal, so this host's entries are found by
            // comparing each key's host id; ToArray fixes the set so the printed count matches the
            // loop.
            var terminalSignalTypeStreamers = registry.SignalStreamersByTerminal
                .Where(pair => pair.Key.HostID == hostId)
                .ToArray();

            var terminalCount = terminalSignalTypeStreamers.Length;
            if (terminalCount == 0)
            {
                Console.WriteLine(
                    "No signal streamers associated with any terminals of {0}.",
                    hostDomain);
                return;
            }

            Console.WriteLine(
                "Signal streamers at terminals of {0} ({1} in total):",
                hostDomain,
                terminalCount);
            foreach (var pair in terminalSignalTypeStreamers)
            {
                var terminalDescription = pair.Key.ToDecoratedString(DecoratedStringFlags.ShowInDomain);
                Console.WriteLine("At terminal " + terminalDescription + ":");
                Console.WriteLine(StreamerTable.Tabulate(pair.Value, false));
            }
        }

        private void PrintAllHosts()
        {
            // A host with no domain name prints an error line and the loop continues with the next
            // host.
            foreach (var address in NetManager.Instance.Hosts.AllHosts.Select(host => host.Address))
            {
                PrintHost(address);
            }
        }
    }
}
