/*
 * Implements OPENRemote: it reads the device name and warns if the browser lists no device with
 * that name. It then gets or opens a connection regardless and prints either a failure line or the
 * connection's state.
 */
namespace DanteDotNet.Diagnostics {
    using System;
    using System.Linq;

    using DanteFacade.Browsing;

    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.Routing;

    internal sealed class OpenRemoteCommand : Command
    {
        public override Cmd Cmd => new Cmd("OPENRemote", "Open a connection to a remote device", CmdCallback, CommonDiagnostics.MandatoryDeviceNameArg);

        private void CmdCallback(UserArgumentValues args)
        {
            args.GetValueForArgument("device name", out string deviceName);

            // The warning does not stop the connection attempt below.
            WarnIfUnknownDevice(deviceName);

            var device = GetOrOpenConnectionToDevice(deviceName);

            // Null means no connection was obtained, so only the failure line is printed.
            if (device == null)
            {
                Console.WriteLine("Failed to open connection to \"{0}\".", deviceName);
                return;
            }

            Console.WriteLine("Connection to \"{0}\" is now in state: {1}.", deviceName, device.State);
        }

        private void WarnIfUnknownDevice(string deviceName)
        {
            // The name match is ordinal and case-sensitive, because string.Equals(string) compares
            // that way.
            if (!Device.GetAllValidDevices().Any(device => device.Name.Equals(deviceName)))
                Console.WriteLine("Warning: device \"{0}\" is unknown to the browser.", deviceName);
        }
    }
}
