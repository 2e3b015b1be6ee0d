/*
 * Implements a "Devices" console command that selects routing devices, optionally filtered by a
 * partial name, and prints one report for each switch given. Execute first calls GetDevices and
 * stops with a message when nothing matches. It then runs every requested printer in a fixed
 * order, passing each one the shared verbose flag; two of them also get the zero flag. When no
 * report switch is present, a short summary print runs instead. The argument objects are static
 * and shared by every Cmd built here, and their Name values are the keys looked up in the user's
 * argument values.
 */
using System;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;


namespace DanteDotNet.Diagnostics {

    internal sealed class DevicesCommand : Command {

        public DevicesCommand() {
        }


        /// <summary>
        /// This is the only positional value. GetDevices uses it as a case-insensitive substring
        /// filter on device names.
        /// </summary>
        private static readonly Argument nameArgument =
            new OptionalArgument(
                "name",
                "Partial name filter.");

        private static readonly Argument txArgument =
            new SwitchArgument(
                't',
                "TX",
                "Print information about the device's TX channels.");

        private static readonly Argument rxArgument =
            new SwitchArgument(
                'r',
                "RX",
                "Print information about the device's RX channels.");

        private static readonly Argument connectionsArgument =
            new SwitchArgument(
                'c',
                "connections",
                "Print information about the device's network connections to the local host and its adapters.");

        private static readonly Argument sampleRateArgument =
            new SwitchArgument(
                's',
                "samplerate",
                "Print information about each device's sample rate status.");

        private static readonly Argument manufacturerArgument =
            new SwitchArgument(
                'm',
                "manf",
                "Print information about each device's manufacturer versions status.");

        private static readonly Argument vlanArgument =
            new SwitchArgument(
                'l',
                "vlan",
                "Print information about each device's switch VLAN configuration.");

        private static readonly Argument verboseArgument =
            new SwitchArgument(
                'v',
                "verbose",
                "Print verbose information instead of summaries.");

        private static readonly Argument queryArgument =
            new SwitchArgument(
                'q',
                "query",
                "Print Query-Status information for each device.");

        /// <summary>
        /// Its short letter is 'a', since 's' already belongs to samplerate.
        /// </summary>
        private static readonly Argument staleArgument =
            new SwitchArgument(
                'a',
                "stale",
                "Print mark stale information for each device.");

        /// <summary>
        /// Its short letter is 'h', since 'c' already belongs to connections.
        /// </summary>
        private static readonly Argument changeArgument =
            new SwitchArgument(
                'h',
                "change",
                "Print change flag information for each device.");

        private static readonly Argument preferredMasterArgument =
            new SwitchArgument(
                'p',
                "preferred",
                "Preferred Master setting for each device.");

        private static readonly Argument syncToExternalArgument =
            new SwitchArgument(
                'e',
                "syncext",
                "Sync To External setting for each device.");

        /// <summary>
        /// Only the stale and change reports receive this flag. If it is given with no report
        /// switch, Execute still falls through to the summary print.
        /// </summary>
        private static readonly Argument zeroArgument =
            new SwitchArgument(
                'z',
                "zero",
                "Zero (reset) specified information for each device.");


        /// <summary>
        /// A new Cmd is built on every read of this property. All of them share the same static
        /// argument objects and bind Execute as the handler.
        /// </summary>
        public override Cmd Cmd => new Cmd(
            "Devices",
            "Print information about all devices to which connections have been opened.",
            Execute,
            nameArgument,
            txArgument,
            rxArgument,
            connectionsArgument,
            sampleRateArgument,
            manufacturerArgument,
            vlanArgument,
            verboseArgument,
            queryArgument,
            staleArgument,
            changeArgument,
            preferredMasterArgument,
            syncToExternalArgument,
            zeroArgument);


        /// <summary>
        /// Each report switch is handled on its own, so several can be combined in one call; for
        /// example, -t -r prints TX and then RX. Output order follows the order of the checks in
        /// this method, not the order in which the switches were typed.
        /// </summary>
        private void Execute(
            UserArgumentValues userArgs) {

            // The count line and every report below work on this one sorted snapshot.
            RoutingDevice[] allDevices = GetDevices(userArgs);

            if (allDevices.Length == 0) {
                Console.WriteLine("No devices.");
                return;
            }

            Console.WriteLine("Number of devices: " + allDevices.Length.ToString());
            Console.WriteLine();

            // Records whether any report switch was handled. It stays false when only verbose,
            // zero or nothing is given, and that case selects the fallback print.
            bool argPresent = false;
            bool verbose = userArgs.ArgumentIsPresent(verboseArgument.Name);
            bool zero = userArgs.ArgumentIsPresent(zeroArgument.Name);

            if (userArgs.ArgumentIsPresent(txArgument.Name)) {
                TxChannelsPrinter.Print(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(rxArgument.Name)) {
                RxChannelsPrinter.Print(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(connectionsArgument.Name)) {
                DeviceConnectionsPrinter.Print(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(sampleRateArgument.Name)) {
                StreamOptionsPluginEventArgs.ResolveTreeNode(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(manufacturerArgument.Name)) {
                ManufacturerVersionsPrinter.Print(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(vlanArgument.Name)) {
                DirectoryDictionaryPluginEventArgs.DeleteImage(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(queryArgument.Name)) {
                SymbolStreamPluginEventArgs.DeleteImage(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(staleArgument.Name)) {
                DialogDesignerPluginEventArgs.CopyActivity(allDevices, verbose, zero);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(changeArgument.Name)) {
                NetworkOptionsPluginEventArgs.DeleteImage(allDevices, verbose, zero);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(preferredMasterArgument.Name)) {
                PreferredMasterPrinter.Print(allDevices, verbose);
                argPresent = true;
            }

            if (userArgs.ArgumentIsPresent(syncToExternalArgument.Name)) {
                EditorEditorPluginEventArgs.DeleteImage(allDevices, verbose);
                argPresent = true;
            }

            if (argPresent) {
                return;
            }

            // Fall back to "short" print as default and unrecognized

            BookmarkLayoutPluginEventArgs.CopyActivity(allDevices, verbose);
        }


        /// <summary>
        /// Returns the devices from RoutingDevice.GetAllRoutingDevices, sorted by Names.ToString()
        /// using NaturalSortComparer.Ascending. It is public and static and needs only the parsed
        /// arguments.
        /// </summary>
        public static RoutingDevice[] GetDevices(
            UserArgumentValues userArgs) {

            // A device matches when the text occurs in either Names.Name or Names.ActualName,
            // ignoring case. An empty text matches every device, because IndexOf with an empty
            // string returns 0.
            if (userArgs.GetValueForArgument(nameArgument.Name, out string arg)) {
                return RoutingDevice.GetAllRoutingDevices()
                    .AsEnumerable()
                    .Where(d => d.Names.Name.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0
                                || d.Names.ActualName.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0)
                    .OrderBy(d => d.Names.ToString(), NaturalSortComparer.Ascending)
                    .ToArray();
            }

            // Without a name filter every device is returned, sorted the same way, so output order
            // does not depend on whether a filter was given.
            return RoutingDevice.GetAllRoutingDevices()
                .AsEnumerable()
                .OrderBy(d => d.Names.ToString(), NaturalSortComparer.Ascending)
                .ToArray();
        }
    }
}
