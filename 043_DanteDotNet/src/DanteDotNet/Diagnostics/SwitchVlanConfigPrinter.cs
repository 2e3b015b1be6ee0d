/*
 * Prints, for each routing device, the switch VLAN configurations its handler reports as
 * supported. Each configuration is shown as a table row with its name, ID and hexadecimal port
 * masks, plus marks for whether it is the current configuration and whether it is the one set to
 * apply on reboot. Rows are built per device by VlanConfigRow.FromDevice and rendered by one
 * static table layout that all devices share. A null list gets a "none available" message instead
 * of a table.
 */
namespace DanteDotNet.Diagnostics {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DanteFacade.ConMon;

    using PRIRORA.CmdInterp.OutputFormatting;
    using PRIRORA.DanteDotNet.Routing;
    using PRIRORA.UtilsLib;

    internal static class SwitchVlanConfigPrinter
    {
        /// <summary>
        /// Port masks are formatted as uppercase hexadecimal, so 255 becomes "FF", and joined with
        /// a single space by AsString.
        /// </summary>
        private static readonly Tabulator<VlanConfigRow> configTable = new Tabulator<VlanConfigRow>(new[]{new ColumnDefinition<VlanConfigRow>("name", viewer => viewer.Config.Name), new ColumnDefinition<VlanConfigRow>("ID", viewer => viewer.Config.Id), new ColumnDefinition<VlanConfigRow>("current", viewer => viewer.IsCurrent.ToCheckMarkString()), new ColumnDefinition<VlanConfigRow>("on reboot", viewer => viewer.IsOnReboot.ToCheckMarkString()), new ColumnDefinition<VlanConfigRow>("port masks", viewer => viewer.Config.VlanPortMasks.Select(mask => mask.ToString("X")).AsString(false, false, " ")) });

        public static void SplitFunction(IEnumerable<RoutingDevice> devices, bool tableOption)
        {
            // Each device is paired with its rows up front, so the null check below can tell "no
            // list" apart from a list.
            foreach (var entry in devices.Select(device => new
            {
                device,
                configs = VlanConfigRow.FromDevice(device)
            }))
            {
                // Only null triggers this message. An empty array still prints the heading and an
                // empty table.
                if (entry.configs == null) Console.WriteLine("No switch VLAN configurations available for {0}.", entry.device);
                else
                {
                    Console.WriteLine("Switch VLAN configuration for {0}:", entry.device);
                    Console.WriteLine(configTable.Tabulate(entry.configs, tableOption));
                }
            }
        }

        /// <summary>
        /// Holds one supported configuration together with the two flags computed for it. The
        /// private constructor means rows are only created through FromDevice.
        /// </summary>
        private class VlanConfigRow
        {
            private SwitchVlanConfig config;

            private bool isCurrent;

            private bool isOnReboot;

            private VlanConfigRow(SwitchVlanConfig config, bool isCurrent, bool isOnReboot)
            {
                Config = config;
                IsCurrent = isCurrent;
                IsOnReboot = isOnReboot;
            }

            public static VlanConfigRow[] FromDevice(RoutingDevice device)
            {
                var handler = device.SwitchVlanConfigHandler;
                var supportedConfigs = handler.SupportedSwitchVlanConfigs;

                // A null supported list is passed on as null so the caller prints its "none
                // available" line.
                if (supportedConfigs == null) return null;

                // The flags come from Equals against the handler's current and on-reboot
                // configurations. One row can therefore show both marks when the same
                // configuration is both current and set for reboot.
                return supportedConfigs.Select(config => new VlanConfigRow(config, config.Equals(handler.CurrentSwitchVlanConfig), config.Equals(handler.SwitchVlanConfigOnReboot))).ToArray();
            }

            public SwitchVlanConfig Config
            {
                get => config;

                private set => config = value;
            }

            public bool IsCurrent
            {
                get => isCurrent;

                private set => isCurrent = value;
            }

            public bool IsOnReboot
            {
                get => isOnReboot;

                private set => isOnReboot = value;
            }
        }
    }
}
