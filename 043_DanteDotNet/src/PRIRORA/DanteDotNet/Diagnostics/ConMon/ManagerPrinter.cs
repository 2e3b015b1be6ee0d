/*
 * Formats a ConMon manager's status as text: a header with its version and maximum network count,
 * then, when both interface lists are non-null, a table of the available interfaces. Everything is
 * built in one StringBuilder and written to the console in a single call.
 */
using System;
using System.Text;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.ConMon;

namespace PRIRORA.DanteDotNet.Diagnostics.ConMon
{
    public static class ManagerPrinter
    {
        public static void PrintManager(ConMonManagerClient managerClient)
        {
            StringBuilder sb = new StringBuilder("Dante ConMon Manager (CMM) ").Append(managerClient.ManagerVersion)
                .Append(" (max networks: ").Append(managerClient.MaxDanteNetworks).Append(")").AppendLine();

            var availableInterfaces = managerClient.AvailableInterfaces;
            var configuredInterfaces = managerClient.ConfiguredInterfaces;
            if (availableInterfaces != null && configuredInterfaces != null)
            {
                sb.AppendLine("Network interfaces:");
                // Usage comes from the interface's position in the configured list: 0 is Primary,
                // 1 is Secondary, and any other result shows null, so configured [eth1, eth0]
                // marks eth1 Primary and eth0 Secondary.
                sb.Append(new Tabulator<DanteFacade.ConMon.ManagerInterface>(
                    new ColumnDefinition<DanteFacade.ConMon.ManagerInterface>("interface name", m => m.Name),
                    new ColumnDefinition<DanteFacade.ConMon.ManagerInterface>("index", m => m.Index),
                    new ColumnDefinition<DanteFacade.ConMon.ManagerInterface>("usage", m => configuredInterfaces.IndexOf(m) switch
                    {
                        0 => PRIRORA.DanteDotNet.Network.NetworkId.Primary,
                        1 => PRIRORA.DanteDotNet.Network.NetworkId.Secondary,
                        _ => null
                    })).Tabulate(availableInterfaces));
            }

            Console.WriteLine(sb);
        }
    }
}
