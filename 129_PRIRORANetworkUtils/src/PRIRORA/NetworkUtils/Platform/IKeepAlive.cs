using System.ServiceModel;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Shared by services and callback contracts: either end can send a one-way message that keeps
    /// an idle channel from timing out.
    /// </summary>
    [ServiceContract]
    public interface IKeepAlive
    {
        [OperationContract(IsOneWay = true)]
        void OneWayKeepAlive(string message);
    }
}
