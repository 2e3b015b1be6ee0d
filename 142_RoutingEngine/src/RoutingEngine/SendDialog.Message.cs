/*
 * Extension methods on Router that walk the streaming graph and turn named route requests into
 * addressed ones. ListDomain and SplitFunction flatten every stream on every host's streaming
 * node. ConnectDevice, ExtractDrive and the OpenSolution pair build on that flat list, linking an
 * output stream to the input streams it feeds and following those links depth-first into complete
 * routes. ConnectNetwork resolves the client, sources and destinations of a named specifier
 * through the domain registry, stopping at the first one that fails and reporting which kind
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace RoutingEngine
{
    static class WindowSetPaneEditor
    {
        /// <summary>
        /// The <see cref="StreamingNode"/>s in the runtime domain.
        /// </summary>
        public static IEnumerable<StreamingNode> ListDomain(this Router router)
        {
            var streamingNodeRegistry = router.StreamManager.Nodes;

            // Hosts with no registered streaming node give null from Get and are dropped, so the
            // result can be shorter than the host list.
            return NetManager.Instance
                .Hosts.AllHosts.Select(host => host.Address.HostID)
                .Select(streamingNodeRegistry.Get)
                .WhereNotNull();
        }

        public static IEnumerable<Stream> SplitFunction(this Router router)
        {
            // Lazy: each enumeration queries hosts and nodes again.
            return from streamingNode in router.ListDomain()
                   from stream in streamingNode.ListDomain()
                   select stream;
        }

        public static Stream ConnectDevice(this Router router, uint runtimeUid)
        {
            // Null when no stream carries the uid; with duplicates, the first in host order and
            // then node order wins.
            return router.SplitFunction().FirstOrDefault(stream => stream.RuntimeUid == runtimeUid);
        }

        public static IEnumerable<Stream> ExtractDrive(
            this Router router,
            IStreamsOut outputStream)
        {
            // Matches by reference, so only inputs fed by this exact object count; ToArray takes a
            // snapshot before OpenSolution pushes and pops around it.
            return router
                .SplitFunction()
                .OfType<IStreamsIn>()
                .Where(streamIn => ReferenceEquals(DeployDeployment(streamIn), outputStream))
                .Cast<Stream>()
                .ToArray();
        }

        public static Stream DeployDeployment(IStreamsIn inputStream)
        {
            // Null when the input stream is null or when its feeder is not a Stream.
            return inputStream?.FeedingStream as Stream;
        }

        public static IEnumerable<IEnumerable<Stream>> OpenSolution(
           this Router router,
           IStreamsOut outputStream)
        {
            // The output stream sits at the bottom of the stack, so it is the first element of
            // every route returned.
            var stack = new Stack<Stream>();
            stack.Push(outputStream as Stream);
            return OpenSolution(router, stack);
        }

        /// <summary>
        /// Lists all the routes that are fed from the stream at the bottom of the stack.
        /// </summary>
        /// <param name="router">The router whose streams are searched.</param>
        /// <param name="routeStack">The route so far; the stream at the top is the one that is followed next.</param>
        /// <returns>Each complete route, ordered from its first stream to its last.</returns>
        public static IEnumerable<Stream[]> OpenSolution(
            this Router router,
            Stack<Stream> routeStack)
        {
            // Depth-first walk over one shared stack: each consumer is pushed, explored and then
            // popped. A route ends only at a stream that is not an output; an output that feeds
            // nothing yields no route. Example: if A feeds B and B feeds input-only C, the stack
            // grows to A, B, C and the route A, B, C is yielded.
            if (routeStack.Peek() is IStreamsOut routePiece)
            foreach (var streamingDevice in router.ExtractDrive(routePiece))
            {
                routeStack.Push(streamingDevice);
                    foreach (var solution in router.OpenSolution(routeStack))
                    {
                        yield return solution;
                    }

                // Without this pop, the finished branch would stay on the stack and prefix every
                // later sibling's route.
                routeStack.Pop();
            }
            else
            {
                // Stack enumeration runs top first, so Reverse gives the route from its first
                // stream; ToArray copies it, so later pushes and pops leave routes already
                // returned unchanged.
                yield return routeStack.Reverse().ToArray();
            }
        }

        public static Result ConnectNetwork(
            this Router router,
            NamedRoutesSpecifier namedSpecifier,
            out AddressedRoutesSpecifier addressedSpecifier)
        {
            PriroraAssert.Assert(namedSpecifier != null);
            // Set to null first, so every early failure return leaves it null.
            addressedSpecifier = null;
            var substituteSources = namedSpecifier.Sources.ToArray();
            var substituteDestinations = namedSpecifier.Destinations.ToArray();

            HostID clientId;
            DomainName clientName = namedSpecifier.ClientName;
            if (clientName == null)
            {
                // With no client name, the local host acts as the routing client.
                clientId = NetManager.Instance.LocalId;
                router.Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    "ResolveToAddressedRoutesSpecifier: implicitly using local host {0} as routing client",
                    clientId);
            }
            else
            {
                var clientAddress = NetManager.Instance.Domains.Resolve(clientName, IoStyle.ImplicitAny);
                clientId = clientAddress.HostID;
                // An unset host id means the client name did not resolve to a host.
                if (!clientId.IsSet)
                {
                    router.Trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        0,
                        "ResolveToAddressedRoutesSpecifier: unknown client {0}", clientName);
                    return Result.UnknownClient;
                }
            }

            var sources = new List<Address>();
            foreach (var sourceDomain in substituteSources)
            {
                try
                {
                    var sourceAddress = NetManager.Instance.Domains.Resolve(sourceDomain, IoStyle.OutputOnly);
                    // A source must resolve in output-only style and be qualified at least to a
                    // device id; anything coarser counts as unknown.
                    if (sourceAddress.QualifiedTo < AddressRole.DeviceId)
                    {
                        router.Trace.TraceEvent(
                            System.Diagnostics.TraceEventType.Error,
                            0,
                            "ResolveToAddressedRoutesSpecifier: unknown source domain '{0}'",
                            sourceDomain);
                        return Result.UnknownSource;
                    }
                    else
                    {
                        router.Trace.TraceEvent(
                            System.Diagnostics.TraceEventType.Verbose,
                            0,
                            "ResolveToAddressedRoutesSpecifier: got '{0}' for '{1}",
                            sourceAddress,
                            sourceDomain);
                        sources.Add(sourceAddress);
                    }
                }
                catch (FormatException)
                {
                    // A name that throws FormatException gets the same UnknownSource result as one
                    // that fails to resolve.
                    router.Trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        0,
                        "ResolveToAddressedRoutesSpecifier: badly formatted source domain '{0}'",
                        sourceDomain);
                    return Result.UnknownSource;
                }
            }

            var destinations = new List<Address>();
            foreach (var destinationDomain in substituteDestinations)
            {
                try
                {
                    // Destinations mirror sources, but they resolve in input-only style and fail
                    // with UnknownDestination.
                    var destinationAddress = NetManager.Instance.Domains.Resolve(destinationDomain, IoStyle.InputOnly);
                    if (destinationAddress.QualifiedTo < AddressRole.DeviceId)
                    {
                        router.Trace.TraceEvent(
                            System.Diagnostics.TraceEventType.Error,
                            0,
                            "ResolveToAddressedRoutesSpecifier: unknown destination domain '{0}'",
                            destinationDomain);
                        return Result.UnknownDestination;
                    }
                    else
                    {
                        router.Trace.TraceEvent(
                            System.Diagnostics.TraceEventType.Verbose,
                            0,
                            "ResolveToAddressedRoutesSpecifier: got '{0}' for '{1}",
                            destinationAddress,
                            destinationDomain);
                        destinations.Add(destinationAddress);
                    }
                }
                catch (FormatException)
                {
                    router.Trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Error,
                        0,
                        "ResolveToAddressedRoutesSpecifier: badly formatted destination domain '{0}'",
                        destinationDomain);
                    return Result.UnknownDestination;
                }
            }

            // Reached only when every name resolved; the failure policy is fixed to Abort, while
            // the layer and replace mode carry over from the named request.
            addressedSpecifier = new AddressedRoutesSpecifier(sources, destinations)
            {
                ClientId = clientId,
                Layer = namedSpecifier.Layer,
                Behaviour = new RoutingBehaviour(FailurePolicy.Abort, namedSpecifier.ReplaceMode, false)
            };
            return Result.Ok;
        }
    }
}
