/*
 * Runs a console command that lists the configured DDR devices. It reads the current device set
 * from ConfiguredDevicesReporter, prints a message and stops when the set is empty, and otherwise
 * passes the set to DanteDeviceDriversPrinter along with a verbose flag taken from the 'v' switch.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DualDomainRouting.Diagnostics;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.IONet;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace DualDomainRouting
{
    internal sealed class ListDdrCmd
    {
        private const string VerboseSwitchCommand = "verbose";

        /// <summary>
        /// A new Cmd is built on each read. Execute checks the switch by the same constant, so the
        /// switch name and the lookup cannot drift apart.
        /// </summary>
        public CmdBase Command => new Cmd("Devices", "List configured devices.", this.Execute,
            new SwitchArgument('v', VerboseSwitchCommand, "Display verbose information rather than a summary."));

        private void Execute(UserArgumentValues userArgumentValues)
        {
            HashSet<DanteDeviceDriver> danteDeviceDrivers = ConfiguredDevicesReporter.ConfiguredDevices;

            if (danteDeviceDrivers.Count == 0)
            {
                Console.WriteLine("No DDR devices configured.");
                return;
            }

            DanteDeviceDriversPrinter.Print(danteDeviceDrivers, userArgumentValues.ArgumentIsPresent(VerboseSwitchCommand));
        }
    }
}
