/*
 * LINQ filters over stream sequences, used by the node lookups and the allocators. Each one
 * narrows streams by whether they are already fed, by their Rx and Tx terminals, or by their Rx
 * address. They are built on Where and FirstOrDefault, so the Where filters run only when the
 * result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;

namespace PRIRORA.RoutingEngine.Streaming
{
    public static class StreamsExtensions
    {
        /// <summary>
        /// A stream counts as unallocated while its FeedingStream is null.
        /// </summary>
        internal static IEnumerable<TStream> Unallocated<TStream>(this IEnumerable<TStream> streams) where TStream : Stream, IStreamsIn
        {
            return streams.Where(input => input.FeedingStream == null);
        }

        public static IEnumerable<TStream> WhereBetween<TStream>(this IEnumerable<TStream> streams, Connection rxConnection, Connection txConnection) where TStream : IStreamsIn, IStreamsOut
        {
            // The Rx side is compared with where rxConnection arrives (ToTerminal), and the Tx
            // side with where txConnection leaves (FromTerminal).
            return WhereBetween(streams, rxConnection.ToTerminal, txConnection.FromTerminal);
        }

        public static IEnumerable<TStream> WhereBetween<TStream>(this IEnumerable<TStream> streams, Terminal rxTerminal, Terminal txTerminal) where TStream : IStreamsIn, IStreamsOut
        {
            return streams.Where(stream => stream.Rx.Terminal.Equals(rxTerminal) && stream.Tx.Terminal.Equals(txTerminal));
        }

        public static IEnumerable<TStream> TerminatingAt<TStream>(this IEnumerable<TStream> streams, Address destination, Terminal rxTerminal) where TStream : IStreamsIn
        {
            // Both the Rx address and the Rx terminal must match.
            return streams.Where(stream => stream.Rx.Address == destination && stream.Rx.Terminal.Equals(rxTerminal));
        }

        public static TStream FirstAllocated<TStream>(this IEnumerable<TStream> streams, IStreamsOut feedingStream, Connection txConnection) where TStream: IStreamsIn, IStreamsOut
        {
            // Equals is called on feedingStream, so it must not be null; returns default(TStream)
            // when no stream is fed by it from that terminal.
            return streams.FirstOrDefault(stream => feedingStream.Equals(stream.FeedingStream) && stream.Tx.Terminal.Equals(txConnection.FromTerminal));
        }
    }
}
