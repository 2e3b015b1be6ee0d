/*
 * Extension helpers that read Dante subscription state from receive channels and put it in
 * routing-engine terms. IsSubscribed and the IsSubscribedToSource overloads test a dest's
 * RxChannel against a Dante transmit channel or an AES67 flow slot. GetSubscribedDests uses those
 * tests to find which dests already listen to a set of sources. The GetSubscription methods
 * resolve a dest's current subscription to a known source object.
 * GetAddressesEquivalentToSubscription turns that source into source and dest addresses through
 * the domains kept by DanteIoRegistry.
 */
using System.Collections.Generic;
using System.Linq;

using DanteFacade.Browsing;
using PRIRORA.DanteRouting.IO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteRouting
{
    public static class DanteRoutingExtensions
    {
        public static bool AreRoutedToEachOther(this RouteDatabase routeDatabase, Address sourceAddress, Address destAddress)
        {
            // Any non-null route for this exact address pair counts as routed.
            PriroraAssert.Assert(routeDatabase != null, "AreRoutedToEachOther: routeDatabase is null");

            return routeDatabase.GetRoute(sourceAddress, destAddress) != null;
        }

        public static bool IsSubscribed(this IDanteAudioDest dest)
        {
            PriroraAssert.Assert(dest != null, "dest is null");

            DanteDotNet.Routing.RxChannel rxChannel = dest.RxChannel;

            // A dest that has an RxChannel but a null or empty subscription name counts as
            // unsubscribed.
            return rxChannel != null && !string.IsNullOrEmpty(((global::DanteFacade.Routing.RxChannel)rxChannel).SubscriptionName);
        }

        public static bool IsSubscribedToSource(this IDanteAudioDest audioDest, IDanteAudioSource danteAudioSource)
        {
            PriroraAssert.Assert(audioDest != null, "audioDest is null");
            PriroraAssert.Assert(danteAudioSource != null, "danteAudioSource is null");

            // RxChannel is used without a null check, so this overload expects a dest that has a
            // receive channel, such as one that passed IsSubscribed.
            return audioDest.RxChannel.IsSubscribedTo(danteAudioSource.TxChannel);
        }

        public static bool IsSubscribedToSource(this IDanteAudioDest audioDest, Aes67AudioSource aes67AudioSource)
        {
            PriroraAssert.Assert(audioDest != null, "audioDest is null");
            PriroraAssert.Assert(aes67AudioSource != null, "aes67AudioSource is null");

            // An AES67 source is matched by its SDP identifier and its slot, with the slot cast to
            // int.
            return audioDest.RxChannel.IsSubscribedTo(aes67AudioSource.SdpGuid, (int)aes67AudioSource.Slot);
        }

        public static IEnumerable<IDanteAudioDest> GetSubscribedDests(this IEnumerable<IDanteAudioSource> sources, DanteIoRegistry danteIORegistry)
        {
            PriroraAssert.Assert(sources != null, "sources is null");
            PriroraAssert.Assert(danteIORegistry != null, "danteIORegistry is null");

            // The subscribed dests are gathered once into a pool. When none are subscribed the
            // method returns an empty result early, without looking at the sources.
            List<IDanteAudioDest> audioDest = danteIORegistry.Dests.AllRoutables.Where(dest => dest.IsSubscribed()).ToList();
            if (audioDest.Count == 0)
            {
                return Enumerable.Empty<IDanteAudioDest>();
            }

            // Each matching dest is removed from the pool, so a dest appears once, under the first
            // distinct source it matches. For example, if sources A and B are both heard by dest
            // D, D is yielded only for A. The removal runs while the result is enumerated, not
            // when this method returns.
            return sources.Distinct().SelectMany(source =>
                                                 {
                                                     IDanteAudioDest[] matchingDests = audioDest.Where(dest => dest.IsSubscribedToSource(source)).ToArray();

                                                     foreach (IDanteAudioDest matchingDest in matchingDests)
                                                     {
                                                         audioDest.Remove(matchingDest);
                                                     }

                                                     return matchingDests;
                                                 });
        }

        public static IDanteAudioSource GetSubscriptionDanteAudioSource(this IDanteAudioDest audioDest, System.Diagnostics.TraceSource traceSource)
        {
            PriroraAssert.Assert(traceSource != null, "trace is null");

            DanteDotNet.Routing.RxChannel rxChannel = audioDest.RxChannel;
            if (rxChannel == null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0} dest {1} has no RX channel.", "GetSubscriptionDanteAudioSource:", audioDest);
                return null;
            }

            // An empty device name means no subscription and is traced at Verbose. A device name
            // with no channel is treated as inconsistent and traced as an Error. Both cases return
            // null.
            string txDeviceName, txChannel;
            rxChannel.GetSubscriptionData(out txDeviceName, out txChannel);

            if (string.IsNullOrEmpty(txDeviceName))
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} no subscription device specified for dest {1}.", "GetSubscriptionDanteAudioSource:", audioDest);
                return null;
            }

            if (string.IsNullOrEmpty(txChannel))
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0} tx device is {1} but tx channel is unspecified for rx channel {2} subscription.", "GetSubscriptionDanteAudioSource:", txDeviceName, rxChannel);
                return null;
            }

            // A subscription to a device or channel that AudioSourceLookup does not know also
            // gives null, so null stands for every failure in this method.
            IDanteAudioSource audioSource = AudioSourceLookup.Instance.Lookup(txDeviceName, txChannel);
            if (audioSource == null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "{0} no Dante audio source known for {1}.{2}.", "GetSubscriptionDanteAudioSource:", txDeviceName, txChannel);
                return null;
            }

            return audioSource;
        }

        public static Aes67AudioSource GetSubscriptionAes67AudioSource(this IDanteAudioDest audioDest, System.Diagnostics.TraceSource traceSource)
        {
            PriroraAssert.Assert(traceSource != null, "trace is null");

            DanteDotNet.Routing.RxChannel rxChannel = audioDest.RxChannel;
            if (rxChannel == null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "{0} dest {1} has no RX channel.", "GetSubscriptionAes67AudioSource:", audioDest);
                return null;
            }

            ulong sdpGuid = 0;
            ushort slot = 0;
            // False from the facade means no AES67 flow subscription, and null is returned without
            // any trace.
            if (!((global::DanteFacade.Routing.RxChannel)rxChannel).GetAes67FlowSubscriptionData(ref sdpGuid, ref slot))
            {
                return null;
            }

            // The flow identifier is matched against each valid SDP descriptor's session id, but
            // the returned source is built from the descriptor's Guid. With no match, null is
            // returned.
            var aes67Siog = Sdp.GetAllValidSdpDescriptors().FirstOrDefault(sdp => sdp.Session.Id == sdpGuid);

            if (aes67Siog == null)
            {
                return null;
            }

            return new Aes67AudioSource(aes67Siog.Guid, slot);
        }

        public static Result GetAddressesEquivalentToSubscription(this IDanteAudioDest danteAudioDest, System.Diagnostics.TraceSource traceSource, out Address sourceAddress, out Address destAddress)
        {
            PriroraAssert.Assert(danteAudioDest != null, "danteAudioDest != null");

            // Both outputs start fully masked, so every failure path leaves them with a defined
            // value.
            sourceAddress = Address.FullyMasked;
            destAddress = Address.FullyMasked;

            Domain destDomain = DanteIoRegistry.Instance.Dests.GetDomain(danteAudioDest);

            if (destDomain == null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "{0} no domain known for Dante audio dest {1}.", "GetAddressesEquivalentToSubscription:", danteAudioDest);
                return Result.UnknownDestination;
            }

            // The dest address is set before the source is resolved. An UnknownSource result
            // therefore still carries a valid destAddress, while sourceAddress stays fully masked.
            destAddress = destDomain.Address;

            IDanteAudioSource danteAudioSource = danteAudioDest.GetSubscriptionDanteAudioSource(traceSource);
            if (danteAudioSource == null)
            {
                return Result.UnknownSource;
            }

            Domain sourceDomain = DanteIoRegistry.Instance.Sources.GetDomain(danteAudioSource);

            if (sourceDomain == null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "{0} no domain known for Dante audio source {1}.", "GetAddressesEquivalentToSubscription:", danteAudioSource);
                return Result.UnknownSource;
            }

            sourceAddress = sourceDomain.Address;

            // Success is reported as RouteConfigureInProgress, and no other path returns that
            // value.
            return Result.RouteConfigureInProgress;
        }
    }
}
