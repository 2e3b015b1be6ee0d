namespace PRIRORA.MeterDataServices
{
    using System.ServiceModel;
    using PRIRORA.NetworkUtils.Platform;

    /// <summary>
    /// The contract namespace is part of the wire contract; peers must use the same value.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.RawMeterDataService")]
    public interface IRawMeterDataService : IMeterEndpointService, IKeepAlive
    {
        [OperationContract]
        int RawMeterDataServiceVersion();
    }
}
