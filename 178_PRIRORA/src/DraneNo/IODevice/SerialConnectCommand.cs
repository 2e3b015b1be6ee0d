/*
 * Adds a "Connect" command to a serial connection level. It takes the address and port from the
 * switches or falls back to the values stored on the device, drops any open connection, writes the
 * new target to the device, and then connects.
 */
using PRIRORA.CmdInterp;

namespace DraneNo.IODevice
{
    sealed class SerialConnectCommand : SerialConnectionCommand
    {
        /// <summary>
        /// These strings equal the long names of the two switch arguments below, and they are the
        /// keys used to read those switches' values.
        /// </summary>
        public const string serverAddress = "serverAddress";
        public const string serverPort = "serverPort";

        private static readonly SwitchValueArgument serverAddressArgument =
            new SwitchValueArgument('a', "serverAddress", "Address of the Server");

        private static readonly SwitchValueArgument serverPortArgument =
            new SwitchValueArgument('p', "serverPort", "Port of the Server");

        public SerialConnectCommand(IHostsConfigurableSerialConnection device, CmdLevel cmdLevel) :
            base (device)
        {
            cmdLevel.AddCmd(new Cmd("Connect", "Attempt to make a serial connection.", connect, 
                serverAddressArgument, serverPortArgument));
        }

        private void connect(UserArgumentValues userData)
        {
            string address;
            if (!userData.GetValueForArgument(serverAddress, out address))
            {
                address = device.ConnectionAddress;
            }

            string portAsString;
            int port;

            // The port falls back to the device's stored port when the switch is missing or is not
            // an integer, so "-p abc" keeps the current port.
            if (!userData.GetValueForArgument(serverPort, out portAsString) ||
                !int.TryParse(portAsString, out port))
            {
                port = device.ConnectionPort;
            }

            if (device.IsConnected)
            {
                System.Console.WriteLine("Disconnecting from {0}:{1}",
                    device.ConnectionAddress, device.ConnectionPort);
                device.ProcessSescConfigReport.Disconnect(false);
            }

            System.Console.WriteLine("Connecting to {0}:{1}.", address, port);
            // The address and port are stored on the device before connecting, so Status reports
            // the new target.
            device.ConnectionAddress = address;
            device.ConnectionPort = port;
            device.ProcessSescConfigReport.Connect(address, port);
        }
     }
}
