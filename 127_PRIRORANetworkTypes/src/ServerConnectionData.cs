/*
 * Connection state for one server endpoint, extending the endpoint base with status, last command,
 * discovery state, model, software and protocol versions and a hide flag. It has three
 * constructors, one of them a field-by-field copy. Two diagnostics are provided: ToString gives a
 * single line, and Show gives an indented console dump that ends with the base data.
 */
using System.Runtime.Serialization;
using ProtoBuf;
using System;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(ServerConnectionData))]
    public class ServerConnectionData : EndpointConnectionData
    {
        public ServerConnectionData(ComponentType type, string name)
            : base(type, name)
        {
            // Starts the software version as empty text rather than null.
            this.InitDefaults();
        }

        /// <summary>
        /// Copies each field declared here after the base constructor has run with the same source;
        /// a null software version in the source becomes empty text.
        /// </summary>
        public ServerConnectionData(ServerConnectionData s) : base(s)
        {
            ServerStatus = s.ServerStatus;
            ServerCommand = s.ServerCommand;
            DiscoveryStatus = s.DiscoveryStatus;
            ServerModel = s.ServerModel;
            ControlSoftwareVersion = s.ControlSoftwareVersion ?? "";
            ConnectionProtocolMajorVer = s.ConnectionProtocolMajorVer;
            ConnectionProtocolMinorVer = s.ConnectionProtocolMinorVer;
            HideFromUser = s.HideFromUser;
        }

        /// <summary>
        /// Leaves ControlSoftwareVersion null, unlike the other two constructors.
        /// </summary>
        public ServerConnectionData()
        {
        }

        private void InitDefaults()
        {
            ControlSoftwareVersion = "";
        }

        [DataMember]
        [ProtoMember(1)]
        public ServerConnectionStatus ServerStatus { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public ServerConnectionCommand ServerCommand { get; set; }

        [ProtoMember(3)]
        [DataMember]
        public ServerDiscoveryStatus DiscoveryStatus { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public Model ServerModel { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public string ControlSoftwareVersion { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public int ConnectionProtocolMajorVer { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public int ConnectionProtocolMinorVer { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public bool HideFromUser { get; set; }

        public override string ToString()
        {
            // Address and EndPointIpAddress come from the base type; the protocol version prints
            // as major.minor, for example 2.1.
            return base.ToString() +
                   string.Format(", Status={0} CMD={1} URI={2} Disc={3} Model={4},",
                                 ServerStatus, ServerCommand,
                                 Address, DiscoveryStatus, ServerModel) +
                   string.Format(" SW={0} ProtoVer={1}.{2} Hide={3} ", ControlSoftwareVersion,
                                 ConnectionProtocolMajorVer, ConnectionProtocolMinorVer, HideFromUser) +
                   "IP=" + EndPointIpAddress;
        }

        /// <summary>
        /// Writes one console line per field declared here, each prefixed with the preamble.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}ServerStatus {1}", preamble, ServerStatus);
            Console.WriteLine("{0}ServerCommand {1}", preamble, ServerCommand);
            Console.WriteLine("{0}DiscoveryStatus {1}", preamble, DiscoveryStatus);
            Console.WriteLine("{0}ServerModel {1}", preamble, ServerModel);
            Console.WriteLine("{0}ControlSoftwareVersion \"{1}\"", preamble, ControlSoftwareVersion);
            Console.WriteLine("{0}ConnectionProtocolMajorVer {1}", preamble, ConnectionProtocolMajorVer);
            Console.WriteLine("{0}ConnectionProtocolMinorVer {1}", preamble, ConnectionProtocolMinorVer);
            Console.WriteLine("{0}HideFromUser {1}", preamble, HideFromUser);
            Console.WriteLine("{0}EndpointConnectionData:", preamble);
            // Adds two spaces in front of the preamble so the base fields print one level deeper
            // than the fields above.
            base.Show("  " + preamble);
        }
    }
}
