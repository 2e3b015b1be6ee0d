/*
 * Extension helpers on Router that walk the streaming topology and turn a named route specifier
 * into an addressed one. Streams are gathered from the streaming nodes of every known host.
 * FindStream and GetFedStreams search that flat set, and GetStreamChains recursively follows
 * fed-stream links outward from a source to build every path. ResolveToAddressedRoutesSpecifier
 * resolves the client, the sources and the destinations through the domain registry, and stops at
 * the first failure with a specific Result.
 */
using PRIRORA.RoutingEngine.Streaming;
using System.Collections.Generic;
using System.Linq;
using System;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    static class RouterExtensions
    {
        // Streams

        public static IEnumerable<StreamingNode> GetStreamingNodes(this Router router)
        {
            Registry<HostID, StreamingNode> nodes = router.RouteStreamer.Nodes;
            // Each host's address HostID is looked up in the router's node registry, and null
            // lookups are dropped, so hosts without a streaming node add nothing.
            return NetManager.Instance.Hosts.AllHosts.Select(host => ((Domain)host).Address.HostID).Select(nodes.Get).WhereNotNull();
        }

        public static IEnumerable<Stream> GetStreams(this Router router)
        {
            return router.GetStreamingNodes().SelectMany(node => StreamingNodeExtensions.GetAllStreams(node));
        }

        public static Stream FindStream(this Router router, uint runtimeUid)
        {
            // The search is linear over the streams of all hosts on every call, and it returns
            // null when no stream has the given id.
            return router.GetStreams().FirstOrDefault(stream => stream.RuntimeUid == runtimeUid);
        }

        public static IEnumerable<Stream> GetFedStreams(this Router router, IStreamsOut source)
        {
            // The object casts force a reference comparison, so only the exact source instance
            // counts as the feeder. ToArray builds the result once instead of rescanning all
            // streams each time it is enumerated.
            return router.GetStreams().OfType<IStreamsIn>().Where(stream => (object)GetFeedingStream(stream) == (object)source).Cast<Stream>().ToArray();
        }

        public static Stream GetFeedingStream(IStreamsIn stream)
        {
            // Both a null stream and a feeding stream that is not a Stream give null.
            return stream?.FeedingStream as Stream;
        }

        public static IEnumerable<IEnumerable<Stream>> GetStreamChains(this Router router, IStreamsOut source)
        {
            var chain = new Stack<Stream>();
            chain.Push(source as Stream);
            return router.GetStreamChains(chain);
        }

        public static IEnumerable<Stream[]> GetStreamChains(this Router router, Stack<Stream> chain)
        {
            // A chain is complete when its last stream is not an IStreamsOut. Example: A feeds B
            // and C, B feeds D, and C and D are not outputs; the results are then [A,B,D] and
            // [A,C]. An IStreamsOut that feeds nothing yields no chain at all.
            IStreamsOut last = chain.Peek() as IStreamsOut;
            if (last == null)
            {
                // A Stack enumerates from the top first, so Reverse puts the source first. The
                // copy is needed because the stack keeps changing afterwards.
                yield return chain.Reverse().ToArray();
            }
            else
            {
                foreach (Stream fedStream in router.GetFedStreams(last))
                {
                    chain.Push(fedStream);
                    foreach (Stream[] completeChain in router.GetStreamChains(chain))
                    {
                        yield return completeChain;
                    }
                    // Popping restores the shared stack, so the next fed stream starts from the
                    // same prefix. Because the method is a lazy iterator, this only happens as the
                    // caller enumerates.
                    chain.Pop();
                }
            }
        }

        public static Result ResolveToAddressedRoutesSpecifier(this Router router, NamedRoutesSpecifier specifier, out AddressedRoutesSpecifier addressedSpecifier)
        {
            PriroraAssert.Assert(specifier != null);
            // The out value stays null on every failure return, and only the final success path
            // sets it.
            addressedSpecifier = null;
            DomainName[] sources = specifier.Sources.ToArray();
            DomainName[] destinations = specifier.Destinations.ToArray();
            HostID clientId;
            DomainName clientName = specifier.ClientName;
            if (clientName == null)
            {
                // When no client name is given, the local host becomes the routing client.
                clientId = NetManager.Instance.LocalId;
                router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ResolveToAddressedRoutesSpecifier: implicitly using local host {0} as routing client", clientId);
            }
            else
            {
                Address clientAddress = NetManager.Instance.Domains.Resolve(clientName, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.None);
                clientId = clientAddress.HostID;
                // An unknown client is detected by an unset HostID, not by an exception.
                if (!clientId.IsSet)
                {
                    router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResolveToAddressedRoutesSpecifier: unknown client {0}", clientName);
                    return Result.UnknownClient;
                }
            }
            List<Address> sourceAddresses = new List<Address>();
            foreach (DomainName source in sources)
            {
                try
                {
                    Address sourceAddress = NetManager.Instance.Domains.Resolve(source, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source);
                    // Any source address resolved below IO qualification is rejected, and the
                    // method returns at the first such source.
                    if (sourceAddress.QualifiedTo < Qualification.IO)
                    {
                        router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResolveToAddressedRoutesSpecifier: unknown source domain '{0}'", source);
                        return Result.UnknownSource;
                    }
                    router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ResolveToAddressedRoutesSpecifier: got '{0}' for '{1}", sourceAddress, source);
                    sourceAddresses.Add(sourceAddress);
                }
                catch (FormatException)
                {
                    // A malformed name reported by Resolve as a FormatException maps to the same
                    // UnknownSource result as an unqualified one.
                    router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResolveToAddressedRoutesSpecifier: badly formatted source domain '{0}'", source);
                    return Result.UnknownSource;
                }
            }
            List<Address> destinationAddresses = new List<Address>();
            foreach (DomainName destination in destinations)
            {
                try
                {
                    Address destinationAddress = NetManager.Instance.Domains.Resolve(destination, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Destination);
                    // Destinations follow the same rules as sources but resolve with the
                    // Destination IO style.
                    if (destinationAddress.QualifiedTo < Qualification.IO)
                    {
                        router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResolveToAddressedRoutesSpecifier: unknown destination domain '{0}'", destination);
                        return Result.UnknownDestination;
                    }
                    router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "ResolveToAddressedRoutesSpecifier: got '{0}' for '{1}", destinationAddress, destination);
                    destinationAddresses.Add(destinationAddress);
                }
                catch (FormatException)
                {
                    router.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResolveToAddressedRoutesSpecifier: badly formatted destination domain '{0}'", destination);
                    return Result.UnknownDestination;
                }
            }
            // The resolved lists keep the input order. The behaviour always aborts on failure,
            // takes the replace mode from the specifier, and passes false as its third argument.
            addressedSpecifier = new AddressedRoutesSpecifier(sourceAddresses, destinationAddresses)
            {
                ClientId = clientId,
                Layer = specifier.Layer,
                Behaviour = new RoutingBehaviour(FailurePolicy.Abort, specifier.ReplaceMode, false)
            };
            return Result.Ok;
        }
    }
}
