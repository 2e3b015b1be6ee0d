/*
 * Console diagnostics command that parses an address argument and adds it to the shared
 * RoutingQueryResult.AddressesToTrace collection. It prints whether the address was added, was
 * already present, or could not be parsed. The constructor wires the static Execute method into a
 * Cmd with one mandatory argument, and the Cmd property exposes that object to whoever registers
 * the command.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.RoutingEngine.ClientServices.Diagnostics
{
    /// <summary>
    /// Command to add an address to the list of addresses that need to be traced.
    /// </summary>
    public class AddRoutingQueryResultTraceFilterAddressCommand : CmdBase
    {
        /// <summary>
        /// The command object.
        /// </summary>
        private readonly Cmd _cmd;

        public AddRoutingQueryResultTraceFilterAddressCommand(string name, string help)
            : base(name, help)
        {
            // The argument name given here must match the "Address" key that Execute reads back.
            // Execute is static, so the command keeps no per-instance state beyond this Cmd.
            this._cmd = new Cmd(Name, Help, Execute,
                new MandatoryArgument("Address", "Add the address to filter by in string format, for example: 141.1.2.[d]1.1"));
        }

        public Cmd Cmd
        {
            get { return _cmd; }
        }

        private static void Execute(UserArgumentValues args)
        {
            string addressString;
            if (!args.GetValueForArgument("Address", out addressString))
            {
                Console.WriteLine("Argument 'Address' not present.");
                return;
            }

            Address newTraceAddress;
            if (Address.TryParse(addressString, out newTraceAddress))
            {
                bool addAdded = false;
                // The check and the add happen during one hold of FilterDataLock, so the
                // collection cannot gain the same address twice from writers that take the same
                // lock. Console output is kept outside the lock.
                lock (RoutingQueryResult.FilterDataLock)
                {
                    if (!RoutingQueryResult.AddressesToTrace.Contains(newTraceAddress))
                    {
                        RoutingQueryResult.AddressesToTrace.Add(newTraceAddress);
                        addAdded = true;
                    }
                }
                if (addAdded)
                    Console.WriteLine("Successfully added {0} to collection RoutingQueryResult.AddressesToTrace.", newTraceAddress);
                else
                    Console.WriteLine("RoutingQueryResult.AddressesToTrace collection already contains {0}.", newTraceAddress);

                return;
            }

            Console.WriteLine("Incorrect format for entered Address '{0}' .", addressString);
        }
    }
}
