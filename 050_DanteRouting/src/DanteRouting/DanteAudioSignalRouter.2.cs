/*
 * Routes and unroutes audio between addresses by resolving each address to a registered endpoint
 * and then asking SubscriptionSetter to change the destination's subscription. Public overloads
 * take either an Address or an already resolved endpoint on each side. Each one resolves what it
 * can and passes the call to a narrower overload. When both ends resolve, the call finishes in one
 * of the four private endpoint-to-endpoint methods. A source address is tried first as a Dante
 * source and then as an AES67 source, while a destination must be a Dante destination. Failed
 * lookups are logged at Verbose through ReportFailure and returned as a Result rather than thrown.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;

namespace DanteRouting
{
    static class DanteAudioSignalRouter
    {
        static readonly SeverityTraceSource Log = new SeverityTraceSource(@"DanteAudioSignalRouter", SourceLevels.Information);

        public static Result RouteSourceToDest(Address source, Address dest)
        {
            // The Dante registry is checked before the AES67 registry, so an address registered in
            // both is routed as a Dante source.
            var danteSource = GetSource(source);
            if (danteSource != null)
            {
                return RouteSourceToDest(danteSource, dest);
            }

            var aes67Source = GetAes67Source(source);
            if (aes67Source != null)
            {
                return RouteSourceToDest(aes67Source, dest);
            }

            // Neither registry knows the source address, so no subscription is touched and
            // FailedNull is returned.
            ReportFailure(source, Result.FailedNull, @"RouteSourceToDest");
            return Result.FailedNull;
        }

        public static Result RouteSourceToDest(Address source, IDanteAudioDest dest)
        {
            var danteSource = GetSource(source);
            if (danteSource != null)
            {
                return RouteSourceToDest(danteSource, dest);
            }

            var aes67Source = GetAes67Source(source);
            if (aes67Source != null)
            {
                return RouteSourceToDest(aes67Source, dest);
            }

            ReportFailure(source, Result.FailedNull, @"RouteSourceToDest");
            return Result.FailedNull;
        }

        public static Result RouteSourceToDest(IDanteAudioSource source, Address dest)
        {
            // Unlike an unknown source, an unknown destination is answered with
            // PatchSentToDanteController, and again no subscription is changed.
            var danteDest = GetDest(dest);
            if (danteDest == null)
            {
                ReportFailure(dest, Result.PatchSentToDanteController, @"RouteSourceToDest");
                return Result.PatchSentToDanteController;
            }

            return RouteSourceToDest(source, danteDest);
        }

        /// <summary>
        /// This mirrors the public Dante-source overload above but is private, since only the
        /// Address-based overloads in this class produce an Aes67AudioSource.
        /// </summary>
        static Result RouteSourceToDest(Aes67AudioSource source, Address dest)
        {
            var danteDest = GetDest(dest);
            if (danteDest == null)
            {
                ReportFailure(dest, Result.PatchSentToDanteController, @"RouteSourceToDest");
                return Result.PatchSentToDanteController;
            }

            return RouteSourceToDest(source, danteDest);
        }

        /// <summary>
        /// This is the end of the route path, and here no check is made of what the destination is
        /// currently subscribed to before the new subscription is made.
        /// </summary>
        static Result RouteSourceToDest(IDanteAudioSource source, IDanteAudioDest dest)
        {
            return SubscriptionSetter.MakeSubscription(source, dest);
        }

        static Result RouteSourceToDest(Aes67AudioSource source, IDanteAudioDest dest)
        {
            return SubscriptionSetter.MakeSubscription(source, dest);
        }

        public static Result UnrouteSourceFromDest(Address source, Address dest)
        {
            var danteSource = GetSource(source);
            if (danteSource != null)
            {
                return UnrouteSourceFromDest(danteSource, dest);
            }

            var aes67Source = GetAes67Source(source);
            if (aes67Source != null)
            {
                return UnrouteSourceFromDest(aes67Source, dest);
            }

            ReportFailure(source, Result.FailedNull, @"UnrouteSourceFromDest");
            return Result.FailedNull;
        }

        public static Result UnrouteSourceFromDest(Address source, IDanteAudioDest dest)
        {
            var danteSource = GetSource(source);
            if (danteSource != null)
            {
                return UnrouteSourceFromDest(danteSource, dest);
            }

            var aes67Source = GetAes67Source(source);
            if (aes67Source != null)
            {
                return UnrouteSourceFromDest(aes67Source, dest);
            }

            ReportFailure(source, Result.FailedNull, @"UnrouteSourceFromDest");
            return Result.FailedNull;
        }

        public static Result UnrouteSourceFromDest(IDanteAudioSource source, Address dest)
        {
            var danteDest = GetDest(dest);
            if (danteDest == null)
            {
                ReportFailure(dest, Result.PatchSentToDanteController, @"UnrouteSourceFromDest");
                return Result.PatchSentToDanteController;
            }

            return UnrouteSourceFromDest(source, danteDest);
        }

        static Result UnrouteSourceFromDest(Aes67AudioSource source, Address dest)
        {
            var danteDest = GetDest(dest);
            if (danteDest == null)
            {
                ReportFailure(dest, Result.PatchSentToDanteController, @"UnrouteSourceFromDest");
                return Result.PatchSentToDanteController;
            }

            return UnrouteSourceFromDest(source, danteDest);
        }

        /// <summary>
        /// The destination is cleared only if it is currently subscribed to this very source. If it
        /// listens to another source or to none, Ok is returned and nothing changes, so unrouting a
        /// pair that is not connected leaves an unrelated route in place.
        /// </summary>
        static Result UnrouteSourceFromDest(IDanteAudioSource source, IDanteAudioDest dest)
        {
            if (!dest.IsSubscribedToSource(source))
            {
                return Result.Ok;
            }

            return SubscriptionSetter.ClearSubscription(dest);
        }

        /// <summary>
        /// Same rule as the Dante overload above, using the AES67 form of IsSubscribedToSource.
        /// </summary>
        static Result UnrouteSourceFromDest(Aes67AudioSource source, IDanteAudioDest dest)
        {
            if (!dest.IsSubscribedToSource(source))
            {
                return Result.Ok;
            }

            return SubscriptionSetter.ClearSubscription(dest);
        }

        /// <summary>
        /// Returns null when the address is not a registered Dante source; the registry index is
        /// not needed and is discarded.
        /// </summary>
        static IDanteAudioSource GetSource(Address address)
        {
            int index;
            return DanteIoRegistry.Instance.Sources.GetByAddress(address, out index);
        }

        /// <summary>
        /// The TryGet result is ignored, and callers rely on the out value being null when the
        /// lookup fails.
        /// </summary>
        static Aes67AudioSource GetAes67Source(Address address)
        {
            Aes67AudioSource source;
            Aes67IORegistry.TryGetAes67AudioSource(address, out source);
            return source;
        }

        static IDanteAudioDest GetDest(Address address)
        {
            int index;
            return DanteIoRegistry.Instance.Dests.GetByAddress(address, out index);
        }

        /// <summary>
        /// Every caller passes the operation name explicitly. An example message is
        /// "UnrouteSourceFromDest failed: FailedNull (address)".
        /// </summary>
        static void ReportFailure(Address address, Result result, [CallerMemberName] string operation = null)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, string.Format(@"{0} failed: {1} ({2})", operation, result, address));
        }
    }
}
