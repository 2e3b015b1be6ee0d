namespace PRIRORA.MeterDataServices
{
    using System.ServiceModel;
    using PRIRORA.NetworkUtils.Platform;

    /// <summary>
    /// No Namespace is set, so the WCF default contract namespace applies here.
    /// </summary>
    [ServiceContract]
    public interface IMeterEndpointService : IKeepAlive
    {
        [OperationContract]
        void SubscribeForMeterData(string endpoint);

        [OperationContract]
        void UnsubscribeForMeterData(string endpoint);
    }
}
