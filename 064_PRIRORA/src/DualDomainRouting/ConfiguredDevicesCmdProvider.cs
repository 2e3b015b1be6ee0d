/*
 * Supplies a "Devices" command with a -v/verbose switch that prints the configured Dante device
 * drivers, either as a summary or verbosely.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Diagnostics;

namespace DualDomainRouting
{
    internal sealed class ConfiguredDevicesCmdProvider
    {
        public ConfiguredDevicesCmdProvider() { }

        public CmdBase DevicesCmd
        {
            // A new Cmd object is built on every read of this property.
            get { return new Cmd("Devices", "List configured devices.", ListDevices,
                                 new SwitchArgument('v', VerboseArgumentName,
                                                     "Display verbose information rather than a summary.")); }
        }
        private void ListDevices(UserArgumentValues argumentValues)
        {
            HashSet<DanteDeviceDriver> devices = ConfiguredDevicesReporter.ConfiguredDevices;

            // An empty set prints a fixed message and skips the printer entirely.
            if (devices.Count == 0)
            {
                Console.WriteLine("No DDR devices configured.");

                return;
            }

            // Verbose output is chosen only by whether the switch was given.
            DanteDeviceDriversPrinter.Print(devices, argumentValues.ArgumentIsPresent(VerboseArgumentName));
        }

        private const string VerboseArgumentName = "verbose";
    }
}
