/*
 * Chooses the candidate stream that carries a given Dante or AES67 audio connection by matching
 * slot assignments against dest subscriptions. An incoming stream is picked by finding the dest
 * assigned to each stream and checking that the dest subscribes to the source. An outgoing stream
 * is picked by resolving the dest's subscription to a Dante source, or failing that to an AES67
 * source, and then finding a stream whose source is equal to it. The two explicit
 * INominatesStreams methods first turn a preceding stream or a destination address into a source
 * or dest, then call these searches, each returning the first match in candidate order or null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DanteRouting
{
	internal sealed class DanteAudioSignalStreamsNominator : Singleton<DanteAudioSignalStreamsNominator>, INominatesStreams
	{
		private static readonly SeverityTraceSource Log =
			new SeverityTraceSource("DanteAudioSignalStreamsNominator", SourceLevels.Information);

		/// <summary>
		/// Returns the first candidate whose slot-assigned dest is subscribed to the source;
		/// streams with no assigned dest are skipped, and null means no candidate qualifies.
		/// </summary>
		public IStreamsIn NominateStreamForSource(IEnumerable<IStreamsIn> candidateStreams, IDanteAudioSource danteAudioSource)
		{
			PriroraAssert.Assert(candidateStreams != null, "candidateStreams is null");
			PriroraAssert.Assert(danteAudioSource != null, "danteAudioSource is null");
			Log.TraceEvent(TraceEventType.Verbose,
				"Nominating IStreamsIn for Dante audio source {0}", danteAudioSource);
			foreach (var stream in candidateStreams)
			{
				var item = DanteAudioSlotAssignmentRegistry.Dests.GetAudioDest(stream);
				if (item == null || !item.IsSubscribedToSource(danteAudioSource))
				{
					continue;
				}
				Log.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscribed dest {1}",
					stream, item);
				return stream;
			}
			return null;
		}

		/// <summary>
		/// Same search as the Dante overload, but the subscription is checked against the AES67
		/// source.
		/// </summary>
		public IStreamsIn NominateStreamForSource(IEnumerable<IStreamsIn> candidateStreams, Aes67AudioSource aes67AudioSource)
		{
			PriroraAssert.Assert(candidateStreams != null, "candidateStreams is null");
			PriroraAssert.Assert(aes67AudioSource != null, "aes67AudioSource is null");
			Log.TraceEvent(TraceEventType.Verbose,
				"Nominating IStreamsIn for AES67 audio source {0}", aes67AudioSource);
			foreach (var stream in candidateStreams)
			{
				var item = DanteAudioSlotAssignmentRegistry.Dests.GetAudioDest(stream);
				if (item == null || !item.IsSubscribedToSource(aes67AudioSource))
				{
					continue;
				}
				Log.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscribed dest {1}",
					stream, item);
				return stream;
			}
			return null;
		}

		public IStreamsOut NominateStreamForDest(IEnumerable<IStreamsOut> candidateStreams, IDanteAudioDest danteAudioDest)
		{
			PriroraAssert.Assert(candidateStreams != null, "candidateStreams is null");
			PriroraAssert.Assert(danteAudioDest != null, "danteAudioDest is null");
			Log.TraceEvent(TraceEventType.Verbose, "Nominating IStreamsOut for dest {0}", danteAudioDest);
			// The Dante subscription source is looked for first; when one exists, the AES67 lookup
			// is not tried even if no stream matches it.
			var subscriptionDanteAudioSource = danteAudioDest.GetSubscriptionDanteAudioSource(Log);
			if (subscriptionDanteAudioSource != null)
			{
				foreach (var stream3 in candidateStreams)
				{
					var audioSource = DanteAudioSlotAssignmentRegistry.Sources.GetAudioSource(stream3);
					if (audioSource == null || !audioSource.Equals(subscriptionDanteAudioSource))
					{
						continue;
					}
					Log.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscription source {1}",
						stream3, subscriptionDanteAudioSource);
					return stream3;
				}
				return null;
			}
			var subscriptionAes67AudioSource = danteAudioDest.GetSubscriptionAes67AudioSource(Log);
			if (subscriptionAes67AudioSource != null)
			{
				foreach (var stream2 in candidateStreams)
				{
					// AES67 sources are found through each stream's transmit address, not through
					// the slot assignment registry.
					if (!Aes67IORegistry.TryGetAes67AudioSource(stream2.Tx.Address, out var aes67AudioSource) ||
					    !aes67AudioSource.Equals(subscriptionAes67AudioSource))
					{
						continue;
					}
					Log.TraceEvent(TraceEventType.Verbose, "Found stream {0} with subscription source {1}",
						stream2, subscriptionAes67AudioSource);
					return stream2;
				}
				return null;
			}
			Log.TraceEvent(TraceEventType.Verbose, "No subscription audio source found.");
			return null;
		}

		IStreamsIn INominatesStreams.NominateStream(IEnumerable<IStreamsIn> candidateStreams, IStreamsOut precedingStream)
		{
			Log.TraceEvent(TraceEventType.Verbose,
				"Nominating IStreamsIn for preceding stream {0}", precedingStream);
			// The preceding stream's source is resolved through slot assignments first, then
			// through its transmit address in the AES67 registry; a stream matching neither yields
			// null.
			var audioSource = DanteAudioSlotAssignmentRegistry.Sources.GetAudioSource(precedingStream);
			if (audioSource != null)
			{
				return NominateStreamForSource(candidateStreams, audioSource);
			}
			if (Aes67IORegistry.TryGetAes67AudioSource(precedingStream.Tx.Address, out var aes67AudioSource))
			{
				return NominateStreamForSource(candidateStreams, aes67AudioSource);
			}
			return null;
		}

		IStreamsOut INominatesStreams.NominateStream(IEnumerable<IStreamsOut> candidateStreams, Address destination)
		{
			Log.TraceEvent(TraceEventType.Verbose,
				"Nominating IStreamsOut for destination {0}", destination);
			// A destination address with no registered Dante dest yields null.
			var byAddress = DanteIoRegistry.Instance.Dests.GetByAddress(destination);
			if (byAddress == null)
			{
				return null;
			}
			return NominateStreamForDest(candidateStreams, byAddress);
		}
	}
}
