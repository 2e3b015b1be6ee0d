/*
 * Diagnostic "Devices" command, exported as an IDeviceCommand. It lists the Dante device drivers
 * hosted by the shared host, optionally filtered by a name fragment, and prints them as a summary
 * or in verbose form.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Diagnostics;

namespace DraneNo.IODevice
{
    [Export(typeof(IDeviceCommand))]
#pragma warning disable 612
    internal sealed class ConnectionTypePaneEditor : IDeviceCommand
#pragma warning restore 612
    {
        public ConnectionTypePaneEditor()
        {
        }

        public CmdBase BuildCmd()
        {
            return new Cmd("Devices", "Print information about Dante IO device drivers.", Execute,
                new OptionalArgument(nameArgument,
                    "Optional device name fragment to filter results by (case insensitive).",
                    Array.Empty<object>()),
                new SwitchArgument('v', verboseArgument,
                    "Display verbose information about Dante IO devices instead of a basic summary.",
                    Array.Empty<object>()));
        }

        private void Execute(UserArgumentValues args)
        {
            // Only hosted devices that are DanteDeviceDrivers are listed; others are skipped by
            // OfType.
            var devices = from device in DanteDevicesHost.Instance.HostedDevices.OfType<DanteDeviceDriver>()
                          select device;

            if (args.GetValueForArgument(nameArgument, out string name))
            {
                // Both sides are lowercased, so the fragment "amp" matches a device named
                // "StageAmp2".
                var lcName = name.ToLower();
                devices = from device in devices
                          where device.Name.ToLower().Contains(lcName)
                          select device;
            }

            // The query is materialised once so the empty check and the printer see the same
            // snapshot of hosted devices.
            var matches = devices.ToArray();
            if (matches.Length == 0)
            {
                Console.WriteLine("No devices found.");
                return;
            }


            // The presence of the -v switch alone chooses verbose output.
            DanteDeviceDriversPrinter.Print(matches, args.ArgumentIsPresent(verboseArgument));
        }
        private const string nameArgument = "name";
        private const string verboseArgument = "verbose";
    }
}
