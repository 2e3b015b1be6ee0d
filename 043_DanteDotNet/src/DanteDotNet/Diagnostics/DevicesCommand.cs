/*
 * Implements the "Devices" console command, which reports on every routing device that has an open
 * connection. Execute calls GetDevices, which takes the device list, applies the optional name
 * filter and sorts it, and then hands that same array to a printer for each report switch present.
 * The verbose flag goes to every printer, while zero goes only to the stale and change reports. If
 * no report switch is given, a single device summary is printed instead.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DevicesCommand : Command
    {
        /// <summary>
        /// Optional positional value; GetDevices matches it as a case-insensitive substring of a
        /// device's names.
        /// </summary>
        private static readonly Argument nameArgument = new OptionalArgument("name", "Partial name filter.");

        /// <summary>
        /// Each switch below is tested in Execute by its Name through ArgumentIsPresent, so
        /// renaming a long name changes which flag Execute sees.
        /// </summary>
        private static readonly Argument txArgument = new SwitchArgument('t', "TX",
            "Print information about the device's TX channels.");

        private static readonly Argument rxArgument = new SwitchArgument('r', "RX",
            "Print information about the device's RX channels.");

        private static readonly Argument connectionsArgument = new SwitchArgument('c', "connections",
            "Print information about the device's network connections to the local host and its adapters.");

        private static readonly Argument sampleRateArgument = new SwitchArgument('s', "samplerate",
            "Print information about each device's sample rate status.");

        private static readonly Argument manufacturerArgument = new SwitchArgument('m', "manf",
            "Print information about each device's manufacturer versions status.");

        private static readonly Argument vlanArgument = new SwitchArgument('l', "vlan",
            "Print information about each device's switch VLAN configuration.");

        private static readonly Argument verboseArgument = new SwitchArgument('v', "verbose",
            "Print verbose information instead of summaries.");

        private static readonly Argument queryArgument = new SwitchArgument('q', "query",
            "Print Query-Status information for each device.");

        private static readonly Argument staleArgument = new SwitchArgument('a', "stale",
            "Print mark stale information for each device.");

        private static readonly Argument changeArgument = new SwitchArgument('h', "change",
            "Print change flag information for each device.");

        private static readonly Argument preferredArgument = new SwitchArgument('p', "preferred",
            "Preferred Master setting for each device.");

        private static readonly Argument syncExtArgument = new SwitchArgument('e', "syncext",
            "Sync To External setting for each device.");

        /// <summary>
        /// Zero has no report of its own; given alone, nothing sets printed and the plain summary
        /// is shown.
        /// </summary>
        private static readonly Argument zeroArgument = new SwitchArgument('z', "zero",
            "Zero (reset) specified information for each device.");

        /// <summary>
        /// A new Cmd is built each time this property is read, wrapping the shared static argument
        /// objects.
        /// </summary>
        public override Cmd Cmd => new Cmd("Devices", "Print information about all devices to which connections have been opened.", Execute, new[]
        {
            nameArgument, txArgument, rxArgument, connectionsArgument, sampleRateArgument, manufacturerArgument, vlanArgument, verboseArgument, queryArgument, staleArgument, changeArgument, preferredArgument,
            syncExtArgument, zeroArgument
        });

        private void Execute(UserArgumentValues arguments)
        {
            // An empty array, whether from no devices at all or from a filter that matches none,
            // stops here before any header is printed.
            var devices = GetDevices(arguments);
            if (devices.Length == 0)
            {
                Console.WriteLine("No devices.");
                return;
            }

            Console.WriteLine("Number of devices: " + devices.Length);
            Console.WriteLine();

            // Set by every report branch below. Several switches can be combined and all of them
            // run, always in this fixed order and not in the order they were typed.
            var printed = false;
            var verbose = arguments.ArgumentIsPresent(verboseArgument.Name);
            var zero = arguments.ArgumentIsPresent(zeroArgument.Name);

            if (arguments.ArgumentIsPresent(txArgument.Name))
            {
                TxChannelsPrinter.Print(devices, verbose);
                printed = true;
            }

            if (arguments.ArgumentIsPresent(rxArgument.Name))
            {
                RxChannelsPrinter.Print(devices, verbose);
                printed = true;
            }

            if (arguments.ArgumentIsPresent(connectionsArgument.Name))
            {
                DeviceConnectionsPrinter.Print(devices, verbose);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(sampleRateArgument.Name))
            {
                SampleRatesPrinter.ConnectDevice(devices, verbose);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(manufacturerArgument.Name))
            {
                ManufacturerVersionsPrinter.ExtractDrive(devices, verbose);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(vlanArgument.Name))
            {
                SwitchVlanConfigPrinter.SplitFunction(devices, verbose);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(queryArgument.Name))
            {
                StatusHandlersPrinter.SplitFunction(devices, verbose);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(staleArgument.Name))
            {
                RoutingDiagnostics.PrintStatistics(devices, verbose, zero);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(changeArgument.Name))
            {
                ChangeFlagCountsPrinter.SplitFunction(devices, verbose, zero);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(preferredArgument.Name))
            {
                PreferredMasterPrinter.Print(devices, verbose);
                printed = true;
            }
            
            if (arguments.ArgumentIsPresent(syncExtArgument.Name))
            {
                ExternalClockSyncPrinter.SplitFunction(devices, verbose);
                printed = true;
            }
            
            // The summary is only a fallback: "-v" alone prints a verbose summary, while "-t -r"
            // prints TX then RX tables and no summary.
            if (printed)
            {
                return;
            }
            
            DeviceSummaryPrinter.Print(devices, verbose);
        }

        /// <summary>
        /// Public and static, so other commands can reuse the same filtering and ordering without
        /// building a DevicesCommand.
        /// </summary>
        public static RoutingDevice[] GetDevices(UserArgumentValues arguments)
        {
            // AsEnumerable lets the optional Where chain on lazily; nothing is evaluated until
            // ToArray below.
            var devices = RoutingDevice.GetAllRoutingDevices().AsEnumerable();

            String filter;
            // The filter matches when it appears in either Name or ActualName, compared ordinally
            // ignoring case, so "AMP" matches a device named "amp-2".
            if (arguments.GetValueForArgument(nameArgument.Name, out filter))
            {
                devices = devices.Where(device =>
                    device.Names.Name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    device.Names.ActualName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            // Sorts on Names.ToString() with NaturalSortComparer.Ascending. ToArray fixes the
            // result, so the count printed in Execute matches exactly what each printer receives.
            return devices.OrderBy(device => device.Names.ToString(), NaturalSortComparer.Ascending).ToArray();
        }
    }
}
