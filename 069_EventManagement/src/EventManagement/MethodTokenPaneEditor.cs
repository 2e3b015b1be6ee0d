/*
 * Builds the list-events command. DeployDeployment wraps ListEvents together with the -v switch.
 * ListEvents takes each id in the EventManager singleton's QuoteForm, looks it up with
 * FindEventByUniqueId, and prints the results through a static Tabulator.
 */
using System;
using System.Linq;
using PRIRORA.EventManagement;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace EventManagement
{
	internal class MethodTokenPaneEditor
	{
		private const string CommandName = "ListEvents";
		private const string CommandHelp = "List Events in the EventManager.";

		public MethodTokenPaneEditor()
		{
		}

		/// <summary>
		/// The summary columns are idx, name and type, with idx taken from ShowBookmark applied to
		/// the uid rather than the uid itself. The second set adds uid, rid, source and destination
		/// counts, and trigger type.
		/// </summary>
		private static readonly Tabulator<Event> EventTabulator = new Tabulator<Event>(new ColumnDefinition<Event>[]
		{
			new ColumnDefinition<Event>("idx", e => Singleton<EventManager>.Instance.ShowBookmark(e.UniqueId)),
			new ColumnDefinition<Event>("name", e => e.Name),
			new ColumnDefinition<Event>("type", e => e.Type)
		}, new ColumnDefinition<Event>[]
		{
			new ColumnDefinition<Event>("uid", e => e.UniqueId),
			new ColumnDefinition<Event>("rid", e => e.RoutingId),
			new ColumnDefinition<Event>("# Src", e => e.EventSourceCount()),
			new ColumnDefinition<Event>("# Dst", e => e.EventDestinationCount()),
			new ColumnDefinition<Event>("trig", e => e.TriggerType)
		});

		private static readonly Argument VerboseArgument = new SwitchArgument('v', "verbose",
			"Print verbose information instead of summaries.");

		internal CmdBase DeployDeployment()
		{
			return new Cmd(CommandName, CommandHelp, ListEvents, VerboseArgument);
		}

		private void ListEvents(UserArgumentValues arguments)
		{
			var verbose = arguments.ArgumentIsPresent(VerboseArgument.Name);
			// ToList materializes the lookups before Tabulate runs. The list keeps QuoteForm's
			// order, with one entry per id.
			var events = Singleton<EventManager>.Instance.QuoteForm.Select(id => Singleton<EventManager>.Instance.FindEventByUniqueId(id)).ToList();
			Console.WriteLine(EventTabulator.Tabulate(events, verbose));
		}
	}
}
