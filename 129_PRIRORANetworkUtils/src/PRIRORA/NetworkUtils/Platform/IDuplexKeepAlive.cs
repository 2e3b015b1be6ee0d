using System.ServiceModel;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Service side of a duplex contract: the service keeps each session alive by calling
    /// OneWayKeepAlive on the client's callback, itself an IKeepAlive.
    /// </summary>
    [ServiceContract]
    public interface IDuplexKeepAlive : IKeepAlive
    {
    }
}
