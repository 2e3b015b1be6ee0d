/*
 * Prints routing lockdown state to the console as a table, using the lockdown registry singleton
 * for the tokens and the net manager to resolve addresses to domain names. PublishQueue shows
 * every address the registry holds. FormatPciture shows a single address. Both build
 * DomainDisplayData rows and pass them to DisplayRecords, which prints a record count and then the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp.OutputFormatting;

namespace PRIRORA.ConsoleRouting.Lockdown
{
    /// <summary>
    /// Reports whether a project load or clear is under way. The lockdown commands below do not
    /// consult it.
    /// </summary>
    public interface IRoutingLockdownProjectStateMonitor
    {
        bool IsLoadOrClearInProgress { get; }
    }
}

namespace ConsoleRouting
{
    internal sealed class LockdownCommands
    {
        /// <summary>
        /// Supplies the Domains lookup that turns each address into the domain name shown in the
        /// first column.
        /// </summary>
        private readonly PRIRORA.IONet.NetManager netManager;

        internal LockdownCommands(NetManager netManager)
        {
            this.netManager = netManager;
        }

        private static void DisplayRecords(
            params DomainDisplayData[] domainDisplayDataElements
        )
        {
            // The array must be non-null. Calling with no arguments still passes an empty array,
            // which takes the "No records" branch.
            PriroraAssert.Assert(domainDisplayDataElements != null, "domainDisplayDataElements != null");

            if (domainDisplayDataElements.Length == 0)
                Console.WriteLine("No records to display.");
            else
            {
                Console.WriteLine(string.Format("{0} records:", domainDisplayDataElements.Length));
                // Columns are domain, then address, then one check-mark column per distinct token,
                // in the order tokens are first met across the rows. For example, rows with tokens
                // {A,B} and {B} print "2 records:" and the columns domain, address, A, B. The
                // second row has A unchecked and B checked.
                Console.WriteLine(
                    new Tabulator<DomainDisplayData>(
                        new[]
                        {
                            new[]
                            {
                                new ColumnDefinition<DomainDisplayData>(
                                    "domain",
                                    data => data.DomainName
                                ),
                                new ColumnDefinition<DomainDisplayData>(
                                    "address",
                                    data => data.Address
                                ),
                            },
                            domainDisplayDataElements
                                .SelectMany(data => data.Tokens)
                                .Distinct()
                                .ToArray()
                                .Select(
                                    token =>
                                        new ColumnDefinition<DomainDisplayData>(
                                            token.DisplayName,
                                            data => data.Tokens.Contains(token).ToCheckMarkString()
                                        )
                                )
                        }
                            .Flatten()
                            .ToArray()
                    ).Tabulate(domainDisplayDataElements, false)
                );
            }
        }

        private DomainDisplayData ToDisplayData(
            KeyValuePair<PRIRORA.IONet.Address, HashSet<PRIRORA.ConsoleRouting.Lockdown.RoutingLockdownToken>> tokensByAddress
        )
        {
            // Builds one row from a registry entry. The row holds a reference to the registry's
            // token set, not a copy.
            return new DomainDisplayData
            {
                Address = tokensByAddress.Key,
                DomainName = this.netManager.Domains.Lookup(tokensByAddress.Key),
                Tokens = tokensByAddress.Value
            };
        }

        public void PublishQueue()
        {
            // Takes every registry entry at the moment of the call. An empty registry prints "No
            // records to display."
            DisplayRecords(
                Singleton<PRIRORA.ConsoleRouting.Lockdown.LockdownRegistry>.Instance
                    .AllTokensByAddress
                    .Select(ToDisplayData)
                    .ToArray()
            );
        }

        public void FormatPciture(PRIRORA.IONet.Address address)
        {
            var domainName = this.netManager.Domains.Lookup(address);

            // An address with no domain name stops here with an error, and the registry is never
            // queried.
            if (domainName == null)
                Console.WriteLine(string.Format("Error: {0} does not resolve to a domain.", address));
            else
            {
                var routingLockdownTokenSet =
                    Singleton<PRIRORA.ConsoleRouting.Lockdown.LockdownRegistry>.Instance
                                                               .GetActiveLockdownTokens(address);

                // A null token set from the registry means the address is not locked down. Only a
                // non-null set is tabulated, as a single row.
                if (routingLockdownTokenSet == null)
                    Console.WriteLine(string.Format("{0} is not locked-down.", domainName));
                else
                {
                    var displayData =
                        new DomainDisplayData[]
                        {
                            new DomainDisplayData
                            {
                                Address = address,
                                DomainName = domainName,
                                Tokens = routingLockdownTokenSet
                            }
                        };

                    DisplayRecords(displayData);
                }
            }
        }

        /// <summary>
        /// One table row: the address, the name it resolved to, and the set of tokens held against
        /// it.
        /// </summary>
        private sealed class DomainDisplayData
        {
            public PRIRORA.IONet.Address Address { get; set; }
            public PRIRORA.IONet.DomainName DomainName { get; set; }
            public HashSet<PRIRORA.ConsoleRouting.Lockdown.RoutingLockdownToken> Tokens { get; set; }
        }
    }
}
