/*
 * Adds a "STatus" command that prints whether the device allows a serial connection and whether it
 * is connected, and to which address and port. It adds a retry notice when a reconnect is in
 * progress.
 */
using PRIRORA.CmdInterp;

namespace DraneNo.IODevice
{
    sealed class SerialStatusCommand : SerialConnectionCommand
    {
        public SerialStatusCommand(IHostsConfigurableSerialConnection device, CmdLevel cmdLevel) : 
            base (device)
        {
            cmdLevel.AddCmd(new Cmd("STatus", "Show serial connection state.", printNetworkStatus));
        }

        private void printNetworkStatus()
        {
            System.Console.WriteLine(
                "Serial Connection Allowed = {0} ", device.ConnectionAllowedDebugString);
            // The address and port are printed even when not connected, so the stored target is
            // always visible.
            System.Console.WriteLine(
                "Serial Connection Status = {0} ({1}:{2})",
                device.IsConnected ? "Connected" : "Not Connected",
                device.ConnectionAddress, device.ConnectionPort);

            // The retry line is printed only when ProcessSescConfigReport exists, and the null
            // check comes first.
            if (device.ProcessSescConfigReport != null && device.ProcessSescConfigReport.IsClientReconnecting())
            {
                System.Console.WriteLine(
                    "Serial Connection Retry is In Progress");
            }
        }
    }
}
