/*
 * Implements the Streams query command, which prints the streams held at streaming nodes as tables
 * through a shared StubLoaderPaneEditor. Execute tries three modes in a fixed order and stops at
 * the first that claims the request: a stream ID takes precedence over a node name, and a node
 * name takes precedence over the show-all default. Switch arguments choose which of a node's four
 * stream collections to include, and a terminal number narrows the result further. When no
 * collection switch is given, all of the node's streams from ListDomain are used. Lookup failures
 * are reported on the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    /// <summary>Command to query the streams at streaming nodes.</summary>
    internal sealed class PageTablePaneEditor
    {
        // Argument names for streaming command.
        private const string StreamIdArg = "streamId";
        /// <summary>
        /// Each constant both declares an argument in UnregisterConfig and reads its value later,
        /// so a rename changes both sides together.
        /// </summary>
        private const string PathArg = "path";
        private const string NodeNameArg = "nodeName";
        private const string TerminalNumberArg = "terminalNumber";
        private const string InternalArg = "internal";
        private const string OriginatingArg = "originating";
        private const string ThroughArg = "through";
        private const string TerminatingArg = "terminating";
        /// <summary>
        /// Used to look up streams by ID, to find nodes by host, and to enumerate every node.
        /// </summary>
        private readonly Router router;
        /// <summary>
        /// Created once per command instance over the same router and reused for every table
        /// printed.
        /// </summary>
        private readonly StubLoaderPaneEditor streamDumper;

        /// <summary>Build an instance of the command.</summary>
        /// <param name="router">The router whose streams to query.</param>
        public PageTablePaneEditor(Router router)
        {
            this.router = router;
            streamDumper = new StubLoaderPaneEditor(router);
        }

        /// <summary>Filter a stream collection based on terminal number, if applicable.</summary>
        private static IEnumerable<Stream> FilterByTerminal(UserArgumentValues args, IEnumerable<Stream> streams)
        {
            // When no terminal number is obtained as an Int32, the streams pass through
            // unfiltered.
            if (!args.GetInt32ValueForArgument(TerminalNumberArg, out var terminal))
                return streams;

            // A stream is kept if its receive terminal port or its transmit terminal port equals
            // the number; one implementing both interfaces matches on either side, and one
            // implementing neither is dropped.
            return streams.Where(stream => (stream is IStreamsIn &&
                                            ((IStreamsIn)stream).Rx.Terminal.Port == terminal)
                                           ||
                                           (stream is IStreamsOut &&
                                            ((IStreamsOut)stream).Tx.Terminal.Port == terminal));
        }

        /// <summary>
        /// Yields one collection per present switch in the fixed order internal, originating,
        /// through, terminating, so combined switches concatenate in that order however they were
        /// typed.
        /// </summary>
        private static IEnumerable<IEnumerable<Stream>> GetSelectedCollections(StreamingNode node, UserArgumentValues args)
        {
            if (args.ArgumentIsPresent(InternalArg))
                yield return node.InternalStreams;

            if (args.ArgumentIsPresent(OriginatingArg))
                yield return node.OriginStreams;

            if (args.ArgumentIsPresent(ThroughArg))
                yield return node.ThroughStreams;

            if (args.ArgumentIsPresent(TerminatingArg))
                yield return node.TerminalStreams;
        }

        /// <summary>Filter a node's stream collections depending on executing command options.</summary>
        private static IEnumerable<Stream> FilterStreams(StreamingNode node, UserArgumentValues args)
        {
            // Materialised so the selection count can be checked without running the iterator
            // twice.
            var selected = GetSelectedCollections(node, args).ToArray();
            // For example, -o -e gives origin streams followed by terminal streams, while no
            // collection switch falls back to the node's full list.
            var streams = selected.Length == 0
                ? node.ListDomain() // If no switch is specified, show all streams at node.
                : selected.SelectMany(collection => collection.ToArray());

            // The terminal filter applies after collection selection in both branches.
            return FilterByTerminal(args, streams);
        }

        /// <summary>
        /// Builds a fresh Cmd on each get; the stream ID is an optional positional argument, and
        /// the switches use letters such as 'h' for through and 'e' for terminating.
        /// </summary>
        public Cmd UnregisterConfig
        {
            get
            {
                return new Cmd("Streams",
                               "Query streams; provide no switches to show all streams at node(s) of interest.",
                               Execute,
                               new OptionalArgument(StreamIdArg,
                                   "Runtime ID of any particular stream to display."),
                               new SwitchArgument('p', PathArg,
                                   "Show all streams involved in streaming pathways."),
                               new SwitchValueArgument('n', NodeNameArg,
                                   "Name of a streaming node host to filter by."),
                               new SwitchValueArgument('t', TerminalNumberArg,
                                   "Number of a node's terminal to filter by."),
                               new SwitchArgument('i', InternalArg,
                                   "Show streams that are internal to a node."),
                               new SwitchArgument('o', OriginatingArg,
                                   "Show streams for which the streamed signal originates at a node."),
                               new SwitchArgument('h', ThroughArg,
                                   "Show streams that pass through a node."),
                               new SwitchArgument('e', TerminatingArg,
                                   "Show streams for which the streamed signal terminates at a node."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // Order sets precedence: an ID query ignores any node name, and a node query skips the
            // show-all pass.
            if (TryShowStreamById(args))
                return;

            if (TryShowNodeStreams(args))
                return;

            // Reached only when neither an integer stream ID nor a node name was obtained.
            ShowAllStreams(args);

            return;
        }

        private bool TryShowStreamById(UserArgumentValues args)
        {
            // False when the ID is absent or cannot be read as an Int32, which lets Execute try
            // the next mode.
            if (args.GetInt32ValueForArgument(StreamIdArg, out var streamId) == false)
                return false;

            var stream = WindowSetPaneEditor.ConnectDevice(router, (uint)streamId);
            if (stream == null)
            {
                Console.WriteLine("Failed to find any stream with ID {0}.", streamId);
                // Returns true even on failure so that Execute does not fall back to the other
                // modes.
                return true;
            }

            // With -p, one table is printed for each pathway that starts at this stream, instead
            // of a single row.
            if (args.ArgumentIsPresent(PathArg))
            {
                // Display all pathways starting with the specified stream.
                if ((stream as IStreamsOut) == null)
                {
                    // Only a stream that implements IStreamsOut can be traced onward.
                    Console.WriteLine("Specified stream is not valid for tracing onward pathways.");
                    return true;
                }

                // Materialised so an empty result can be reported before anything is printed.
                var pathways = WindowSetPaneEditor.OpenSolution(router, stream as IStreamsOut).ToArray();
                if (pathways.Length == 0)
                {
                    Console.WriteLine("No pathways from stream {0}.", streamId);
                    return true;
                }

                // Each pathway gets its own table, separated by the blank line that ConnectNetwork
                // writes.
                foreach (var pathway in pathways)
                    streamDumper.ConnectNetwork(pathway);
            }
            else
            {
                // Without -p, the stream is shown as a one-row table with no node header.
                streamDumper.ConnectNetwork(new []{ stream }.AsEnumerable());
            }

            return true;
        }

        private bool TryShowNodeStreams(UserArgumentValues args)
        {
            // Without a node name this mode declines, and Execute falls through to ShowAllStreams.
            if (!args.GetValueForArgument(NodeNameArg, out var nodeName))
                return false;

            // Resolve the node host, if provided.
            Address address = NetManager.Instance.Domains.Resolve(nodeName);
            // The name must resolve to a host ID; any other kind of address is rejected.
            if (!address.IsHostID)
            {
                Console.WriteLine("Failed to resolve a host from {0}.", nodeName);
                return true;
            }

            // A null result means the router's stream manager holds no streaming node at that
            // host.
            StreamingNode node = router.StreamManager.Nodes.Get(address.HostID);
            if (node == null)
            {
                Console.WriteLine("Failed to find a node at host {0}.", nodeName);
                return true;
            }

            // The collection switches and terminal filter apply to this node alone.
            streamDumper.OpenSolution(node, FilterStreams(node, args));

            return true;
        }

        private void ShowAllStreams(UserArgumentValues args)
        {
            // No valid arguments: display all streams for all streaming nodes.
            foreach (StreamingNode node in WindowSetPaneEditor.ListDomain(router))
            {
                StreamingNode current = node;
                // Each node gets its own header and table through OpenSolution, filtered with the
                // same switches and terminal number as a single-node query.
                streamDumper.OpenSolution(node, FilterStreams(current, args));
            }
        }
    }
}
