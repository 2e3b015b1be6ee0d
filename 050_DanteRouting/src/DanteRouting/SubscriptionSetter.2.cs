/*
 * Turns a routing request into a subscription written onto a Dante receive channel. For a Dante
 * source, the subscription is built from the source device's provisional name and the TX channel
 * name. For an AES67 source, it is built from the SDP GUID and slot, and clearing writes
 * DanteSubscription.Blank. Each path then walks from the destination to its RX channel and host
 * device and calls SetSubscription on that device, unless DanteSubscriptionModificationSuppressor
 * reports that modifications are suppressed. Missing links produce FailedNull or ObjectNull with a
 * logged error or warning rather than an exception.
 */
using System.Diagnostics;
using DanteFacade.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;

namespace DanteRouting
{
    static class SubscriptionSetter
    {
        static readonly SeverityTraceSource Log = new SeverityTraceSource(@"DanteRouting.SubscriptionSetter", SourceLevels.Information);

        public static Result MakeSubscription(IDanteAudioSource source, IDanteAudioDest dest)
        {
            var subscription = CreateSubscription(source);
            // Null means some part of the source was missing or unnamed. CreateSubscription has
            // already logged why, and the destination is not touched.
            if (subscription == null)
            {
                return Result.FailedNull;
            }

            var result = SetSubscription(dest, subscription);
            // Only Ok counts as success. ObjectNull from a missing dest, channel or device is
            // logged again here as an error, on top of the message SetSubscription already wrote.
            if (result == Result.Ok)
            {
                Log.TraceEvent(TraceEventType.Verbose, 0, "Queued work to make subscription from {0} to {1}", source, dest);
            }
            else
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Failed to request make subscription from {0} to {1}", source, dest);
            }

            return result;
        }

        public static Result MakeSubscription(Aes67AudioSource source, IDanteAudioDest dest)
        {
            var subscription = CreateSubscription(source);
            if (subscription == null)
            {
                return Result.FailedNull;
            }

            var result = SetSubscription(dest, subscription);
            if (result == Result.Ok)
            {
                Log.TraceEvent(TraceEventType.Verbose, 0, "Queued work to make subscription from {0} to {1}", source, dest);
            }
            else
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Failed to request make subscription from {0} to {1}", source, dest);
            }

            return result;
        }

        public static Result ClearSubscription(IDanteAudioDest dest)
        {
            // No check is made of what the channel currently receives; DanteAudioSignalRouter does
            // that check before calling this.
            var result = SetSubscription(dest, DanteSubscription.Blank);
            if (result == Result.Ok)
            {
                Log.TraceEvent(TraceEventType.Verbose, 0, "Queued work to clear subscription of {0}", dest);
            }
            else
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Failed to request clear subscription of {0}", dest);
            }

            return result;
        }

        static Result SetSubscription(IDanteAudioDest dest, DanteSubscription subscription)
        {
            // The chain from dest to RX channel to host device is checked link by link, and the
            // first missing link ends the call with ObjectNull before anything is sent to a
            // device.
            if (dest == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Invalid dest");
                return Result.ObjectNull;
            }

            var channel = dest.RxChannel;
            if (channel == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Invalid rx channel for {0}", dest);
                return Result.ObjectNull;
            }

            var device = channel.HostDevice;
            if (device == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Invalid host device for {0}", channel);
                return Result.ObjectNull;
            }

            // When suppressed, nothing is written yet Ok is still returned, so callers log the
            // request as a success.
            if (!DanteSubscriptionModificationSuppressor.IsDanteSubscriptionModificationSuppressed())
            {
                device.SetSubscription(channel, subscription);
            }

            return Result.Ok;
        }

        /// <summary>
        /// Same checks as the Dante overload above; only the subscription type handed to the device
        /// differs.
        /// </summary>
        static Result SetSubscription(IDanteAudioDest dest, Aes67Subscription subscription)
        {
            if (dest == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Invalid dest");
                return Result.ObjectNull;
            }

            var channel = dest.RxChannel;
            if (channel == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Invalid rx channel for {0}", dest);
                return Result.ObjectNull;
            }

            var device = channel.HostDevice;
            if (device == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Invalid host device for {0}", channel);
                return Result.ObjectNull;
            }

            if (!DanteSubscriptionModificationSuppressor.IsDanteSubscriptionModificationSuppressed())
            {
                device.SetSubscription(channel, subscription);
            }

            return Result.Ok;
        }

        static DanteSubscription CreateSubscription(IDanteAudioSource source)
        {
            var channel = source.TxChannel;
            if (channel == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Failed to Dante TX channel from source.");
                return null;
            }

            var device = channel.HostDevice;
            if (device == null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Failed to obtain host device for Dante TX channel.");
                return null;
            }

            // The subscription names the source device by its provisional name, and a null or
            // empty name aborts with a warning.
            var deviceName = device.Names.ProvisionalName;
            if (string.IsNullOrEmpty(deviceName))
            {
                Log.TraceEvent(TraceEventType.Warning, 0, "Failed to obtain source device name.");
                return null;
            }

            var channelName = channel.Name;
            if (string.IsNullOrEmpty(channelName))
            {
                Log.TraceEvent(TraceEventType.Warning, 0, "Failed to obtain name of channel in {0}.", deviceName);
                return null;
            }

            // For example, a TX channel named "01" on a device whose provisional name is "Stage"
            // gives new DanteSubscription("Stage", "01").
            return new DanteSubscription(deviceName, channelName);
        }

        static Aes67Subscription CreateSubscription(Aes67AudioSource source)
        {
            // No checks are made here: the subscription is built directly from the source's
            // SdpGuid and Slot.
            return new Aes67Subscription(source.SdpGuid, source.Slot);
        }
    }
}
