/*
 * Keeps a map from receive channel to Dante audio destination, fed by DanteIoRegistry's
 * destination registration events, and re-raises those events as DanteDestRegistered and
 * DanteDestDeregistered. The lazily created singleton subscribes in its constructor, so only
 * registrations that happen after Instance is first read are recorded. A registered batch updates
 * the map and raises one event per destination. A deregistration removes the entry and raises one
 * event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using RxChannel = DanteFacade.Routing.RxChannel;

namespace DanteRouting
{
    internal class DanteSubscriptionTracker
    {
        /// <summary>
        /// Guarded by locking the dictionary itself. When two destinations share a channel, the
        /// later one replaces the earlier.
        /// </summary>
        private readonly Dictionary<RxChannel, IDanteAudioDest> destsByRxChannel = new Dictionary<RxChannel, IDanteAudioDest>();

        private DanteSubscriptionTracker()
        {
            var danteIoRegistry = DanteIoRegistry.Instance;

            danteIoRegistry.Dests.ItemsRegistered += OnDestsRegistered;
            danteIoRegistry.Dests.ItemDeregistered += OnDestDeregistered;
        }

        /// <summary>
        /// Lazy's default thread-safe mode runs the constructor once, even when several threads
        /// read Instance at the same time.
        /// </summary>
        private static readonly Lazy<DanteSubscriptionTracker> instance = new Lazy<DanteSubscriptionTracker>(() => new DanteSubscriptionTracker());

        private static TraceSource Log
        {
            get { return DanteRoutingTraceSource.Trace; }
        }

        /// <summary>
        /// An unknown channel returns null and logs at Information level. The log is written after
        /// the lock is released.
        /// </summary>
        public IDanteAudioDest GetDanteAudioDest(RxChannel rxChannel)
        {
            lock (destsByRxChannel)
            {
                IDanteAudioDest danteAudioDest;
                if (destsByRxChannel.TryGetValue(rxChannel, out danteAudioDest))
                {
                    return danteAudioDest;
                }
            }

            Log.TraceEvent(TraceEventType.Information, 0, "DanteSubscriptionTracker.GetDanteAudioDest: no domain known for dest {0}", rxChannel);
            return null;
        }

        public static DanteSubscriptionTracker Instance
        {
            get { return instance.Value; }
        }

        private void StartMonitoringDanteDestSubscriptions(IDanteAudioDest audioDest)
        {
            PriroraAssert.Assert(audioDest != null, "audioDest != null");

            var rxChannel = audioDest.RxChannel;

            PriroraAssert.Assert(rxChannel != null, "rxChannel != null");

            Log.TraceEvent(TraceEventType.Information, 0, "DanteSubscriptionTracker.StartMonitoringDanteDestSubscriptions({0})", audioDest);

            lock (destsByRxChannel)
            {
                // The indexer overwrites an existing entry instead of throwing, as Add would on a
                // duplicate key.
                destsByRxChannel[(RxChannel)rxChannel] = audioDest;
            }

            // The event is raised outside the lock, so handlers run without holding it.
            OnDanteDestRegistered(new RegistrationEventArgs<IDanteAudioDest>(audioDest));
        }

        private void StopMonitoringDanteDestSubscriptions(IDanteAudioDest audioDest)
        {
            var rxChannel = audioDest.RxChannel;

            PriroraAssert.Assert(rxChannel != null, "rxChannel != null");

            lock (destsByRxChannel)
            {
                // Remove on a missing key just returns false, so the deregistration event is still
                // raised for an untracked destination.
                destsByRxChannel.Remove((RxChannel)rxChannel);
            }

            OnDanteDestDeregistered(new RegistrationEventArgs<IDanteAudioDest>(audioDest));
        }

        public event EventHandler<RegistrationEventArgs<IDanteAudioDest>> DanteDestRegistered;

        private void OnDanteDestRegistered(RegistrationEventArgs<IDanteAudioDest> e)
        {
            // Copying the delegate to a local prevents a concurrent unsubscribe from nulling it
            // between the check and the call.
            var handler = DanteDestRegistered;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<RegistrationEventArgs<IDanteAudioDest>> DanteDestDeregistered;

        private void OnDanteDestDeregistered(RegistrationEventArgs<IDanteAudioDest> e)
        {
            var handler = DanteDestDeregistered;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDestsRegistered(object sender, RegistrationEventArgs<AddressedRoutables<IDanteAudioDest>> e)
        {
            foreach (var dest in e.Item.All)
            {
                StartMonitoringDanteDestSubscriptions(dest.Routable);
            }
        }

        private void OnDestDeregistered(object sender, RegistrationEventArgs<AddressedRoutable<IDanteAudioDest>> e)
        {
            StopMonitoringDanteDestSubscriptions(e.Item.Routable);
        }
    }
}
