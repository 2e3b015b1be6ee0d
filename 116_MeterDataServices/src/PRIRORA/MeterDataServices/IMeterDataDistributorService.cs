namespace PRIRORA.MeterDataServices
{
    using System.ServiceModel;
    using PRIRORA.NetworkUtils.Platform;

    /// <summary>
    /// The contract namespace is part of the wire contract; peers must use the same value.
    /// </summary>
    [ServiceContract(Namespace = "http://PRIRORA.MeterDataDistributorService")]
    public interface IMeterDataDistributorService : IMeterEndpointService, IKeepAlive
    {
        [OperationContract]
        int MeterDataDistributorServiceVersion();
    }
}
