/*
 * Prints, for each device, a table of the switch VLAN configurations it supports. Each row marks
 * whether that configuration is the current one and whether it applies on reboot.
 * SwitchVlanConfigRow pairs each configuration with these two flags by comparing it with Equals
 * against the handler's current and on-reboot configurations. One static Tabulator defines the
 * columns for every call. A device whose handler reports no configuration list gets a one-line
 * message instead of a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal static class SwitchVlanConfigHandlerCommand
    {

        /// <summary>
        /// Built once and shared by all calls, since the column set does not depend on the device.
        /// </summary>
        private static readonly Tabulator<SwitchVlanConfigRow> configTabulator = new Tabulator<SwitchVlanConfigRow>
        (
            new ColumnDefinition<SwitchVlanConfigRow>("name", d => d.Config.Name),
            new ColumnDefinition<SwitchVlanConfigRow>("ID", d => d.Config.Id),
            new ColumnDefinition<SwitchVlanConfigRow>("current", d => d.IsCurrent.ToCheckMarkString()),
            new ColumnDefinition<SwitchVlanConfigRow>("on reboot", d => d.IsOnReboot.ToCheckMarkString()),
            new ColumnDefinition<SwitchVlanConfigRow>("port masks", d => d.Config.VlanPortMasks.Select(m => m.ToString("X")).AsString(false, false, " "))
        );

        private class SwitchVlanConfigRow
        {
            /// <summary>
            /// The private constructor means rows can only come from FromDevice.
            /// </summary>
            private SwitchVlanConfigRow(SwitchVlanConfig config, bool isCurrent, bool isOnReboot)
            {
                Config = config;
                IsCurrent = isCurrent;
                IsOnReboot = isOnReboot;
            }

            /// <summary>
            /// Returns null when the handler has no configuration list; the caller tests for that
            /// to print its message. An empty array instead yields an empty table.
            /// </summary>
            public static SwitchVlanConfigRow[] FromDevice(RoutingDevice d)
            {
                DeviceSwitchVlanConfigHandler sh = d.SwitchVlanConfigHandler;
                SwitchVlanConfig[] configs = sh.SupportedSwitchVlanConfigs;
                if (configs == null)
                    return null;
                return configs
                        .Select(c => new SwitchVlanConfigRow(c, c.Equals(sh.CurrentSwitchVlanConfig), c.Equals(sh.SwitchVlanConfigOnReboot)))
                        .ToArray()
                    ;
            }

            public SwitchVlanConfig Config { get; private set; }
            public bool IsCurrent { get; private set; }
            public bool IsOnReboot { get; private set; }
        }

        public static void PrintSwitchVlanConfigInformation(IEnumerable<RoutingDevice> devices, bool altChars)
        {
 
            // Select is lazy, so FromDevice runs for each device just as the loop reaches it.
            foreach (var r in devices.Select(d => new { device = d, configs = SwitchVlanConfigRow.FromDevice(d) }))
            {
                // A null list gets a message and skips the table for this device only; later
                // devices are still printed.
                if (r.configs == null)
                {
                    Console.WriteLine("No switch VLAN configurations available for {0}.", r.device);
                    continue;
                }
                Console.WriteLine("Switch VLAN configuration for {0}:", r.device);
                Console.WriteLine(configTabulator.Tabulate(r.configs, altChars));
            }
        }
    }
}
