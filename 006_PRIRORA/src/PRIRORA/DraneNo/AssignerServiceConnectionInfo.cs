/*
 * Records one connection to an assigner service. The server location and client endpoint data are
 * fixed at construction, while status and message are set later. The service's MAC address and
 * machine name live in a serializable details object. Show prints everything to the console and
 * indents each nested section by two more spaces.
 */
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DraneNo
{
    /// <summary>
    /// Only the properties marked DataMember are serialized; the private fields behind them are not
    /// marked.
    /// </summary>
    [DataContract]
    public class AssignerServiceDetails
    {
        private string mEndpointMacAddress;
        private string mEndpointMachineName;

        /// <summary>
        /// Both values start as null until set through the properties or by deserialization.
        /// </summary>
        public AssignerServiceDetails()
        {
        }

        [DataMember]
        public string EndpointMacAddress
        {
            get => mEndpointMacAddress;
            set => mEndpointMacAddress = value;
        }

        [DataMember]
        public string EndpointMachineName
        {
            get => mEndpointMachineName;
            set => mEndpointMachineName = value;
        }

        public void Show(string preamble)
        {
            Console.WriteLine("{0}EndpointMacAddress {1}", preamble, EndpointMacAddress);
            Console.WriteLine("{0}EndpointMachineName {1}", preamble, EndpointMachineName);
        }
    }

    public class ServiceConnectionInfo
    {
        private readonly ServerLocation mServerLocation;
        private ServerConnectionStatus mServerStatus;
        private string mServerMessage;
        private readonly AssignerServiceDetails mServiceDetails;

        private readonly EndpointConnectionData mClientDetails;

        public ServiceConnectionInfo(EndpointConnectionData clientDetails, ServerLocation serverLocation)
        {
            // The details object always starts empty and cannot be replaced. Callers fill it in
            // through its setters via ServerDetails.
            mServiceDetails = new AssignerServiceDetails();
            mClientDetails = clientDetails;
            mServerLocation = serverLocation;
        }

        public ServerLocation ServerLocation => mServerLocation;
        public ServerConnectionStatus ServerStatus
        {
            get => mServerStatus;
            set => mServerStatus = value;
        }

        public string ServerMessage
        {
            get => mServerMessage;
            set => mServerMessage = value;
        }

        public AssignerServiceDetails ServerDetails => mServiceDetails;

        public EndpointConnectionData ClientDetails => mClientDetails;

        public void Show(string preamble)
        {
            Console.WriteLine("{0}Server location {1}", preamble, ServerLocation);
            Console.WriteLine("{0}Server connection status {1}", preamble, ServerStatus);
            Console.WriteLine("{0}Server message \"{1}\"", preamble, ServerMessage);
            Console.WriteLine("{0}Server details:", preamble);
            // Nested output gains two spaces of indent. For example, a preamble of two spaces
            // prints these lines with four.
            ServerDetails.Show(preamble + "  ");
            Console.WriteLine("{0}Client details:", preamble);
            ClientDetails.Show(preamble + "  ");
        }
    }
}
