/*
 * Follows subscription changes on each Dante receive channel and keeps the router in step with
 * them. When the shared DanteSubscriptionTracker reports a dest as registered, the channel's
 * SubscriptionChanged event is hooked and the router is updated once straight away, and
 * deregistration unhooks it. Each change is mapped back to its dest and queued, and the queue
 * passes it to SubscriptionRouteMatcher, logging any exception.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading;

using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

using RxChannel = DanteFacade.Routing.RxChannel;

namespace DanteRouting
{
    [Export(typeof(IDanteRoutingInitComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SubscriptionTracker : IDanteRoutingInitComponent
    {
        /// <summary>
        /// Changed dests wait here; the queue hands each one to ProcessSubscriptionChange instead
        /// of handling it inside the channel event.
        /// </summary>
        private readonly PcDataQueue<IDanteAudioDest> subscriptionChangeQueue;
        private readonly DanteSubscriptionTracker danteSubscriptionTracker;
        private readonly SubscriptionRouteMatcher subscriptionRouteMatcher;

        [ImportingConstructor]
        private SubscriptionTracker(SubscriptionRouteMatcher subscriptionRouteMatcher)
        {
            danteSubscriptionTracker = DanteSubscriptionTracker.Instance;

            this.subscriptionRouteMatcher = subscriptionRouteMatcher;
            subscriptionChangeQueue = new PcDataQueue<IDanteAudioDest>("DanteRouting.NetworkTracking.SubscriptionTracker", Log, ProcessSubscriptionChange, ThreadPriority.Normal);

            // Only dests reported after this constructor runs are monitored by this instance.
            danteSubscriptionTracker.DanteDestDeregistered += OnDanteDestDeregistered;
            danteSubscriptionTracker.DanteDestRegistered += OnDanteDestRegistered;
        }

        private static TraceSource Log
        {
            get { return DanteRoutingTraceSource.Trace; }
        }

        private void StartMonitoringSubscriptionChanges(IDanteAudioDest audioDest)
        {
            PriroraAssert.Assert(audioDest != null, "audioDest != null");

            Log.TraceEvent(TraceEventType.Information, 0, "SubscriptionTracker.StartMonitoringSubscriptionChanges({0})", audioDest);

            var rxChannel = audioDest.RxChannel;

            PriroraAssert.Assert(rxChannel != null, "rxChannel != null");

            // Each registration adds one handler, so registering the same dest twice without
            // deregistering it would handle each change twice.
            rxChannel.SubscriptionChanged += OnSubscriptionChanged;
        }

        private void StopMonitoringSubscriptionChanges(IDanteAudioDest audioDest)
        {
            PriroraAssert.Assert(audioDest != null, "audioDest != null");

            Log.TraceEvent(TraceEventType.Information, 0, "SubscriptionTracker.StopMonitoringSubscriptionChanges({0})", audioDest);

            var rxChannel = audioDest.RxChannel;

            PriroraAssert.Assert(rxChannel != null, "rxChannel != null");

            rxChannel.SubscriptionChanged -= OnSubscriptionChanged;
        }

        private void OnDanteDestRegistered(object sender, RegistrationEventArgs<IDanteAudioDest> e)
        {
            var audioDest = e.Item;
            StartMonitoringSubscriptionChanges(audioDest);

            // Applied at once because the channel may already carry a subscription that raises no
            // change event.
            subscriptionRouteMatcher.UpdateRouterUsingCurrentSubscription(audioDest);
        }

        private void OnDanteDestDeregistered(object sender, RegistrationEventArgs<IDanteAudioDest> e)
        {
            var audioDest = e.Item;
            // Unhooking stops further changes, but dests already in the queue are still processed.
            StopMonitoringSubscriptionChanges(audioDest);
        }

        private void OnSubscriptionChanged(object sender, EventArgs e)
        {
            // The sender must be the facade channel type or the cast throws; a channel the tracker
            // does not know gives null, and the change is dropped.
            var rxChannel = (RxChannel)sender;

            var dest = danteSubscriptionTracker.GetDanteAudioDest(rxChannel);
            if (dest != null)
            {
                subscriptionChangeQueue.Enqueue(dest);
            }
        }

        private void ProcessSubscriptionChange(IDanteAudioDest audioDest)
        {
            try
            {
                // Exceptions are logged with their message only, so they do not propagate out of
                // the queue's handler.
                subscriptionRouteMatcher.UpdateRouterUsingCurrentSubscription(audioDest);
            }
            catch (Exception ex)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Encountered error handling change of subscription at {0}: {1}", audioDest, ex.Message);
            }
        }
    }
}
