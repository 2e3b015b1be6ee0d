using System;
using System.Diagnostics;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using PRIRORA.Severity;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>
    /// Put on a managed client's endpoint (BehaviorReplacer): replaces the data contract serializer of each
    /// operation with protobuf-net's, as the services do with their ProtoEndpointBehavior, so both ends map
    /// the messages (and enums) the same way. ProtoEndpointBehavior is in protobuf-net 2.x only, while the
    /// message types' parts build on 3.x: it is taken from the protobuf-net the program loads, and when that
    /// one has none the serializer stays as it is (traced).
    /// </summary>
    public class ProtoBufBehaviourReplacer : IEndpointBehavior
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProtoBufBehaviourReplacer");
        private const string ProtoEndpointBehaviorTypeName = "ProtoBuf.ServiceModel.ProtoEndpointBehavior, protobuf-net";

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            Type type = Type.GetType(ProtoEndpointBehaviorTypeName);
            if (type == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ApplyClientBehavior: {0} not found; {1} keeps its serializer",
                    ProtoEndpointBehaviorTypeName, endpoint.Address);
                return;
            }
            ((IEndpointBehavior)Activator.CreateInstance(type)).ApplyClientBehavior(endpoint, clientRuntime);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
