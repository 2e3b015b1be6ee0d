using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A client's request to the assigner service (connect, disconnect, ping, subscribe or a new
    /// surface id); the service answers with ServerSubscriptionReplyArgs.
    /// </summary>
    [KnownType(typeof(ClientSubscriptionRequestArgs))]
    [DataContract]
    [ProtoContract]
    public class ClientSubscriptionRequestArgs
    {
        [ProtoMember(1)]
        [DataMember]
        public ServerConnectionCommand Command { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public ServerLocation ServerLocationFromClient { get; set; }

        [ProtoMember(3)]
        [DataMember]
        public EndpointConnectionData ClientDetails { get; set; }

        public override string ToString()
        {
            return string.Format("Command:{0} ServerLocation:{1} Client:{2}", Command, ServerLocationFromClient, ClientDetails);
        }
    }
}
