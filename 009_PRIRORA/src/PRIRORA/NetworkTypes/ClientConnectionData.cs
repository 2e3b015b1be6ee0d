/*
 * Extends EndpointConnectionData with a client status and command, which are serialized by both
 * protobuf and DataContract. It also holds an unserialized WCF OperationContext that gives access
 * to the client's channel. The copy constructor copies the context reference, so a copy talks over
 * the same channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    [ProtoContract]
    [KnownType(typeof(ClientConnectionData))]
    [DataContract]
    public class ClientConnectionData : EndpointConnectionData
    {
        public ClientConnectionData(ClientConnectionData c ) : base( c )
        {
            // ExecutionContext is copied by reference, so the original and the copy share one
            // OperationContext.
            ClientStatus = c.ClientStatus;
            ClientCommand = c.ClientCommand;
            ExecutionContext = c.ExecutionContext;
        }

        public ClientConnectionData(EndpointConnectionData endpointConnectionData) : base(endpointConnectionData)
        {
        }

        public ClientConnectionData() : base( ComponentType.Main, "Unset" )
        {
        }

        [ProtoMember(1)]
        [DataMember]
        public ClientConnectionStatus ClientStatus { get; set; }


        [ProtoMember(2)]
        [DataMember]
        public ClientConnectionCommand ClientCommand { get; set; }

        public IContextChannel Channel
        {
            get
            {
                // Null when no context was set, as on a deserialized instance, because
                // ExecutionContext is not a data member.
                if ( ExecutionContext != null )
                    return ExecutionContext.Channel;
                return null;
            }
        }

        public bool ChannelOpen
        {
            get
            {
                // False when there is no channel or its state is anything other than Opened, such
                // as Created, Closing or Faulted.
                return Channel != null && Channel.State == CommunicationState.Opened;
            }
        }

        // do not serialize, so messages are sent via the same communication channel.
        public OperationContext ExecutionContext { get; set; }
        /// <summary>
        /// Not serialized, like ExecutionContext.
        /// </summary>
        public int ContactTickCount { get; set; }

        public bool IsLocalFrontPanel
        {
            get
            {
                // Needs both a local endpoint and the NativeFrontPanel type; either one alone
                // gives false.
                return (IsLocal && (EndpointType == ComponentType.NativeFrontPanel));
            }
        }
        #region Overrides of EndpointConnectionData

        public override string ToString()
        {
            return base.ToString() + string.Format(" Status={0} Command={1}", ClientStatus, ClientCommand);
        }

        /// <summary>
        /// Prints the client fields first, then the base fields with the preamble indented by two
        /// more spaces.
        /// </summary>
        public override void Show(string preamble)
        {
            Console.WriteLine("{0}Client Status {1}", preamble, ClientStatus);
            Console.WriteLine("{0}Client Command {1}", preamble, ClientCommand);
            Console.WriteLine("{0}Channel {1}", preamble, Channel);
            Console.WriteLine("{0}Channel Open {1}", preamble, ChannelOpen);
            Console.WriteLine("{0}Execution Context {1}", preamble, ExecutionContext);
            Console.WriteLine("{0}Contact Tick Count {1}", preamble, ContactTickCount);
            Console.WriteLine("{0}EndpointConnectionData:", preamble);
            base.Show(preamble+"  ");
        }
        #endregion
    }
}
