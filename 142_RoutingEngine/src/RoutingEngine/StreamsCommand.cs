/*
 * Implements the "Streams" console command. CopyOptions builds the command definition with its
 * arguments and binds Execute as the handler. Execute tries three modes in priority order: a
 * single stream by runtime ID (optionally with its onward pathways), the streams of one named
 * node, and finally the streams of every streaming node. The first mode whose argument is present
 * handles the call, even when it only prints an error. Both node modes share SelectStreams, which
 * picks stream kinds from the switches and then narrows the result by terminal number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;

namespace RoutingEngine
{
    internal sealed class StreamsCommand
    {
        /// <summary>
        /// These names both declare the arguments in CopyOptions and read them back from
        /// UserArgumentValues, so one constant must serve both places.
        /// </summary>
        private const string streamIdArgument = "streamId";
        private const string pathArgument = "path";
        private const string nodeNameArgument = "nodeName";
        private const string terminalNumberArgument = "terminalNumber";
        private const string internalArgument = "internal";
        private const string originatingArgument = "originating";
        private const string throughArgument = "through";
        private const string terminatingArgument = "terminating";

        private readonly Router router;
        private readonly StreamTablePrinter streamTabulator;

        public StreamsCommand(Router router)
        {
            this.router = router;
            this.streamTabulator = new StreamTablePrinter(router);
        }

        /// <summary>
        /// Each read builds a new Cmd, with Execute bound as its handler.
        /// </summary>
        public PRIRORA.CmdInterp.Cmd CopyOptions
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd(
                    "Streams",
                    "Query streams; provide no switches to show all streams at node(s) of interest.",
                    this.Execute,

                    new PRIRORA.CmdInterp.OptionalArgument(streamIdArgument, "Runtime ID of any particular stream to display."),
                    new PRIRORA.CmdInterp.SwitchArgument('p', pathArgument,
                        "Show all streams involved in streaming pathways."),
                    new PRIRORA.CmdInterp.SwitchValueArgument('n', nodeNameArgument,
                        "Name of a streaming node host to filter by."),
                    new PRIRORA.CmdInterp.SwitchValueArgument('t', terminalNumberArgument,
                        "Number of a node's terminal to filter by."),

                    new PRIRORA.CmdInterp.SwitchArgument('i', internalArgument, "Show streams that are internal to a node."),
                    new PRIRORA.CmdInterp.SwitchArgument('o', originatingArgument,
                        "Show streams for which the streamed signal originates at a node."),
                    new PRIRORA.CmdInterp.SwitchArgument('h', throughArgument, "Show streams that pass through a node."),
                    new PRIRORA.CmdInterp.SwitchArgument('e', terminatingArgument,
                        "Show streams for which the streamed signal terminates at a node.")
                );
            }
        }

        private void Execute(UserArgumentValues argv)
        {
            // A stream ID takes precedence, so node-name and terminal switches are ignored
            // whenever it is given.
            if (this.TryShowStream(argv)
            ) return;

            // Reached only without a stream ID; a node name then replaces the listing of every
            // node.
            if (this.TryShowNodeStreams(argv)
            ) return;

            // The kind and terminal switches still apply here, to each node in turn.
            this.ShowAllNodeStreams(argv);
        }

        private bool TryShowStream(UserArgumentValues argv)
        {
            // Returns false only when no integer stream ID is obtained; every later outcome,
            // including a failed lookup, counts as handled.
            if (!argv.GetInt32ValueForArgument(streamIdArgument, out var streamRuntimeUid)
            ) return false;

            // The signed value is cast to uint, so a negative ID such as -1 wraps to 4294967295
            // before the search.
            var stream = RouterExtensions.FindStream(this.router, (uint) streamRuntimeUid);
            if (stream == null)
            {
                Console.WriteLine("Failed to find any stream with ID {0}.", streamRuntimeUid);
                return true;
            }

            if (argv.ArgumentIsPresent(pathArgument))
            {
                // Tracing onward requires an output side; a stream without IStreamsOut is reported
                // and treated as handled.
                if (!(stream is IStreamsOut nominalStream))
                {
                    Console.WriteLine("Specified stream is not valid for tracing onward pathways.");
                    return true;
                }

                // Each chain found from the stream is printed as its own table.
                var pathways = RouterExtensions.GetStreamChains(this.router, nominalStream).ToArray();
                if (pathways.Length == 0)
                {
                    Console.WriteLine("No pathways from stream {0}.", streamRuntimeUid);
                    return true;
                }

                foreach (var pathway in pathways)
                {
                    this.streamTabulator.PrintStreams(pathway);
                }
            }
            else
            {
                this.streamTabulator.PrintStreams(new[]
                {
                    stream
                });
            }

            return true;
        }

        private bool TryShowNodeStreams(UserArgumentValues argv)
        {
            if (!argv.GetValueForArgument(nodeNameArgument, out var nodeName)
            ) return false;

            var nodeAddress = NetManager.Instance.Domains.Resolve(nodeName);
            // The name must resolve to a host address; anything else is reported and still counts
            // as handled.
            if (!nodeAddress.IsHostID)
            {
                Console.WriteLine("Failed to resolve a host from {0}.", nodeName);
                return true;
            }

            // Nodes are keyed by host ID, so the resolved address's host ID selects the node.
            var node = this.router.RouteStreamer.Nodes.Get(nodeAddress.HostID);
            if (node == null)
            {
                Console.WriteLine("Failed to find a node at host {0}.", nodeName);
                return true;
            }

            this.streamTabulator.PrintNodeStreams(node, SelectStreams(node, argv));
            return true;
        }

        private void ShowAllNodeStreams(UserArgumentValues argv)
        {
            foreach (var node in RouterExtensions.GetStreamingNodes(this.router))
            {
                var nodeForClosure = node;
                this.streamTabulator.PrintNodeStreams(node, SelectStreams(nodeForClosure, argv));
            }
        }

        private static IEnumerable<Stream> SelectStreams(StreamingNode node, UserArgumentValues argv)
        {
            // Materialised so the code can tell when no kind switch is present; in that case all
            // of the node's streams are used.
            var streamKinds = SelectStreamKinds(node, argv).ToArray();

            IEnumerable<Stream> streams = streamKinds.Length > 0
                ? streamKinds.SelectMany(kind => kind.ToArray())
                : node.GetAllStreams();

            // The terminal filter is applied after kind selection, so the two kinds of switch
            // combine.
            return FilterByTerminal(argv, streams);
        }

        private static IEnumerable<Stream> FilterByTerminal(UserArgumentValues argv, IEnumerable<Stream> streams)
        {
            int terminalNumber;

            // Without a terminal number, the selected streams are returned unfiltered.
            if (!argv.GetInt32ValueForArgument(terminalNumberArgument, out terminalNumber)
            ) return streams;

            // A stream is kept when either its receive or its transmit terminal port matches. For
            // example, with -t 3, a stream that is both IStreamsIn and IStreamsOut, with Tx on
            // port 3 and Rx on port 5, is kept.
            return streams.Where(s =>
            {
                if (s is IStreamsIn sIn && sIn.Rx.Terminal.Port == terminalNumber)
                    return true;

                if (s is IStreamsOut sOut && sOut.Tx.Terminal.Port == terminalNumber)
                    return true;

                return false;
            });
        }

        private static IEnumerable<IEnumerable<Stream>> SelectStreamKinds(StreamingNode node, UserArgumentValues argv)
        {
            // Kinds are yielded in the fixed order internal, originating, through, terminating,
            // whatever order the switches were given in. SelectMany then concatenates them, so
            // rows are grouped in that order.
            if (argv.ArgumentIsPresent(internalArgument))
                yield return node.InternalStreams;
            if (argv.ArgumentIsPresent(originatingArgument))
                yield return node.OriginStreams;
            if (argv.ArgumentIsPresent(throughArgument))
                yield return node.ThroughStreams;
            if (argv.ArgumentIsPresent(terminatingArgument))
                yield return node.TerminalStreams;
        }
    }
}
