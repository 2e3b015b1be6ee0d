/*
 * Prints either a summary of PRIRORA ConMon devices or a listing of their components, depending on
 * whether the components switch was given a value. Execute first narrows the registry's
 * PriroraConMonDevice instances by an optional case-insensitive name fragment. Without the switch,
 * it passes them to DevicesPrinter sorted by name with NaturalSortComparer.Ascending. With the
 * switch, PrintComponents fills one ComponentFilter from the arguments. For each device it then
 * narrows components by channel, by parameter-id fragment and by the offline, contract and sync
 * switches, and passes the survivors to DeviceComponentsPrinter. The number argument and the o, t
 * and u switches are read only on the component path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Device.Diagnostics;
using PRIRORA.UtilsLib;

namespace WelveZo.Device.Diagnostics
{
    [Export(typeof(Command))]
    internal sealed class DevicesCommand : Command
    {
        /// <summary>
        /// Each Get or ArgumentIsPresent call looks a value up by one of these names, so it must
        /// use the same constant as the matching declaration in BuildCmd.
        /// </summary>
        private const string DeviceNameArgument = "device name";
        private const string NumberArgument = "number";
        private const string OfflinePendingArgument = "offline pending";
        private const string ContractuallyValidArgument = "contractually valid";
        private const string UnsyncedArgument = "unsync'd";
        private const string VerboseArgument = "verbose";
        private const string ComponentsArgument = "components";
        /// <summary>
        /// This value means no parameter-id filtering. PrintComponents compares against it with
        /// plain string equality, so only a lone asterisk has this effect.
        /// </summary>
        private const string AllComponents = "*";

        public DevicesCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("Devices", "Print information about all known devices that implement PRIRORA ConMon Protocol.", Execute
                    , new OptionalArgument(DeviceNameArgument, "Optional device name fragment to filter results by (case insensitive).")
                    , new OptionalArgument(NumberArgument, "Optional channel number/index to filter by.")
                    , new SwitchValueArgument('c', ComponentsArgument, "Print information about components of devices rather than devices themselves by specifying a component ID fragment; use {0} to print all components.", AllComponents)
                    , new SwitchArgument('o', OfflinePendingArgument, "Filters by device components that have offline pending states.")
                    , new SwitchArgument('t', ContractuallyValidArgument, "Filters by device components that are included in the resolved contract.")
                    , new SwitchArgument('u', UnsyncedArgument, "Filters by device components for which the state is not sync'd.")
                    , new SwitchArgument('v', VerboseArgument, "Print verbose information instead of summaries."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            DeviceNameFilter nameFilter = new DeviceNameFilter();
            IEnumerable<PriroraConMonDevice> devices = DeviceRegistry
                .Instance.AllDevices.OfType<PriroraConMonDevice>();
            if (args.GetValueForArgument(DeviceNameArgument, out nameFilter.nameFragment))
            {
                // With a fragment, the matches are copied to an array at once; without one, every
                // registry device is kept.
                devices = devices.Where(nameFilter.Matches).ToArray();
            }

            if (args.GetValueForArgument(ComponentsArgument, out string componentFilter))
            {
                DevicesCommand.PrintComponents(devices, args, componentFilter);
            }
            else
            {
                // Only this path sorts. Component listings follow the order in which the registry
                // yields devices.
                DevicesPrinter.Print(devices.OrderBy(delegate(PriroraConMonDevice device)
                    {
                        return device.Name;
                    }, NaturalSortComparer.Ascending), args.ArgumentIsPresent(VerboseArgument));
            }
        }

        private static void PrintComponents(IEnumerable<PriroraConMonDevice> devices, UserArgumentValues args, string componentFilter)
        {
            ComponentFilter filter = new ComponentFilter();
            filter.componentFilter = componentFilter;
            bool verbose = args.ArgumentIsPresent(VerboseArgument);
            // filterByChannel records whether a number was read. When it is false, filter.channel
            // is never consulted.
            bool filterByChannel = args.GetInt32ValueForArgument(NumberArgument, out filter.channel);
            filter.offlinePendingOnly = args.ArgumentIsPresent(OfflinePendingArgument);
            filter.contractuallyValidOnly = args.ArgumentIsPresent(ContractuallyValidArgument);
            filter.unsyncedOnly = args.ArgumentIsPresent(UnsyncedArgument);
            foreach (PriroraConMonDevice priroraConMonDevice in devices)
            {
                string deviceName = priroraConMonDevice.Name;
                Dictionary<ComponentId, PriroraConMonDeviceComponent> componentsById = priroraConMonDevice.ComponentLookup.ComponentsById;
                PriroraConMonDeviceComponent[] array;
                // Without a channel, all of the device's components are taken. With one, only
                // entries whose key Channel equals the number are kept, so number 2 keeps
                // components on Channel 2.
                if (!filterByChannel)
                {
                    IEnumerable<PriroraConMonDeviceComponent> enumerable = componentsById.Values;
                    array = enumerable.ToArray();
                }
                else
                {
                    IEnumerable<PriroraConMonDeviceComponent> enumerable = componentsById
                        .Where(filter.MatchesChannel)
                        .Select(delegate(KeyValuePair<ComponentId, PriroraConMonDeviceComponent> pair)
                        {
                            return pair.Value;
                        });
                    array = enumerable.ToArray();
                }

                if (filter.componentFilter != AllComponents)
                {
                    array = array.Where(filter.MatchesComponentId).ToArray();
                }

                // This message covers only the channel and id filters. If components exist but the
                // o, t or u switches remove all of them, the device is skipped without output.
                if (array.Length == 0)
                {
                    Console.WriteLine("Device \"{0}\" has no components as specified.\n", deviceName);
                }
                else
                {
                    // The three switch filters combine with AND, and each lets a component through
                    // when its switch is off. With -o and -u together, only components that have
                    // an offline requested state and are not synchronised remain.
                    PriroraConMonDeviceComponent[] components = array.Where(filter.PassesOfflineFilter).Where(filter.PassesContractFilter).Where(filter.PassesSyncFilter).ToArray();
                    if (components.Length != 0)
                    {
                        // A null Context is printed as "no context".
                        Console.WriteLine("Components of {0} ({1}):\n", deviceName, priroraConMonDevice.Context ?? "no context");
                        DeviceComponentsPrinter.Print(components, verbose);
                    }
                }
            }
        }

        private sealed class DeviceNameFilter
        {
            public string nameFragment;

            public DeviceNameFilter() { }

            internal bool Matches(PriroraConMonDevice device)
            {
                // Both the fragment and the device name are lowered before Contains, so "AMP"
                // matches "Stage amp 3".
                return device.Name.ToLower().Contains(this.nameFragment.ToLower());
            }
        }

        private sealed class ComponentFilter
        {
            public int channel;
            public string componentFilter;
            public bool offlinePendingOnly;
            public bool contractuallyValidOnly;
            public bool unsyncedOnly;

            public ComponentFilter() { }

            internal bool MatchesChannel(KeyValuePair<ComponentId, PriroraConMonDeviceComponent> pair)
            {
                return (long) pair.Key.Channel == this.channel;
            }

            internal bool MatchesComponentId(PriroraConMonDeviceComponent component)
            {
                // The lowered text of ParameterId is searched for the lowered fragment, so the
                // fragment "AbC" matches any id whose text contains "abc".
                return component.Id.ParameterId.ToString().ToLower().Contains(componentFilter.ToLower());
            }

            internal bool PassesOfflineFilter(PriroraConMonDeviceComponent component)
            {
                return !this.offlinePendingOnly || component.HasOfflineRequestedState;
            }

            internal bool PassesContractFilter(PriroraConMonDeviceComponent component)
            {
                return !this.contractuallyValidOnly || component.IsContractuallyValid;
            }

            internal bool PassesSyncFilter(PriroraConMonDeviceComponent component)
            {
                return !this.unsyncedOnly || !component.StateIsSynchronised;
            }
        }
    }
}
