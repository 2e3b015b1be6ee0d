/*
 * Reply data for a server subscription: the client ID, the server's connection status, a message,
 * and the server's MAC address and machine name. It offers a one-line ToString and a console dump.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [KnownType(typeof(ServerSubscriptionReplyArgs))]
    [DataContract]
    [ProtoContract]
    public class ServerSubscriptionReplyArgs
    {
        /// <summary>
        /// ClientId starts at -1 and ServerMessage as empty text; the MAC address and machine name
        /// stay null until set.
        /// </summary>
        public ServerSubscriptionReplyArgs()
        {
            ServerMessage = "";
            ClientId = -1;
        }

        [ProtoMember(1)]
        [DataMember]
        public int ClientId { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public ServerConnectionStatus ServerStatus { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public string ServerMessage { get; set; }

        [ProtoMember(4)]
        [DataMember]
        public string ServerMacAddress { get; set; }

        [ProtoMember(5)]
        [DataMember]
        public string ServerMachineName { get; set; }

        public override string ToString()
        {
            return string.Format("ID:{0} Status:{1} Server:{2} Message='{3}'", ClientId, ServerStatus, ServerMachineName, ServerMessage);
        }

        /// <summary>
        /// Writes one console line per field, each prefixed with the preamble; null fields print as
        /// empty text.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Client ID {1}", preamble, ClientId);
            Console.WriteLine("{0}Server Status {1}", preamble, ServerStatus);
            Console.WriteLine("{0}Server Message {1}", preamble, ServerMessage);
            Console.WriteLine("{0}Server MAC Address {1}", preamble, ServerMacAddress);
            Console.WriteLine("{0}Server Machine Name {1}", preamble, ServerMachineName);
        }
    }
}
