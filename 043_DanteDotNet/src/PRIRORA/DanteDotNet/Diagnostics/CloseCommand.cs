/*
 * Handles the CLOSE console command, which looks up an already open device by its name argument
 * and disposes it to close the connection.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    internal sealed class CloseCommand :Command
    {


        public  override Cmd Cmd => new Cmd("CLOSE", "Close an open connection to a device", CloseDevice,
            CommonDiagnostics.MandatoryDeviceNameArg);

        private void CloseDevice(UserArgumentValues arguments)
        {
            var device = GetExistingDeviceFromArg(arguments);

            // A null result means no open device matched the name, so the command ends without
            // closing anything.
            if (device == null)
            {
                return;
            }

            // The name is read before Dispose, so the success message does not touch the device
            // after it has been disposed.
            var deviceName = device.Names.Name;
            device.Dispose();
            System.Console.WriteLine("Successfully closed connection to \"{0}\".", deviceName);
        }
    }
}
