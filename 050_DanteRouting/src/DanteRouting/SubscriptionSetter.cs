/*
 * Turns a resolved source and a Dante destination into a subscription request on the destination's
 * host device. A Dante source becomes a DanteSubscription named by its host device's provisional
 * name and TX channel name. An AES67 source becomes an Aes67Subscription built from its SDP GUID
 * and slot, and clearing uses the blank DanteSubscription. Every request passes through a
 * SetSubscription overload that walks the destination, its RX channel and its host device,
 * returning BadDst at the first null. When the suppressor reports suppression, the device call is
 * skipped but Ok is still returned.
 */
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using DanteRouting;
using Facade = DanteFacade;
using PRIRORA.RoutingEngine;
using System.Diagnostics;
using PRIRORA.Severity;

namespace DanteRouting
{
    internal static class SubscriptionSetter
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("DanteRouting.SubscriptionSetter", SourceLevels.Information);

        /// <summary>
        /// Requests a subscription between two Dante audio endpoints.
        /// </summary>
        /// <param name="source">Dante audio source.</param>
        /// <param name="dest">Dante audio destination.</param>
        /// <returns>Result of the request.</returns>
        public static Result MakeSubscription(IDanteAudioSource source, IDanteAudioDest dest)
        {
            var danteSubscription = CreateSubscription(source);
            // A null subscription means the source could not be described by name;
            // CreateSubscription has already logged the reason.
            if (danteSubscription == null) return Result.UnknownSource;

            var result = SetSubscription(dest, danteSubscription);
            // Ok here only means the request was handed to the device, or skipped under
            // suppression. It says nothing about the device accepting it.
            if (result == Result.Ok)
                Logger.TraceEvent(TraceEventType.Verbose, 0, "Queued work to make subscription from {0} to {1}", source, dest);
            else
                Logger.TraceEvent(TraceEventType.Error, 0, "Failed to request make subscription from {0} to {1}", source, dest);

            return result;
        }

        /// <summary>
        /// Requests a subscription between a Dante audio endpoint and an AES67 audio source.
        /// </summary>
        /// <param name="source">AES67 audio source.</param>
        /// <param name="dest">Dante audio destination.</param>
        /// <returns>Result of the request.</returns>
        public static Result MakeSubscription(Aes67AudioSource source, IDanteAudioDest dest)
        {
            var aes67Subscription = CreateSubscription(source);
            if (aes67Subscription == null) return Result.UnknownSource;

            var result = SetSubscription(dest, aes67Subscription);
            if (result == Result.Ok)
                Logger.TraceEvent(TraceEventType.Verbose, 0, "Queued work to make subscription from {0} to {1}", source, dest);
            else
                Logger.TraceEvent(TraceEventType.Error, 0, "Failed to request make subscription from {0} to {1}", source, dest);

            return result;
        }

        /// <summary>
        /// Requests clear subscription for Dante audio endpoint.
        /// </summary>
        /// <param name="dest">Dante audio destination.</param>
        /// <returns>Result of the request.</returns>
        public static Result ClearSubscription(IDanteAudioDest dest)
        {
            // Clearing goes through the DanteSubscription overload of SetSubscription with the
            // Blank value, so it passes the same null checks and suppression as a Dante route.
            var result = SetSubscription(dest, DanteFacade.Routing.DanteSubscription.Blank);
            if (result == Result.Ok)
                Logger.TraceEvent(TraceEventType.Verbose, 0, "Queued work to clear subscription of {0}", dest);
            else
                Logger.TraceEvent(TraceEventType.Error, 0, "Failed to request clear subscription of {0}", dest);

            return result;
        }

        /// <summary>
        /// Checks run in dependency order: RxChannel is read only after dest is known non-null, and
        /// HostDevice only after the channel is. Each null therefore yields BadDst instead of an
        /// exception.
        /// </summary>
        private static Result SetSubscription(IDanteAudioDest dest, DanteFacade.Routing.DanteSubscription subscription)
        {
            if (dest == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Invalid dest");
                return Result.BadDst;
            }

            var channel = dest.RxChannel;
            if (channel == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Invalid rx channel for {0}", dest);
                return Result.BadDst;
            }

            var device = channel.HostDevice;
            if (device == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Invalid host device for {0}", channel);
                return Result.BadDst;
            }

            // The suppressor is queried on every call, and no registered handler counts as not
            // suppressed. When suppressed, the device is untouched, yet the caller still sees Ok.
            if (!DanteSubscriptionModificationSuppressor.IsDanteSubscriptionModificationSuppressed()) device.SetSubscription(channel, subscription);

            return Result.Ok;
        }

        /// <summary>
        /// Same checks as the overload above; only the subscription type differs, and with it the
        /// device SetSubscription overload chosen.
        /// </summary>
        private static Result SetSubscription(IDanteAudioDest dest, DanteFacade.Routing.Aes67Subscription subscription)
        {

            if (dest == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Invalid dest");
                return Result.BadDst;
            }

            var channel = dest.RxChannel;
            if (channel == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Invalid rx channel for {0}", dest);
                return Result.BadDst;
            }

            var device = channel.HostDevice;
            if (device == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Invalid host device for {0}", channel);
                return Result.BadDst;
            }

            if (!DanteSubscriptionModificationSuppressor.IsDanteSubscriptionModificationSuppressed()) device.SetSubscription(channel, subscription);

            return Result.Ok;
        }

        private static DanteFacade.Routing.DanteSubscription CreateSubscription(IDanteAudioSource source)
        {
            // source must not be null. Only a missing TX channel, host device or name is turned
            // into a null result.
            var txChannel = source.TxChannel;
            if (txChannel == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Failed to Dante TX channel from source.");
                return null;
            }

            var hostDevice = txChannel.HostDevice;
            if (hostDevice == null)
            {
                Logger.TraceEvent(TraceEventType.Error, 0, "Failed to obtain host device for Dante TX channel.");
                return null;
            }

            // A null or empty provisional name or channel name makes the source unusable, because
            // the subscription identifies the transmitter only by these two strings.
            var hostDeviceName = hostDevice.Names.ProvisionalName;
            if (string.IsNullOrEmpty(hostDeviceName))
            {
                Logger.TraceEvent(TraceEventType.Warning, 0, "Failed to obtain source device name.");
                return null;
            }

            var txChannelName = txChannel.Name;
            if (string.IsNullOrEmpty(txChannelName))
            {
                Logger.TraceEvent(TraceEventType.Warning, 0, "Failed to obtain name of channel in {0}.", hostDeviceName);
                return null;
            }

            return new Facade.Routing.DanteSubscription(hostDeviceName, txChannelName);
        }

        private static DanteFacade.Routing.Aes67Subscription CreateSubscription(Aes67AudioSource source)
        {
            // Slot comes from the registry as the address IOIndex minus one, so IOIndex 1 gives
            // slot 0.
            return new Facade.Routing.Aes67Subscription(source.SdpGuid, source.Slot);
        }
    }
}
