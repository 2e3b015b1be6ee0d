/*
 * Implements OPENRemote, which connects to a named remote device. The callback reads the device
 * name and warns when no browsed device has that name. It then still tries to get an existing
 * connection or open one, and prints either a failure line or the connection's current state. The
 * browser check only informs; it never blocks the attempt.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class OpenRemoteCommand : Command
    {
        public override Cmd Cmd
        {
            get
            {
                var cmd = new Cmd
                        (
                            "OPENRemote",
                            "Open a connection to a remote device",
                            CmdCallback,
                            CommonDiagnostics.MandatoryDeviceNameArg
                        );
                return cmd;
            }
        }

        private void CmdCallback(UserArgumentValues userArgs)
        {
            string deviceName;
            userArgs.GetValueForArgument("device name", out deviceName);

            // Only a warning: the connection attempt below goes ahead even for names the browser
            // has not seen.
            WarnIfUnknownToBrowser(deviceName);

            RoutingDevice d = GetOrOpenConnectionToDevice(deviceName);
            // A null result means no connection could be obtained; only the failure message is
            // printed.
            if (d == null)
            {
                Console.WriteLine("Failed to open connection to \"{0}\".", deviceName);
                return;
            }
            // Prints d.State as it stands when the call returns.
            Console.WriteLine("Connection to \"{0}\" is now in state: {1}.", deviceName, d.State);
        }

        private void WarnIfUnknownToBrowser(string name)
        {
            // string.Equals(string) is ordinal and case-sensitive, so "Stage" and "stage" count as
            // different devices.
            if (!DanteFacade.Browsing.Device.GetAllValidDevices().Any(bd => bd.Name.Equals(name)))
            {
                Console.WriteLine("Warning: device \"{0}\" is unknown to the browser.", name);
            }
        }
    }
}
