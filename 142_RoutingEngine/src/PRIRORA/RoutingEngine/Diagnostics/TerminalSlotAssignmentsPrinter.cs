/*
 * Prints terminal-slot assignments to the console as a table with one row per pair, showing the
 * host, port, slot and assignee columns. The constructor builds the column layout once, and each
 * Print call reuses it.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.RoutingEngine.Diagnostics
{
	public sealed class TerminalSlotAssignmentsPrinter<T>
	{
		public TerminalSlotAssignmentsPrinter()
		{
			// The host column uses the decorated form of the host ID, while the assignee column
			// shows the raw value of type T.
			tabulator = new Tabulator<KeyValuePair<TerminalSlot, T>>(new ColumnDefinition<KeyValuePair<TerminalSlot, T>>("host", static assignment => assignment.Key.Terminal.HostID.ToDecoratedString()), new ColumnDefinition<KeyValuePair<TerminalSlot, T>>("port", static assignment => assignment.Key.Terminal.Port), new ColumnDefinition<KeyValuePair<TerminalSlot, T>>("slot", static assignment => assignment.Key.Slot), new ColumnDefinition<KeyValuePair<TerminalSlot, T>>("assignee", static assignment => assignment.Value));
		}

		public void Print(IEnumerable<KeyValuePair<TerminalSlot, T>> elements)
		{
			Console.WriteLine(tabulator.Tabulate(elements));
		}

		private readonly Tabulator<KeyValuePair<TerminalSlot, T>> tabulator;
	}
}
