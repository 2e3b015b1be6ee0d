/*
 * Implements a "Devices" browsing command that lists devices known to the Dante browser as a
 * table. ListDevices takes either valid or invalidated devices as its source. It then stacks
 * optional name, device ID and Dante-enabled filters onto a lazy query, sorts the result by name
 * and hands the array to DevicesPrinter. Every filter that is given must match, and the name and
 * ID filters each print a line naming the text in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;

namespace DanteDotNet.Diagnostics
{
    internal class DevicesCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        const string NameArg = "name";
        const string DeviceIdArg = "deviceId";
        const string AllArg = "all";
        const string VerboseArg = "verbose";
        const string InvalidatedArg = "invalidated";

        public override Cmd Cmd => new Cmd(
            "Devices", "Print information about devices discovered on the Dante network",
            ListDevices,
            new OptionalArgument(NameArg, "Partial or whole device name to filter by (case insensitive)."),
            new SwitchValueArgument('d', DeviceIdArg, "Partial or whole device ID to filter by (case insensitive on hex characters)."),
            new SwitchArgument('a', AllArg, "All devices (not just Dante-enabled)."),
            new SwitchArgument('v', VerboseArg, "Display verbose information about devices."),
            new SwitchArgument('i', InvalidatedArg, "Invalidated devices, i.e. once valid but since reported missing by the browser."));

        /// <summary>
        /// Holds filter text that the caller has already lower-cased. Matches lower-cases the
        /// device name and tests for a substring, so a user value "Amp" becomes "amp" and matches a
        /// device named "STAGE-AMP-1".
        /// </summary>
        private class NameFilter
        {
            public string name;

            internal bool Matches(DanteFacade.Browsing.Device device)
            {
                return device.Name.ToLower().Contains(this.name);
            }
        }

        private class DeviceIdFilter
        {
            public string deviceId;

            /// <summary>
            /// A device whose ID comes back null here never matches the ID filter.
            /// </summary>
            internal bool Matches(DanteFacade.Browsing.Device device)
            {
                DanteFacade.DeviceId id = device.SafelyGetDeviceId();

                return id != null && id.ToString().ToLower().Contains(this.deviceId);
            }
        }

        private void ListDevices(UserArgumentValues args)
        {
            IEnumerable<DanteFacade.Browsing.Device> enumerable;
            if (args.ArgumentIsPresent(InvalidatedArg)) {
                Console.WriteLine("Filtering by invalidation status.");
                enumerable = DanteFacade.Browsing.Device.GetAllInvalidatedDevices();
            } else {
                enumerable = (IEnumerable<DanteFacade.Browsing.Device>)DanteFacade.Browsing.Device.GetAllValidDevices();
            }

            string value;
            if (args.GetValueForArgument(NameArg, out value))
            {
                NameFilter nameFilter = new NameFilter();
                nameFilter.name = value.ToLower();
                Console.WriteLine("Filtering by device name \"{0}\".", nameFilter.name);
                // Where only composes the query. No device is tested until ToArray runs below,
                // after all the filters have been added.
                enumerable = enumerable.Where<DanteFacade.Browsing.Device>(new Func<DanteFacade.Browsing.Device, bool>(nameFilter.Matches));
            }
            string value2;
            if (args.GetValueForArgument(DeviceIdArg, out value2))
            {
                DeviceIdFilter deviceIdFilter = new DeviceIdFilter();
                deviceIdFilter.deviceId = value2.ToLower();
                Console.WriteLine("Filtering by partial device ID \"{0}\".", deviceIdFilter.deviceId);
                enumerable = enumerable.Where<DanteFacade.Browsing.Device>(new Func<DanteFacade.Browsing.Device, bool>(deviceIdFilter.Matches));
            }
            // Unless the all switch is given, only devices with IsDanteEnabled set are kept, and
            // this applies to invalidated devices too.
            if (!args.ArgumentIsPresent(AllArg))
            {
                enumerable = from device in enumerable
                             where device.IsDanteEnabled
                             select device;
            }
            bool verbose = args.ArgumentIsPresent(VerboseArg);
            // Sorting by Name with NaturalSortComparer.Ascending and copying the result into an
            // array gives PrintDevices a fixed count and order.
            PRIRORA.DanteDotNet.Diagnostics.Browsing.DevicesPrinter.PrintDevices(enumerable
                .OrderBy(device => device.Name, NaturalSortComparer.Ascending)
                .ToArray<DanteFacade.Browsing.Device>(), verbose);
        }
    }
}
