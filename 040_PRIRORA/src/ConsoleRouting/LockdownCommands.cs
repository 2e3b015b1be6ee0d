/*
 * Prints the lockdown state of network addresses to the console. ShowAll takes every
 * address-to-token-set entry from the LockdownRegistry singleton, and Show takes a single address.
 * Both build display rows whose domain names are resolved through the injected NetManager. They
 * then hand those rows to Display, which prints a count header and a table with one check-mark
 * column per lockdown token.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.ConsoleRouting.Lockdown;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;
using Console = System.Console;

namespace ConsoleRouting
{
    /// <summary>
    /// Console commands for locked-down devices.
    /// </summary>
    internal sealed class LockdownCommands
    {
        /// <summary>
        /// Used only to map addresses to domain names through its Domains lookup.
        /// </summary>
        private readonly NetManager netManager;

        internal LockdownCommands(NetManager netManager)
        {
            this.netManager = netManager;
        }

        /// <summary>
        /// A locked-down device row for display.
        /// </summary>
        private sealed class DomainDisplayData
        {
            public Address Address { get; set; }
            public DomainName DomainName { get; set; }
            public HashSet<RoutingLockdownToken> Tokens { get; set; }
        }

        /// <summary>
        /// Outputs a summary of the specified entries.
        /// </summary>
        private static void Display(params DomainDisplayData[] domainDisplayDataElements)
        {
            PriroraAssert.Assert(domainDisplayDataElements != null, "domainDisplayDataElements != null");

            // An empty array prints a message instead of a table, so no header with zero records
            // is printed.
            if (domainDisplayDataElements.Length == 0)
            {
                Console.WriteLine("No records to display.");
                return;
            }

            Console.WriteLine($"{domainDisplayDataElements.Length} records:");

            // Columns are the fixed domain and address columns followed by one column per distinct
            // token across all rows, headed by the token's DisplayName. For example, rows A{t1}
            // and B{t1,t2} give the columns domain, address, t1 and t2. Row A is checked only
            // under t1, and row B under both t1 and t2.
            Console.WriteLine
            (
                new Tabulator<DomainDisplayData>
                (
                    Enumerables
                        .Flatten
                        (
                            new[]
                            {
                                new[]
                                {
                                    new ColumnDefinition<DomainDisplayData
                                    >
                                    ("domain",
                                     f => f.DomainName),
                                    new ColumnDefinition<DomainDisplayData>
                                        ("address",
                                         f => f.Address)
                                },
                                domainDisplayDataElements.SelectMany(f => f.Tokens)
                                    .Distinct()
                                    .ToArray()
                                    .Select
                                    (device
                                     => new ColumnDefinition<DomainDisplayData>
                                     (device.DisplayName,
                                      f
                                      => f.Tokens.Contains(device)
                                                .ToCheckMarkString()))
                            }).ToArray()
                ).Tabulate(domainDisplayDataElements, false)
            );
        }

        private DomainDisplayData ToDisplayData(KeyValuePair<Address, HashSet<RoutingLockdownToken>>
                                                    entry)
        {
            // The lookup result is stored as returned, with no null check here, and the registry's
            // set is referenced directly.
            return new DomainDisplayData
                   {
                       Address = entry.Key,
                       DomainName = this.netManager.Domains.Lookup(entry.Key),
                       Tokens = entry.Value

                   };
        }

        /// <summary>
        /// Each registry entry becomes one row, so the table has one row per address the registry
        /// holds.
        /// </summary>
        public void ShowAll() { Display(LockdownRegistry.Instance.AllTokensByAddress.Select(ToDisplayData).ToArray()); }

        public void Show(Address address)
        {
            DomainName domainName = this.netManager.Domains.Lookup(address);

            // An address that does not resolve is reported before the registry is queried.
            if (domainName == null)
            {
                Console.WriteLine($"Error: {address} does not resolve to a domain.");
                return;
            }

            HashSet<RoutingLockdownToken> tokens = LockdownRegistry.Instance.GetLockdownTokens(address);

            // Null from the registry means the address is not locked down. Any non-null set, even
            // an empty one, is shown as a one-row table.
            if (tokens == null)
            {
                Console.WriteLine($"{domainName} is not locked-down.");
            }
            else
            {
                // Display takes params, so this single row arrives as a one-element array.
                Display(new DomainDisplayData
                        {
                            Address = address,
                            DomainName = domainName,
                            Tokens = tokens
                        });
            }
        }
    }
}
