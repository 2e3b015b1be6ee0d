/*
 * Collects pending subscriptions keyed by receive channel, split into Dante and AES67 kinds, with
 * every access guarded by one lock. Each Add removes the channel from the other dictionary, so a
 * channel holds at most one subscription, and a later Add for the same channel replaces the
 * earlier one. The dictionary getters return fresh copies, so callers can iterate them without
 * holding the lock. RxDevice derives the target device from whichever channel comes first.
 */
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Routing;

namespace PRIRORA.DanteDotNet.Routing
{
    public class SubscriptionBatch
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<RxChannel, DanteSubscription> danteSubscriptions;
        private readonly Dictionary<RxChannel, Aes67Subscription> aes67Subscriptions;

        public SubscriptionBatch()
        {
            danteSubscriptions = new Dictionary<RxChannel, DanteSubscription>();
            aes67Subscriptions = new Dictionary<RxChannel, Aes67Subscription>();
        }

        /// <summary>
        /// The rx device to apply this batch to.
        /// </summary>
        public RoutingDevice RxDevice
        {
            get
            {
                lock (syncRoot)
                {
                    // Only the first entry is examined, and Dante entries are checked before AES67
                    // ones, so the answer reflects the batch only when all added channels share
                    // one host device.
                    if (danteSubscriptions.Count > 0)
                    {
                        var pair = danteSubscriptions.First();
                        return pair.Key.HostDevice;
                    }
                    if (aes67Subscriptions.Count > 0)
                    {
                        return aes67Subscriptions.First().Key.HostDevice;
                    }
                }
                // Reached when both dictionaries are empty, for example right after Clear.
                return null;
            }
        }

        public bool AnyDanteSubscriptions()
        {
            lock (syncRoot)
            {
                return danteSubscriptions.Count > 0;
            }
        }
        public bool AnyAes67Subscriptions()
        {
            lock (syncRoot)
            {
                return aes67Subscriptions.Count > 0;
            }
        }
        
        public void Add(RxChannel rxChannel, DanteSubscription subscription)
        {
            lock (syncRoot)
            {
                // Adding the same channel again overwrites its Dante subscription; removing it
                // from the AES67 side keeps the two kinds exclusive.
                danteSubscriptions[rxChannel] = subscription;
                aes67Subscriptions.Remove(rxChannel);
            }
        }
        public void Add(RxChannel rxChannel, Aes67Subscription aes67Subscription)
        {
            lock (syncRoot)
            {
                danteSubscriptions.Remove(rxChannel);
                // An AES67 add likewise drops any Dante subscription held for that channel.
                aes67Subscriptions[rxChannel] = aes67Subscription;
            }
        }

        /// <summary>
        /// The danteChannel to subscription mapping of this batch
        /// </summary>
        public Dictionary<RxChannel, DanteSubscription> DanteSubscriptions
        {
            get
            {
                lock (syncRoot)
                {
                    // A new dictionary is built on each read, so later Add or Clear calls do not
                    // affect it; the keys and values are the same objects.
                    return danteSubscriptions.ToDictionary(pair => pair.Key, pair => pair.Value);
                }
            }
        }

        /// <summary>
        /// The danteChannel to aes67 subscription mapping of this batch
        /// </summary>
        public Dictionary<RxChannel, Aes67Subscription> Aes67Subscriptions
        {
            get
            {
                lock (syncRoot)
                {
                    return aes67Subscriptions.ToDictionary(pair => pair.Key, pair => pair.Value);
                }
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                // Both dictionaries are emptied under a single lock, so no reader sees one cleared
                // without the other.
                danteSubscriptions.Clear();
                aes67Subscriptions.Clear();
            }
        }
    }
}
