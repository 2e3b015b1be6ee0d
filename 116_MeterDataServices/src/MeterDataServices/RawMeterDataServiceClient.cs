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
    /// Plain TCP with security None. Unlike the forwarder, it does not call
    /// SetServiceToIgnoreEndpointMasterOrMachine.
    /// </summary>
    public class RawMeterDataServiceClient : NetworkMeterDataServiceClient<IRawMeterDataService>
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RawMeterDataServiceClient", SourceLevels.Information);

        public RawMeterDataServiceClient()
            : base(new ConnectedSimplexManagedClient<IRawMeterDataService>(ConnectionUtilities.MyMeterDataManagerType(), typeof(IRawMeterDataService).ToString(), false, new System.ServiceModel.Channels.Binding[]
                {
                    new NetTcpBinding { Security = { Mode = SecurityMode.None } },
                }))
        {
            string ipAddress;
            // The registration lets host IP changes resubscribe; the returned address is not used.
            Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(this.IpAddressChangedHandler, out ipAddress);
        }

        protected override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }
    }
}
