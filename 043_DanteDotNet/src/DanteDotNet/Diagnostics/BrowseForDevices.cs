/*
 * Lists devices known to the Dante browser as a console command, narrowed by optional name,
 * device-ID, Dante-enabled and invalidation options. ListDevices picks either the valid or the
 * invalidated set, stacks lazy LINQ filters on it, then sorts by name and passes an array to
 * DevicesPrinter. NameFilter and DeviceIdFilter each hold the lowercased search text that their
 * Matches method compares against. Selectors supplies shared delegates for the Dante-enabled test
 * and the sort key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class BrowseForDevices : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        #region Private & constants
        private const string NameArg = "name";
		private const string DeviceIdArg = "deviceId";
		private const string AllArg = "all";
		private const string VerboseArg = "verbose";
		private const string InvalidatedArg = "invalidated";
		#endregion

		#region Constructor
		public BrowseForDevices()
        {
        }
        #endregion

        /// <summary>
        /// Each read of this property builds a new Cmd. The name filter is positional, while the ID
        /// filter and the three flags are switches (-d, -a, -v, -i).
        /// </summary>
        public override Cmd Cmd => new Cmd("Devices", "Print information about devices discovered on the Dante network", ListDevices,
                                            new OptionalArgument(NameArg, "Partial or whole device name to filter by (case insensitive).", Array.Empty<object>()),
                                            new SwitchValueArgument('d', DeviceIdArg, "Partial or whole device ID to filter by (case insensitive on hex characters).", Array.Empty<object>()),
                                            new SwitchArgument('a', AllArg, "All devices (not just Dante-enabled).", Array.Empty<object>()),
											new SwitchArgument('v', VerboseArg, "Display verbose information about devices.", Array.Empty<object>()),
                                            new SwitchArgument('i', InvalidatedArg, "Invalidated devices, i.e. once valid but since reported missing by the browser.", Array.Empty<object>()));
        #region Private methods

        private void ListDevices(UserArgumentValues args)
        {
            IEnumerable<Device> source;
            // The -i switch swaps the source set rather than filtering it, so valid and
            // invalidated devices are never listed together.
            if (args.ArgumentIsPresent(InvalidatedArg))
            {
                Console.WriteLine("Filtering by invalidation status.");
                source = Device.GetAllInvalidatedDevices();
            }
            else
            {
                source = Device.GetAllValidDevices();
            }

            
            // Where is lazy, so the filters below run only when ToArray enumerates the sequence,
            // and a device must pass every stacked filter. For example, "mix" matches a device
            // named "Mixer-01" because both sides are lowercased.
            if (args.GetValueForArgument(NameArg, out string text))
            {
                NameFilter nameFilter = new NameFilter();
                nameFilter.text = text.ToLower();
                Console.WriteLine("Filtering by device name \"{0}\".", nameFilter.text);
                source = source.Where(nameFilter.Matches);
            }
            if (args.GetValueForArgument(DeviceIdArg, out string text2))
            {
                DeviceIdFilter idFilter = new DeviceIdFilter();
                idFilter.text = text2.ToLower();
                Console.WriteLine("Filtering by partial device ID \"{0}\".", idFilter.text);
                source = source.Where(idFilter.Matches);
            }
            // Without -a, only devices whose IsDanteEnabled is true remain. This test runs after
            // the name and ID filters.
            if (!args.ArgumentIsPresent(AllArg))
            {
                source = source.Where<Device>(Selectors.Instance.IsDanteEnabled);
            }
            bool verbose = args.ArgumentIsPresent(VerboseArg);
            // Sorting and materialising happen here, once, so the printer receives a fixed array
            // ordered by device name.
            DevicesPrinter.PrintDevices(source.OrderBy<Device, string>(Selectors.Instance.GetName, NaturalSortComparer.Ascending).ToArray<Device>(), verbose);
        }
		#endregion

		private sealed class NameFilter
		{
			public string text;

			internal bool Matches(Device device)
			{
				return device.Name.ToLower().Contains(text);
			}
		}

		private sealed class DeviceIdFilter
		{
			public string text;

			internal bool Matches(Device device)
			{
				// A device with no ID yields null here and is dropped, so a -d filter never
				// matches it.
				DeviceId deviceId = device.SafelyGetDeviceId();
				return deviceId != null && deviceId.ToString().ToLower().Contains(text);
			}
		}

		[Serializable]
		private sealed class Selectors
		{
			public static readonly Selectors Instance = new Selectors();

			internal bool IsDanteEnabled(Device device)
			{
				return device.IsDanteEnabled;
			}

			internal string GetName(Device device)
			{
				return device.Name;
			}
		}

	}
}
