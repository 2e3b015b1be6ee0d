/*
 * Chooses, from a set of candidate streams, the one that carries a given audio source or feeds a
 * given destination, based on Dante subscription state. The input-side overloads look up each
 * candidate's destination in DanteAudioSlotAssignmentRegistry and return the first one whose
 * destination is subscribed to the source. The output-side overload finds the destination's
 * subscription source, trying Dante first and then AES67, and returns the first candidate carrying
 * that source. The two explicit INominatesStreams members turn a preceding stream or an address
 * into these typed calls. Every path returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteRouting
{
    internal sealed class DanteAudioSignalStreamsNominator : Singleton<DanteAudioSignalStreamsNominator>, INominatesStreams
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(
            "DanteAudioSignalStreamsNominator",
            SourceLevels.Information);

        /// <summary>
        /// The result is the first match, so the order of candidateStreams decides ties. Candidates
        /// with no registered audio destination are skipped rather than treated as failures.
        /// </summary>
        public IStreamsIn NominateStream(IEnumerable<IStreamsIn> candidateStreams, IDanteAudioSource danteAudioSource)
        {
            PriroraAssert.Assert(candidateStreams != null, "candidateStreams is null");
            PriroraAssert.Assert(danteAudioSource != null, "danteAudioSource is null");

            traceSource.TraceEvent(TraceEventType.Verbose, "Nominating IStreamsIn for Dante audio source {0}", danteAudioSource);

            foreach (IStreamsIn candidateStream in candidateStreams)
            {
                var audioDest = DanteAudioSlotAssignmentRegistry.Dests.GetAudioDest(candidateStream);
                if (audioDest != null && audioDest.IsSubscribedToSource(danteAudioSource))
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscribed dest {1}", candidateStream, audioDest);
                    return candidateStream;
                }
            }

            return null;
        }

        public IStreamsIn NominateStream(IEnumerable<IStreamsIn> candidateStreams, Aes67AudioSource aes67AudioSource)
        {
            PriroraAssert.Assert(candidateStreams != null, "candidateStreams is null");
            // The source is checked against its default value rather than null.
            PriroraAssert.Assert(aes67AudioSource != default(Aes67AudioSource), "aes67AudioSource is null");

            traceSource.TraceEvent(TraceEventType.Verbose, "Nominating IStreamsIn for AES67 audio source {0}", aes67AudioSource);

            foreach (IStreamsIn candidateStream in candidateStreams)
            {
                var audioDest = DanteAudioSlotAssignmentRegistry.Dests.GetAudioDest(candidateStream);
                if (audioDest != null && audioDest.IsSubscribedToSource(aes67AudioSource))
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscribed dest {1}", candidateStream, audioDest);
                    return candidateStream;
                }
            }

            return null;
        }

        public IStreamsOut NominateStream(IEnumerable<IStreamsOut> candidateStreams, IDanteAudioDest danteAudioDest)
        {
            PriroraAssert.Assert(candidateStreams != null, "candidateStreams is null");
            PriroraAssert.Assert(danteAudioDest != null, "danteAudioDest is null");

            traceSource.TraceEvent(TraceEventType.Verbose, "Nominating IStreamsOut for dest {0}", danteAudioDest);

            // The Dante subscription is checked first. When one exists, AES67 is never consulted,
            // even if no candidate matches and null is returned.
            var subscriptionDanteAudioSource = danteAudioDest.GetSubscriptionDanteAudioSource(traceSource);
            if (subscriptionDanteAudioSource != null)
            {
                foreach (var candidateStream in candidateStreams)
                {
                    var audioSource = DanteAudioSlotAssignmentRegistry.Sources.GetAudioSource(candidateStream);
                    if (audioSource != null && audioSource.Equals(subscriptionDanteAudioSource))
                    {
                        traceSource.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscription source {1}", candidateStream, subscriptionDanteAudioSource);
                        return candidateStream;
                    }
                }

                return null;
            }

            var subscriptionAes67AudioSource = danteAudioDest.GetSubscriptionAes67AudioSource(traceSource);
            if (subscriptionAes67AudioSource != default(Aes67AudioSource))
            {
                foreach (var candidateStream in candidateStreams)
                {
                    Aes67AudioSource audioSource;
                    // AES67 candidates are matched by transmit address through Aes67IORegistry,
                    // not through the slot assignment registry used for Dante.
                    var streamIpAddress = candidateStream.Tx.Address;
                    if (Aes67IORegistry.TryGetAes67AudioSource(streamIpAddress, out audioSource) && audioSource.Equals(subscriptionAes67AudioSource))
                    {
                        traceSource.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscription source {1}", candidateStream, subscriptionAes67AudioSource);
                        return candidateStream;
                    }
                }

                return null;
            }

            traceSource.TraceEvent(TraceEventType.Verbose, "No subscription audio source found.");
            return null;
        }

        /// <summary>
        /// The Dante source registered for the preceding stream takes priority. Only a stream with
        /// no slot-registry source is tried as AES67, using its transmit address.
        /// </summary>
        IStreamsIn INominatesStreams.NominateStream(IEnumerable<IStreamsIn> candidateStreams, IStreamsOut precedingStream)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, "Nominating IStreamsIn for preceding stream {0}", precedingStream);

            var audioSource = DanteAudioSlotAssignmentRegistry.Sources.GetAudioSource(precedingStream);
            if (audioSource != null)
            {
                return NominateStream(candidateStreams, audioSource);
            }

            Aes67AudioSource aes67AudioSource;
            if (Aes67IORegistry.TryGetAes67AudioSource(precedingStream.Tx.Address, out aes67AudioSource))
            {
                return NominateStream(candidateStreams, aes67AudioSource);
            }

            return null;
        }

        /// <summary>
        /// An address with no registered Dante destination yields null without a trace entry.
        /// </summary>
        IStreamsOut INominatesStreams.NominateStream(IEnumerable<IStreamsOut> candidateStreams, Address destination)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, "Nominating IStreamsOut for destination {0}", destination);

            var audioDest = DanteIoRegistry.Instance.Dests.GetByAddress(destination);
            if (audioDest == null)
            {
                return null;
            }

            return NominateStream(candidateStreams, audioDest);
        }
    }
}
