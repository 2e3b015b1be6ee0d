namespace MeterDataServices
{
    using System.Diagnostics;
    using System.ServiceModel;

    using Options;
    using PRIRORA.NetworkConnectionManagerLib;
    using PRIRORA.NetworkConnectedClientManagerLib;
    using PRIRORA.NetworkUtils;
    using PRIRORA.UtilsLib;

    using PRIRORA.Severity;
    using PRIRORA.MeterDataServices;

    /// <summary>
    /// Plain TCP with security None. Host IP changes trigger an unsubscribe followed by a
    /// subscribe.
    /// </summary>
    public class MeterDataForwarderServiceClient : NetworkMeterDataServiceClient<IMeterDataForwarderService>
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("MeterDataForwarderServiceClient", SourceLevels.Information);

        public MeterDataForwarderServiceClient()
            : base(new ConnectedSimplexManagedClient<IMeterDataForwarderService>(ConnectionUtilities.MyMeterDataManagerType(), typeof(IMeterDataForwarderService).ToString(), false, new System.ServiceModel.Channels.Binding[]
                {
                    new NetTcpBinding { Security = { Mode = SecurityMode.None } },
                }))
        {
            NetworkConnectionManager.Instance.SetServiceToIgnoreEndpointMasterOrMachine(ConnectionUtilities.MyMeterDataManagerType(), typeof(IMeterDataForwarderService).ToString());
            string ipAddress;
            // Only the handler registration matters here; the returned address is not used.
            Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(this.IpAddressChangedHandler, out ipAddress);
        }

        protected override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }
    }
}
