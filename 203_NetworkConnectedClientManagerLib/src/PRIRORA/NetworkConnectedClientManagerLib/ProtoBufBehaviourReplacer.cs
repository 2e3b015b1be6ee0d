using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using ProtoBuf.ServiceModel;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>
    /// Put on a managed client's endpoint (BehaviorReplacer): replaces the data contract serializer of each
    /// operation with protobuf-net's, as the services do with their ProtoEndpointBehavior, so both ends map
    /// the messages (and enums) the same way.
    /// </summary>
    public class ProtoBufBehaviourReplacer : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            ((IEndpointBehavior)new ProtoEndpointBehavior()).ApplyClientBehavior(endpoint, clientRuntime);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
