/*
 * Console command that lists PRIRORA ConMon devices or their components. Execute first narrows the
 * registry's devices by an optional case-insensitive name fragment, then branches on the
 * components switch. Without that switch, the devices are sorted by name with the natural-sort
 * comparer and handed to DevicesPrinter. With it, PrintComponents works per device through four
 * steps: an optional channel number, a parameter-id fragment where "*" means every component, the
 * offline-pending, contractually-valid and unsync'd switches, and finally a header line plus a
 * table from DeviceComponentsPrinter. The verbose switch is passed to whichever printer runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.WelveZo.Device;
using PRIRORA.UtilsLib;

namespace WelveZo.Device.Diagnostics
{
    [Export(typeof(Command))]
    sealed class DevicesCommand : Command
    {
        const string DeviceNameArgument = "device name";
        const string ChannelArgument = "number";
        const string OfflinePendingArgument = "offline pending";
        const string ContractuallyValidArgument = "contractually valid";
        const string UnsyncedArgument = "unsync'd";
        const string VerboseArgument = "verbose";
        const string ComponentsArgument = "components";

        /// <summary>
        /// Passed to SwitchValueArgument as well as compared in PrintComponents, so "-c *" lists
        /// every component without matching on the id.
        /// </summary>
        const string AllComponents = "*";

        public DevicesCommand()
        {
        }

        public override PRIRORA.CmdInterp.CmdBase BuildCmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd("Devices", "Print information about all known devices that implement PRIRORA ConMon Protocol.", Execute,
                    new OptionalArgument(DeviceNameArgument, "Optional device name fragment to filter results by (case insensitive)."),
                    new OptionalArgument(ChannelArgument, "Optional channel number/index to filter by."),
                    new SwitchValueArgument('c', ComponentsArgument, "Print information about components of devices rather than devices themselves by specifying a component ID fragment; use {0} to print all components.", DevicesCommand.AllComponents),
                    new SwitchArgument('o', OfflinePendingArgument, "Filters by device components that have offline pending states."),
                    new SwitchArgument('t', ContractuallyValidArgument, "Filters by device components that are included in the resolved contract."),
                    new SwitchArgument('u', UnsyncedArgument, "Filters by device components for which the state is not sync'd."),
                    new SwitchArgument('v', VerboseArgument, "Print verbose information instead of summaries.")
                    );
            }
        }

        void Execute(UserArgumentValues arguments)
        {
            string nameFilter;

            // AsEnumerable types the variable as IEnumerable so it can later be replaced by the
            // filtered array.
            var devices = DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>().AsEnumerable();

            if (arguments.GetValueForArgument(DeviceNameArgument, out nameFilter))
            {
                devices = (from d in devices
                          where d.Name.ToLower().Contains(nameFilter.ToLower())
                          select d).ToArray();
            }

            string componentFilter;
            if (arguments.GetValueForArgument(ComponentsArgument, out componentFilter))
            {
                DevicesCommand.PrintComponents(devices, arguments, componentFilter);
            }
            else
            {
                // The cast to IComparer<string> selects the OrderBy overload that takes a
                // comparer.
                PRIRORA.WelveZo.Device.Diagnostics.DevicesPrinter.Print(devices.OrderBy(d => d.Name, (IComparer<string>)NaturalSortComparer.Ascending),
                                                  arguments.ArgumentIsPresent(VerboseArgument));
            }
        }

        static void PrintComponents(IEnumerable<PriroraConMonDevice> devices, UserArgumentValues arguments, string componentFilter)
        {
            int channel;
            bool verbose = arguments.ArgumentIsPresent(VerboseArgument);
            // When no channel number is given, hasChannel is false and every component of the
            // device is kept.
            bool hasChannel = arguments.GetInt32ValueForArgument(ChannelArgument, out channel);
            bool offlinePending = arguments.ArgumentIsPresent(OfflinePendingArgument);
            bool contractuallyValid = arguments.ArgumentIsPresent(ContractuallyValidArgument);
            bool unsynced = arguments.ArgumentIsPresent(UnsyncedArgument);

            foreach (var device in devices)
            {
                var devName = ((PriroraConMonDevice)device).Name;
                var components = device.ComponentLookup.ComponentsById;

                IEnumerable<PriroraConMonDeviceComponent> baseSelection;
                if (!hasChannel)
                {
                    baseSelection = components.Values;
                }
                else
                {
                    // Matches on the Channel of each component's dictionary key.
                    baseSelection = from c in components
                                    where c.Key.Channel == channel
                                    select c.Value;
                }

                var matches = baseSelection.ToArray();

                // Any value other than "*" is compared case-insensitively as a substring of the
                // parameter id's text.
                if (componentFilter != AllComponents)
                {
                    matches = (from c in matches
                               where c.Id.ParameterId.ToString().ToLower().Contains(componentFilter.ToLower())
                               select c).ToArray();
                }

                // Reported only when the channel and id selection leaves nothing.
                if (matches.Length == 0)
                {
                    Console.WriteLine("Device \"{0}\" has no components as specified.\n", devName);
                    continue;
                }

                // Each where clause passes everything when its switch is absent. With several
                // switches given, a component must meet all of them.
                var filteredMatches = from c in matches
                                      where !offlinePending || c.HasOfflineRequestedState
                                      where !contractuallyValid || c.IsContractuallyValid
                                      where !unsynced || !c.StateIsSynchronised
                                      select c;

                matches = filteredMatches.ToArray();

                // Devices emptied only by the switch filters are skipped without any message,
                // unlike the case above.
                if (matches.Length == 0)
                {
                    continue;
                }

                // The cast to object lets ?? fall back to the "no context" text when Context is
                // null.
                Console.WriteLine("Components of {0} ({1}):\n", devName, (object)device.Context ?? "no context");
                PRIRORA.WelveZo.Device.Diagnostics.DeviceComponentsPrinter.Print(matches, verbose);
            }
        }
    }
}
