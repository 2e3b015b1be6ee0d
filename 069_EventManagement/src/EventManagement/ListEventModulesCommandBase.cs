/*
 * Shared base for commands that print an event's modules as a table. The subclass supplies the
 * module list, and SaveConfig either reports a failed lookup or passes the list and the verbose
 * flag to a Tabulator, which the static field creates once per closed generic type.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.EventManagement;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    abstract class ListEventModulesCommandBase<TModule, TType> : EventCommandBase
        where TModule : EventModule<TType>
    {
        private static readonly Tabulator<TModule> s_table =
            new Tabulator<TModule>(new[]
                {
                    new ColumnDefinition<TModule>("idx", n => n.UniqueId),
                    new ColumnDefinition<TModule>("type", n => n.Type), 
                }, new[]
                {
                    new ColumnDefinition<TModule>("uid", n => n.UniqueId),
                    new ColumnDefinition<TModule>("rid", n => n.RoutingId)
                });


        /// <summary>
        /// This switch is the command's only argument, and SaveConfig looks it up by its Name to
        /// decide whether verbose output is wanted.
        /// </summary>
        private static readonly Argument s_verboseArgument = new SwitchArgument('v', "verbose", "Print verbose information instead of summaries.");

        protected abstract List<TModule> CollectionToUse { get; }

        protected ListEventModulesCommandBase(string commandExpr, string  description, CmdLevel parentLevel, int eventRoutingId)
            : base(parentLevel, eventRoutingId, commandExpr, description, s_verboseArgument)
        {
        }

        protected override void SaveConfig(UserArgumentValues args)
        {
            var col = CollectionToUse;
            // A null list means the subclass could not find the event, so nothing is tabulated and
            // the user is told to refresh.
            if (col == null)
            {
                Console.WriteLine(@"Error retrieving modules for UID {0}, try a refresh of the EventManager diagnostics",
                    m_eventRoutingId);
                return;
            }

            bool verbose = args.ArgumentIsPresent(s_verboseArgument.Name);

            Console.WriteLine(s_table.Tabulate(col, verbose));
        }
    }
}
