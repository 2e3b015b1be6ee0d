namespace MeterDataServices
{
    using System.Diagnostics;
    using System.Net;
    using System.ServiceModel;
    using System.Timers;

    using PRIRORA.ConnectivityDiscoveryLib;
    using PRIRORA.NetworkConnectedClientManagerLib;
    using PRIRORA.NetworkConnectionManagerLib;
    using PRIRORA.NetworkDatabaseLib;
    using PRIRORA.NetworkTypes;
    using Options;
    using PRIRORA.Severity;
    using PRIRORA.MeterDataServices;

    /// <summary>
    /// Subscribes over a local named pipe with a loopback endpoint. Unlike the network clients, it
    /// registers no host IP change handler.
    /// </summary>
    public class MeterDataDistributorServiceClient : MeterDataServiceClient<IMeterDataDistributorService>
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("MeterDataDistributorServiceClient", SourceLevels.Information);
        private static readonly string loopbackAddress = IPAddress.Loopback.ToString();

        public MeterDataDistributorServiceClient()
            : base(new ConnectedSimplexManagedClient<IMeterDataDistributorService>(ConnectionUtilities.MyMeterDataManagerType(), typeof(IMeterDataDistributorService).ToString(), false, new System.ServiceModel.Channels.Binding[]
                {
                    new NetNamedPipeBinding { Security = { Mode = NetNamedPipeSecurityMode.None } },
                }))
        {
            NetworkConnectionManager.Instance.SetServiceToIgnoreEndpointMasterOrMachine(ConnectionUtilities.MyMeterDataManagerType(), typeof(IMeterDataDistributorService).ToString());
        }
        protected override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }
        protected override string BuildMeterDataSubscriptionEndpoint()
        {
            var deviceType = NetworkComponentTypeHelper.ToComponentType(NetworkDatabase.Instance.ComponentType);
            // In the broadcast family, a Commtone device uses the Node destination port.
            if (Options.IsBroadcastFamily && deviceType == ComponentType.Commtone)
            {
                deviceType = ComponentType.Node;
            }
            int? port = MeterDestinations.GetMeterDestUdpPort(deviceType);
            return BuildEndpointFromIpAndPort(loopbackAddress, port.ToString());
        }
        protected override void SubscribeForMeterData()
        {
            // The base call starts the renewal timer first, so renewals continue even if this
            // service call fails.
            base.SubscribeForMeterData();
            ServiceAccessor.AccessService(this.SubscribeService);
        }
        protected override void RenewSubscription()
        {
            // Renewal resends the full subscribe call, with the endpoint rebuilt each time.
            this.SubscribeForMeterData();
        }
        protected override void UnsubscribeForMeterData()
        {
            // The timer is stopped before unsubscribing so no renewal follows the unsubscribe.
            base.UnsubscribeForMeterData();
            ServiceAccessor.AccessService(this.UnsubscribeService);
        }
        private void SubscribeService(IMeterDataDistributorService service)
        {
            ((IMeterEndpointService)service).SubscribeForMeterData(this.BuildMeterDataSubscriptionEndpoint());
        }

        /// <summary>
        /// The endpoint is rebuilt here, not remembered, so it must still match what was
        /// subscribed.
        /// </summary>
        private void UnsubscribeService(IMeterDataDistributorService service)
        {
            ((IMeterEndpointService)service).UnsubscribeForMeterData(this.BuildMeterDataSubscriptionEndpoint());
        }
    }
}
