using System;
namespace MeterDataServices
{
    using System;
    using System.Diagnostics;
    using System.Timers;

    using PRIRORA.MeterDataServices;
    using PRIRORA.NetworkConnectedClientManagerLib;
    using PRIRORA.NetworkConnectionManagerLib;
    using PRIRORA.NetworkUtils;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.Severity;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Owns the managed client and a renewal timer. It subscribes when connected and unsubscribes
    /// on PrepareForDisconnect.
    /// </summary>
    public abstract class MeterDataServiceClient<TService> where TService : class, IMeterEndpointService
    {
        private readonly Timer subscriptionTimer;
        private readonly ConnectedSimplexManagedClient<TService> managedClient;
        private IAccessesService<TService> serviceAccessor;

        protected MeterDataServiceClient(ConnectedSimplexManagedClient<TService> managedClient)
        {
            // Renews every 30 seconds while subscribed; System.Timers.Timer repeats by default.
            subscriptionTimer = new Timer(30000);

            // managedClient must be non-null because the event hookups below dereference it.
            PriroraAssert.Assert(managedClient != null, "managedClient is null");
            this.managedClient = managedClient;

            // Settable, so a derived class can replace how service calls are made.
            ServiceAccessor = new ManagedClientServiceAccessor<TService>(ManagedClient);

            ManagedClient.PrepareForDisconnect += OnPrepareForDisconnect;
            ManagedClient.ConnectionStateHasChanged += OnConnectionStateHasChanged;

            // Elapsed runs on a thread-pool thread, concurrently with connection and IP change
            // events.
            subscriptionTimer.Elapsed += OnSubscriptionTimerElapsed;
        }

        protected ConnectedSimplexManagedClient<TService> ManagedClient
        {
            get { return managedClient; }
        }

        protected IAccessesService<TService> ServiceAccessor
        {
            get { return serviceAccessor; }
            set { serviceAccessor = value; }
        }

        protected abstract SeverityTraceSource Trace { get; }

        public bool IsConnected
        {
            get { return ManagedClient.Connected(); }
        }

        public bool ConnectionStarted
        {
            get { return ManagedClient.ConnectionStarted; }
        }

        protected abstract void RenewSubscription();

        protected virtual void SubscribeForMeterData()
        {
            subscriptionTimer.Start();
        }

        protected virtual void UnsubscribeForMeterData()
        {
            subscriptionTimer.Stop();
        }

        /// <summary>
        /// Exceptions are traced rather than rethrown, so a failed renewal does not stop later
        /// ticks.
        /// </summary>
        private void OnSubscriptionTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MeterDataServiceClient renew subscription timer callback");
                RenewSubscription();
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, ex.ToString());
            }
            finally
            {
                // Runs even when renewal throws, so the debug name never leaks onto the pooled
                // thread.
                ThreadManager.ClearDebugName();
            }
        }

        private void OnConnectionStateHasChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            HandleConnectionStateChanged(e);
        }

        protected virtual void HandleConnectionStateChanged(ConnectionStateChangedEventArgs e)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, String.Format("Connection state changed to {0}", e.Connected));

            // Only a connect triggers subscription; teardown relies on PrepareForDisconnect
            // instead.
            if (e.Connected)
            {
                SubscribeForMeterData();
            }
        }

        protected void IpAddressChangedHandler(object sender, IpAddressChangeEventArgs args)
        {
            Resubscribe();
        }

        private void OnPrepareForDisconnect(object sender, EventArgs e)
        {
            UnsubscribeForMeterData();
        }

        public void ConnectToServiceIfNotConnected()
        {
            // Checks ConnectionStarted, not Connected, so a call during connection setup only
            // logs.
            if (!ManagedClient.ConnectionStarted)
            {
                ManagedClient.StartConnecting();
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "Not attempting to connect to service as we're already connected.");
            }
        }

        public void DisconnectFromService()
        {
            ManagedClient.StopConnecting();
        }

        /// <summary>
        /// Unsubscribe must come first so the old endpoint is released before the new one is built
        /// and sent.
        /// </summary>
        private void Resubscribe()
        {
            UnsubscribeForMeterData();
            SubscribeForMeterData();
        }

        /// <summary>
        /// Returns null when the host has no main IP. A null port yields "ip:" with an empty port.
        /// </summary>
        protected virtual string BuildMeterDataSubscriptionEndpoint()
        {
            int? port = PRIRORA.ConnectivityDiscoveryLib.MeterDestinations.GetMeterDestUdpPort(PRIRORA.NetworkDatabaseLib.NetworkComponentTypeHelper.ToComponentType(PRIRORA.NetworkDatabaseLib.NetworkDatabase.Instance.ComponentType));
            string ipAddress = Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();
            if (ipAddress == null)
            {
                return null;
            }
            return BuildEndpointFromIpAndPort(ipAddress, port.ToString());
        }

        protected string BuildEndpointFromIpAndPort(string ipAddress, string port)
        {
            return ipAddress + ":" + port;
        }

        public System.Net.IPAddress GetServiceEndpointIp()
        {
            return ManagedClient.GetServiceEndpointIp();
        }
    }
}
