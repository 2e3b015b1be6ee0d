/*
 * Adds a "ListEvents" command to the command interpreter. When it runs, it reads every Event held
 * by the EventManager singleton and prints them as one table. A "-v"/"verbose" switch is passed to
 * the shared Tabulator along with the event list.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement
{
    internal class ListEventsCommand
    {
        private const string NodeIndex = "ListEvents";
        private const string NodeText = "List Events in the EventManager.";

        public ListEventsCommand()
        {
        }

        /// <summary>
        /// One static Tabulator, built once, holds two groups of columns: idx/name/type, then
        /// uid/rid/source count/destination count/trigger. The idx value is not stored on the
        /// Event; it is looked up again in the EventManager for each row from its UniqueId.
        /// </summary>
        private static readonly Tabulator<Event> Tabulator = new Tabulator<Event>(
            new[]
            {
                new ColumnDefinition<Event>("idx", nd => Singleton<EventManager>.Instance.FindIndexByUniqueId(nd.UniqueId)),
                new ColumnDefinition<Event>("name", nd => nd.Name),
                new ColumnDefinition<Event>("type", nd => nd.Type)
            },
            new[]
            {
                new ColumnDefinition<Event>("uid", nd => nd.UniqueId),
                new ColumnDefinition<Event>("rid", nd => nd.RoutingId),
                new ColumnDefinition<Event>("# Src", nd => nd.EventSourceCount()),
                new ColumnDefinition<Event>("# Dst", nd => nd.EventDestinationCount()),
                new ColumnDefinition<Event>("trig", nd => nd.TriggerType)
            }
        );

        private static readonly Argument Verbose =
            new SwitchArgument('v', "verbose", "Print verbose information instead of summaries.");

        internal CmdBase FormatPciture()
        {
            return new Cmd(NodeIndex, NodeText, ListEvents, Verbose);
        }

        private void ListEvents(UserArgumentValues args)
        {
            var verbose = args.ArgumentIsPresent(Verbose.Name);
            // Each id in EventIds is turned back into its Event with FindEventByUniqueId, so rows
            // appear in EventIds order.
            var events = Singleton<EventManager>.Instance.EventIds.Select(id => Singleton<EventManager>.Instance.FindEventByUniqueId(id)).ToList();

            Console.WriteLine(Tabulator.Tabulate(events, verbose));
        }
    }
}
