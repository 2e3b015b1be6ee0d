/*
 * Builds the "Devices" console command, which lists the host's Dante device drivers, optionally
 * narrowed by a name fragment, and passes the result to DanteDeviceDriversPrinter. The command is
 * exported as an IDeviceCommand so it is collected with the other device commands.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Diagnostics;

namespace DraneNo.IODevice
{
    [Export(typeof(IDeviceCommand))]
    sealed class DevicesCommand : IDeviceCommand
    {
        private const string deviceNameOption = "name";
        private const string deviceNameDescription =
            "Optional device name fragment to filter results by (case insensitive).";

        private const string verboseOption = "verbose";
        private const string verboseDescription = "Display verbose " +
            "information about Dante IO devices instead of a basic summary.";

        public CmdBase BuildCmd()
        {
            return new Cmd("Devices",
                "Print information about Dante IO device drivers.",
                printDevices,
                new OptionalArgument(
                    deviceNameOption, deviceNameDescription),
                new SwitchArgument(
                    'v', verboseOption, verboseDescription));
        }

        private void printDevices(UserArgumentValues userData)
        {
            // OfType keeps only DanteDeviceDriver entries and skips any other kind of hosted
            // driver. The query is lazy, so the name filter below is folded in before anything is
            // read.
            var devices = DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>();

            string deviceNameArg;
            if (userData.GetValueForArgument(deviceNameOption, out deviceNameArg))
            {
                // Both sides are lowered so the match ignores case: the fragment "MiC" matches a
                // device named "Stage Mic 2".
                string lowerName = deviceNameArg.ToLower();
                devices = devices.Where((ddd) => ddd.Name.ToLower().Contains(lowerName));
            }

            // The query is materialised once, so the emptiness check and the printer see the same
            // set of devices.
            DanteDeviceDriver[] filteredDevices = devices.ToArray();

            if (filteredDevices.Length == 0)
            {
                Console.WriteLine("No devices found.");
            }
            else
            {
                bool verbose = userData.ArgumentIsPresent(verboseOption);
                DanteDeviceDriversPrinter.Print(filteredDevices, verbose);
            }
        }
    }
}
