/*
 * Adds a "Disconnect" command that closes the device's serial connection when one is open,
 * printing the address and port being left.
 */
using PRIRORA.CmdInterp;

namespace DraneNo.IODevice
{
    sealed class SerialDisconnectCommand : SerialConnectionCommand
    {
        public SerialDisconnectCommand(IHostsConfigurableSerialConnection device,
            CmdLevel cmdLevel)
            : base(device)
        {
            cmdLevel.AddCmd(new Cmd("Disconnect",
                "Attempt to destroy a serial connection.", disconnect));
        }

        /// <summary>
        /// If the device isn't connected, the command prints nothing and makes no call.
        /// </summary>
        private void disconnect()
        {
            if (device.IsConnected)
            {
                System.Console.WriteLine("Disconnecting from {0}:{1}",
                    device.ConnectionAddress, device.ConnectionPort);
                device.ProcessSescConfigReport.Disconnect(false);
            }
        }
    }
}
