using System.ServiceModel;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Service side of a duplex contract: the service keeps each session alive by calling
    /// OneWayKeepAlive on the client's callback, itself an IKeepAlive. A contract deriving from this one takes a
    /// callback contract deriving from IKeepAlive.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IKeepAlive))]
    public interface IDuplexKeepAlive : IKeepAlive
    {
    }
}
