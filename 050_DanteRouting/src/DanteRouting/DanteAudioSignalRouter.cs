/*
 * Resolves routing-engine addresses to Dante or AES67 audio endpoints and asks SubscriptionSetter
 * to subscribe or clear a Dante destination. Each public entry point looks up whatever is still an
 * Address, trying the Dante source registry first and the AES67 registry second. It then hands the
 * resolved pair to a private overload that makes the SubscriptionSetter call. The source is always
 * resolved before the destination is looked up. Lookup failures are traced and returned as
 * UnknownSource or UnknownDestination rather than thrown, and SubscriptionSetter results are
 * passed back unchanged.
 */
using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace DanteRouting
{
    internal static class DanteAudioSignalRouter
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("DanteAudioSignalRouter", SourceLevels.Information);

        public static Result RouteSourceToDest(Address source, Address dest)
        {
            // An address registered as both a Dante and an AES67 source is handled as Dante,
            // because this lookup runs first.
            var danteAudioSource = GetDanteAudioSource(source);
            if (danteAudioSource != null) return RouteSourceToDest(danteAudioSource, dest);

            var aes67AudioSource = GetAes67AudioSource(source);
            if (aes67AudioSource != null) return RouteSourceToDest(aes67AudioSource, dest);

            TraceFailure(source, Result.UnknownSource);
            return Result.UnknownSource;
        }

        /// <summary>
        /// Resolves the source the same way as the Address pair overload, for callers that already
        /// hold the destination object. The destination is not checked here; a null one reaches
        /// SubscriptionSetter, which reports it as BadDst.
        /// </summary>
        public static Result RouteSourceToDest(Address source, IDanteAudioDest dest)
        {
            var danteAudioSource = GetDanteAudioSource(source);
            if (danteAudioSource != null) return RouteSourceToDest(danteAudioSource, dest);

            var aes67AudioSource = GetAes67AudioSource(source);
            if (aes67AudioSource != null) return RouteSourceToDest(aes67AudioSource, dest);

            TraceFailure(source, Result.UnknownSource);
            return Result.UnknownSource;
        }

        /// <summary>
        /// A null destination lookup returns UnknownDestination before any subscription is attempted.
        /// </summary>
        public static Result RouteSourceToDest(IDanteAudioSource source, Address dest)
        {
            var danteAudioDest = GetDanteAudioDest(dest);
            if (danteAudioDest == null)
            {
                TraceFailure(dest, Result.UnknownDestination);
                return Result.UnknownDestination;
            }

            return RouteSourceToDest(source, danteAudioDest);
        }

        private static Result RouteSourceToDest(Aes67AudioSource source, Address dest)
        {
            var danteAudioDest = GetDanteAudioDest(dest);
            if (danteAudioDest == null)
            {
                TraceFailure(dest, Result.UnknownDestination);
                return Result.UnknownDestination;
            }

            return RouteSourceToDest(source, danteAudioDest);
        }

        /// <summary>
        /// Dante source and destination are both resolved here; failures inside return
        /// UnknownSource or BadDst instead of throwing.
        /// </summary>
        private static Result RouteSourceToDest(IDanteAudioSource source, IDanteAudioDest dest)
        {
            return SubscriptionSetter.MakeSubscription(source, dest);
        }

        /// <summary>
        /// AES67 sources are described by SDP GUID and slot rather than by device and channel
        /// names, so only destination problems can make this call fail.
        /// </summary>
        private static Result RouteSourceToDest(Aes67AudioSource source, IDanteAudioDest dest)
        {
            return SubscriptionSetter.MakeSubscription(source, dest);
        }

        /// <summary>
        /// Uses the same lookup order as routing: Dante first, then AES67, else UnknownSource.
        /// </summary>
        public static Result UnrouteSourceFromDest(Address source, Address dest)
        {
            // Unrouting mirrors routing: an unknown source or destination address gives
            // UnknownSource or UnknownDestination, and nothing is cleared.
            var danteAudioSource = GetDanteAudioSource(source);
            if (danteAudioSource != null) return UnrouteSourceFromDest(danteAudioSource, dest);

            var aes67AudioSource = GetAes67AudioSource(source);
            if (aes67AudioSource != null) return UnrouteSourceFromDest(aes67AudioSource, dest);

            TraceFailure(source, Result.UnknownSource);
            return Result.UnknownSource;
        }

        public static Result UnrouteSourceFromDest(Address source, IDanteAudioDest dest)
        {
            var danteAudioSource = GetDanteAudioSource(source);
            if (danteAudioSource != null) return UnrouteSourceFromDest(danteAudioSource, dest);

            var aes67AudioSource = GetAes67AudioSource(source);
            if (aes67AudioSource != null) return UnrouteSourceFromDest(aes67AudioSource, dest);

            TraceFailure(source, Result.UnknownSource);
            return Result.UnknownSource;
        }

        public static Result UnrouteSourceFromDest(IDanteAudioSource source, Address dest)
        {
            var danteAudioDest = GetDanteAudioDest(dest);
            if (danteAudioDest == null)
            {
                TraceFailure(dest, Result.UnknownDestination);
                return Result.UnknownDestination;
            }

            return UnrouteSourceFromDest(source, danteAudioDest);
        }

        private static Result UnrouteSourceFromDest(Aes67AudioSource source, Address dest)
        {
            var danteAudioDest = GetDanteAudioDest(dest);
            if (danteAudioDest == null)
            {
                TraceFailure(dest, Result.UnknownDestination);
                return Result.UnknownDestination;
            }

            return UnrouteSourceFromDest(source, danteAudioDest);
        }

        private static Result UnrouteSourceFromDest(IDanteAudioSource source, IDanteAudioDest dest)
        {
            // Returns Ok without touching the device when the destination is not subscribed to
            // this source. Unrouting A from a destination now fed by B therefore leaves B's route
            // in place.
            if (!dest.IsSubscribedToSource(source)) return Result.Ok;

            // Clearing applies a blank subscription to the destination and takes no source, which
            // is why the subscription check above is needed.
            return SubscriptionSetter.ClearSubscription(dest);
        }

        private static Result UnrouteSourceFromDest(Aes67AudioSource source, IDanteAudioDest dest)
        {
            if (!dest.IsSubscribedToSource(source)) return Result.Ok;

            return SubscriptionSetter.ClearSubscription(dest);
        }

        private static IDanteAudioSource GetDanteAudioSource(Address source)
        {
            int channelNumber;
            // The channel number output is discarded; only the registered source object is used.
            return DanteIoRegistry.Instance.Sources.GetByAddress(source, out channelNumber);
        }

        private static Aes67AudioSource GetAes67AudioSource(Address source)
        {
            Aes67AudioSource aes67AudioSource;
            // The bool result is ignored, because TryGetValue leaves the out value null when the
            // address is absent, and callers test for that null.
            Aes67IORegistry.TryGetAes67AudioSource(source, out aes67AudioSource);
            return aes67AudioSource;
        }

        private static IDanteAudioDest GetDanteAudioDest(Address address)
        {
            int channelNumber;
            return DanteIoRegistry.Instance.Dests.GetByAddress(address, out channelNumber);
        }

        /// <summary>
        /// The address argument is either a source or a destination address, depending on which
        /// lookup failed. The compiler fills id with the calling member's name, giving text such as
        /// "UnrouteSourceFromDest failed: UnknownDestination (address)".
        /// </summary>
        private static void TraceFailure(Address source, Result result, [CallerMemberName] string id = null)
        {
            Logger.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("{0} failed: {1} ({2})", id, result, source));
        }
    }
}
