using System;
namespace MeterDataServices
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    using PRIRORA.MeterDataServices;
    using PRIRORA.NetworkConnectedClientManagerLib;
    using PRIRORA.NetworkUtils.Platform;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Records the single endpoint currently subscribed, guarded by networkClientSyncRoot. Renewals
    /// reuse it, and a changed endpoint is unsubscribed first.
    /// </summary>
    public abstract class NetworkMeterDataServiceClient<TService> : MeterDataServiceClient<TService>
        where TService : class, IMeterEndpointService
    {
        private readonly object networkClientSyncRoot = new object();
        private string subscribedEndpoint;
        private EventHandler<MeterDataServiceEndpointHostEventArgs> serviceHostIpChangedHandler;

        protected NetworkMeterDataServiceClient(ConnectedSimplexManagedClient<TService> managedClient)
            : base(managedClient)
        {
        }

        /// <summary>
        /// Lock-free add and remove of the handler.
        /// </summary>
        public event EventHandler<MeterDataServiceEndpointHostEventArgs> ServiceHostIpChanged
        {
            add 
            { 
                EventHandler<MeterDataServiceEndpointHostEventArgs> oldValue, prevValue;
                do
                {
                    oldValue = serviceHostIpChangedHandler;
                    EventHandler<MeterDataServiceEndpointHostEventArgs> newValue = (EventHandler<MeterDataServiceEndpointHostEventArgs>)Delegate.Combine(oldValue, value);
                    // A returned value different from oldValue means another thread swapped the
                    // delegate in between, so the loop recombines and retries.
                    prevValue = Interlocked.CompareExchange(ref serviceHostIpChangedHandler, newValue, oldValue);
                } while (oldValue != prevValue);
            }
            remove 
            {
                EventHandler<MeterDataServiceEndpointHostEventArgs> oldValue, prevValue;
                do
                {
                    oldValue = serviceHostIpChangedHandler;
                    EventHandler<MeterDataServiceEndpointHostEventArgs> newValue = (EventHandler<MeterDataServiceEndpointHostEventArgs>)Delegate.Remove(oldValue, value);
                    prevValue = Interlocked.CompareExchange(ref serviceHostIpChangedHandler, newValue, oldValue);
                } while (oldValue != prevValue);
            }
        }

        private string GetEndpointToSubscribeFor()
        {
            return BuildMeterDataSubscriptionEndpoint();
        }

        protected override void SubscribeForMeterData()
        {
            SubscribeCall args = new SubscribeCall();
            // The timer starts before the endpoint is checked. With a null endpoint, later
            // renewals just log a warning.
            base.SubscribeForMeterData();

            args.endpoint = GetEndpointToSubscribeFor();
            lock (networkClientSyncRoot)
            {
                // The endpoint changed, for example after a new host IP. Unsubscribe stops the
                // timer, so the base call restarts it. The monitor is re-entrant, and the old
                // unsubscribe call runs while this lock is held.
                if (subscribedEndpoint != null && subscribedEndpoint != args.endpoint)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0,
                        "Attempted to subscribe for meter data, but we've already subscribed with the endpoint " + subscribedEndpoint + ", so unsubscribing this endpoint.");
                    UnsubscribeForMeterData();
                    base.SubscribeForMeterData();
                }

                // After a null endpoint, subscribedEndpoint is left null, so nothing counts as
                // subscribed.
                if (args.endpoint == null)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "SubscribeForMeterData: Could not build an endpoint for service client.");
                    return;
                }

                subscribedEndpoint = args.endpoint;
            }

            // The service call is made outside the lock so a slow remote call does not block renew
            // or unsubscribe.
            ServiceAccessor.AccessService(args.Run);
        }

        protected override void RenewSubscription()
        {
            // Uses the recorded endpoint, not a rebuilt one. A new IP takes effect only through
            // Resubscribe.
            RenewCall args = new RenewCall();

            lock (networkClientSyncRoot)
            {
                if (subscribedEndpoint == null)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "SubscribeForMeterData: Could not renew subscription as we haven't subscribed (or have unsubscribed).");
                    return;
                }

                args.endpoint = subscribedEndpoint;
            }

            ServiceAccessor.AccessService(args.Run);
        }

        protected override void HandleConnectionStateChanged(ConnectionStateChangedEventArgs e)
        {
            base.HandleConnectionStateChanged(e);

            // Raised on both connect and disconnect, after any subscribe. The handler field is
            // read once, so a concurrent remove cannot cause a null call.
            serviceHostIpChangedHandler?.Invoke(this, new MeterDataServiceEndpointHostEventArgs(GetServiceEndpointIp()));
        }

        protected override void UnsubscribeForMeterData()
        {
            UnsubscribeCall args = new UnsubscribeCall();
            // The timer stops even when nothing was subscribed.
            base.UnsubscribeForMeterData();

            lock (networkClientSyncRoot)
            {
                if (subscribedEndpoint == null)
                {
                    Trace.TraceEvent(TraceEventType.Warning, 0, "UnsubscribeForMeterData: Could not unsubscribe: subscribed endpoint is null.");
                    return;
                }
                
                args.endpoint = subscribedEndpoint;
                // Cleared under the lock, so a concurrent second unsubscribe sees null and skips
                // the remote call.
                subscribedEndpoint = null;
            }

            ServiceAccessor.AccessService(args.Run);
        }

        /// <summary>
        /// Each call object captures the endpoint read under the lock, so the delegate does not see
        /// later field changes.
        /// </summary>
        private sealed class SubscribeCall
        {
            public string endpoint;

            public SubscribeCall()
            {
            }

            internal void Run(TService service)
            {
                service.SubscribeForMeterData(endpoint);
            }
        }

        private sealed class RenewCall
        {
            public string endpoint;

            public RenewCall()
            {
            }

            /// <summary>
            /// Renewal repeats the subscribe operation with the same endpoint.
            /// </summary>
            internal void Run(TService service)
            {
                service.SubscribeForMeterData(endpoint);
            }
        }

        private sealed class UnsubscribeCall
        {
            public string endpoint;

            public UnsubscribeCall()
            {
            }

            internal void Run(TService service)
            {
                service.UnsubscribeForMeterData(endpoint);
            }
        }
    }
}
