using System.Collections.Generic;
using System.Text;

namespace DanteFacade.Routing
{
    /// <summary>
    /// A receive channel's source: a transmit channel (by name or label) of a device. Blank means
    /// no source: setting it removes the subscription.
    /// </summary>
    public class DanteSubscription
    {
        public static readonly DanteSubscription Blank = new DanteSubscription(null, null);

        public DanteSubscription(string deviceName, string channelName)
        {
            DeviceName = deviceName;
            ChannelName = channelName;
        }

        public string DeviceName { get; }

        public string ChannelName { get; }

        public bool IsBlank => string.IsNullOrEmpty(ChannelName);

        public override string ToString() => IsBlank ? "<none>" : ChannelName + "@" + DeviceName;
    }

    /// <summary>A receive channel's source: one slot of an AES67 session, known by its SDP.</summary>
    public class Aes67Subscription
    {
        public Aes67Subscription(string sdpGuid, ushort slot)
        {
            SdpGuid = sdpGuid;
            Slot = slot;
        }

        public string SdpGuid { get; }

        public ushort Slot { get; }

        public override string ToString() => SdpGuid + "[" + Slot + "]";
    }

    /// <summary>Dante subscriptions for several receive channels of one device.</summary>
    public class BatchDanteSubscriptionRequest : RequestWithCallback<BatchDanteSubscriptionRequest>
    {
        /// <param name="subscriptions">Receive channels (keys) and their new subscriptions (values).</param>
        public BatchDanteSubscriptionRequest(System.Collections.IDictionary subscriptions)
        {
            Subscriptions = new List<KeyValuePair<RxChannel, DanteSubscription>>();
            foreach (System.Collections.DictionaryEntry entry in subscriptions)
            {
                Subscriptions.Add(new KeyValuePair<RxChannel, DanteSubscription>((RxChannel)entry.Key, (DanteSubscription)entry.Value));
            }
        }

        public List<KeyValuePair<RxChannel, DanteSubscription>> Subscriptions { get; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(base.ToString());
            foreach (KeyValuePair<RxChannel, DanteSubscription> pair in Subscriptions)
            {
                sb.Append("[").Append(pair.Key.DebugName).Append(" <- ").Append(pair.Value).Append("]");
            }
            return sb.ToString();
        }
    }

    public class Aes67SubscriptionRequest : RequestWithCallback<Aes67SubscriptionRequest>
    {
        public Aes67SubscriptionRequest(RxChannel rxChannel, Aes67Subscription subscription)
        {
            RxChannel = rxChannel;
            Subscription = subscription;
        }

        public RxChannel RxChannel { get; }

        public Aes67Subscription Subscription { get; }

        public override string ToString() => base.ToString() + "[" + RxChannel.DebugName + " <- " + Subscription + "]";
    }
}
