/*
 * Prints, to the console, the source and destination slot assignments found at network terminals,
 * as a base for typed diagnostic commands. GetTerminals collects every terminal that is an
 * endpoint of some connection and narrows the set by an optional host domain and terminal number.
 * CmdCallback, the protected entry point, then pulls the matching assignments from both
 * registries, can keep only one slot, sorts them and hands each non-empty set to its printer. The
 * registries are supplied by the derived class; the printers and the network singleton are used
 * internally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.RoutingEngine.Diagnostics
{
    /// <summary>
    /// Both routable types must be reference types implementing IRoutable; the source side and the
    /// dest side each get their own registry and printer.
    /// </summary>
    public abstract class ShowTerminalSlotsAssignmentsCommandBase<TRoutableSource, TRoutableDest>
        where TRoutableSource : class, IRoutable
        where TRoutableDest : class, IRoutable {
        /// <summary>
        /// These names are public so command definitions can declare arguments under the same names
        /// that CmdCallback and GetTerminals look up.
        /// </summary>
        public const string HostArgumentName = "domainName";
        public const string TerminalNumberArgumentName = "terminalNumber";
        public const string TerminalSlotNumberArgumentName = "terminalSlot";

        private readonly TerminalSlotAssignmentRegistry<TRoutableSource> sourceRegistry;
        private readonly TerminalSlotAssignmentRegistry<TRoutableDest> destRegistry;

        private readonly TerminalSlotAssignmentsPrinter<TRoutableSource> sourcePrinter;
        private readonly TerminalSlotAssignmentsPrinter<TRoutableDest> destPrinter;

        protected ShowTerminalSlotsAssignmentsCommandBase(TerminalSlotAssignmentRegistry<TRoutableSource> sourceAssignmentsRegistry,
                                                          TerminalSlotAssignmentRegistry<TRoutableDest> destAssignmentsRegistry) {
            sourceRegistry = sourceAssignmentsRegistry;
            destRegistry = destAssignmentsRegistry;

            sourcePrinter = new TerminalSlotAssignmentsPrinter<TRoutableSource>();
            destPrinter = new TerminalSlotAssignmentsPrinter<TRoutableDest>();
        }

        /// <summary>
        /// Reads the singleton on every access rather than caching it.
        /// </summary>
        private NetManager Net { get { return NetManager.Instance; } }

        protected void CmdCallback(UserArgumentValues args) {
            var hostSlots = GetTerminals(args);
            // Null means the host argument could not be used and an error was already printed, so
            // "No terminals." follows that error; empty means no connection endpoint passed the
            // filters.
            if (hostSlots == null || hostSlots.Length == 0) {
                Console.WriteLine("No terminals.");
                return;
            }

            // Each terminal is queried once, since GetTerminals returns distinct terminals, and
            // the per-terminal results are flattened into one array.
            var sourceAssignments = hostSlots.SelectMany(terminal => sourceRegistry.GetAssignmentsAtTerminal(terminal)).ToArray();
            var destAssignments = hostSlots.SelectMany(terminal => destRegistry.GetAssignmentsAtTerminal(terminal)).ToArray();

            uint terminalSlotFilter;
            // The slot filter runs after gathering; with terminalSlot 3 only keys whose Slot is 3
            // remain, and without the argument every slot is kept.
            if (args.GetUInt32ValueForArgument(TerminalSlotNumberArgumentName, out terminalSlotFilter)) {
                sourceAssignments = sourceAssignments.Where(assignment => assignment.Key.Slot == terminalSlotFilter).ToArray();
                destAssignments = destAssignments.Where(assignment => assignment.Key.Slot == terminalSlotFilter).ToArray();
            }

            // Sorting by port then slot turns (port 2, slot 5), (1, 7), (1, 0) into (1, 0), (1,
            // 7), (2, 5); the host ID is not a sort key, so equal ports on different hosts are
            // interleaved.
            PrintSourceAssignments(sourceAssignments.OrderBy(assignment => assignment.Key.Terminal.Port).ThenBy(assignment => assignment.Key.Slot).ToArray());
            PrintDestAssignments(destAssignments.OrderBy(assignment => assignment.Key.Terminal.Port).ThenBy(assignment => assignment.Key.Slot).ToArray());
        }

        /// <summary>
        /// An empty array prints a message instead of reaching the printer; the count line precedes
        /// the printed table.
        /// </summary>
        private void PrintSourceAssignments(KeyValuePair<TerminalSlot, TRoutableSource>[] assignments) {
            if (assignments.Length == 0) {
                Console.WriteLine("No source assignments.");
                return;
            }

            Console.WriteLine("Number of DSP source assignments: {0}", assignments.Length);
            sourcePrinter.Print(assignments);
        }

        private void PrintDestAssignments(KeyValuePair<TerminalSlot, TRoutableDest>[] assignments) {
            if (assignments.Length == 0) {
                Console.WriteLine("No dest assignments.");
                return;
            }

            Console.WriteLine("Number of DSP dest assignments: {0}", assignments.Length);
            destPrinter.Print(assignments);
        }

        private Terminal[] GetTerminals(UserArgumentValues argVals) {
            // Each connection contributes both of its endpoints, and Distinct drops terminals
            // shared by several connections; a terminal with no connection never appears.
            var allTerminals = Net.Connections.AllConnections.SelectMany(connection => new[] { connection.FromTerminal, connection.ToTerminal }).Distinct();

            string hostFilter;
            // A fully masked address means nothing was resolved from the text, and an address that
            // is not a host ID is rejected; both return null after printing an error.
            if (argVals.GetValueForArgument(HostArgumentName, out hostFilter)) {
                var debugDomAddress = Net.Domains.Resolve(hostFilter);
                if (debugDomAddress.IsFullyMasked) {
                    Console.WriteLine("Error: no address could be recovered from \"{0}\".", hostFilter);
                    return null;
                }
                else if (!debugDomAddress.IsHostID) {
                    Console.WriteLine("Error: address {0} (\"{1}\") does not represent a host domain.", debugDomAddress, hostFilter);
                    return null;
                }

                // The query stays deferred, so this host filter and the port filter below are
                // combined and only evaluated by ToArray.
                allTerminals = allTerminals.Where(terminal => terminal.HostID == debugDomAddress.HostID);
            }

            uint terminalNumber;
            // The terminal number is matched against Port, in addition to any host filter.
            if (argVals.GetUInt32ValueForArgument(TerminalNumberArgumentName, out terminalNumber)) {
                allTerminals = allTerminals.Where(terminal => terminal.Port == terminalNumber);
            }

            return allTerminals.ToArray();
        }
    }
}
