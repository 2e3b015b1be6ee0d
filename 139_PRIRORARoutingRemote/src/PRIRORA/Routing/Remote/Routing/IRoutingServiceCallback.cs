using System.ServiceModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Routing.Remote.Routing
{
    /// <summary>
    /// Implemented by the client of a routing service: receives its status messages.
    /// </summary>
    public interface IRoutingServiceCallback
    {
        [OperationContract]
        void ProcessMessage(MsgEventArgs e);
    }
}
