/*
 * Base class for commands that list assignable controls. It defines the shared switches (name,
 * regularity, regular, index, plus the CSV file path), holds the Cmd that a subclass assigns
 * through the protected setter, turns the switches given into query filters, and prints or exports
 * the results. A subclass builds its Cmd from StandardArguments and, on invocation, calls
 * AddFiltersToQuery before RunQueries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.CmdInterp.Csv;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    public abstract class ListControlsCommand
    {
        // Name of the argument named 'name'
        protected static readonly Argument s_nameArgument =
            new SwitchValueArgument('n', "name", "Control name enclosed in quotes.");

        // Name of the argument named 'regularity'
        protected static readonly Argument s_regularityArgument =
            new SwitchValueArgument('a', "regularity", "Control AssignerRegularity.");

        // Name of the argument named 'regular'
        protected static readonly Argument s_regularArgument =
            new SwitchValueArgument('r', "regular", "Control regular.");

        // Name of the argument named 'index'
        protected static readonly Argument s_indexArgument =
            new SwitchValueArgument('i', "index", "Control index.");

        // Return an enumeration of the commands standard arguments

        protected static IEnumerable<Argument> StandardArguments
        {
            get
            {
                // A new array is built on each read, but the Argument objects in it are the shared
                // static ones.
                return new Argument[] { s_nameArgument, s_regularityArgument, s_regularArgument, s_indexArgument, CsvExtensions.FilePathArgument };
            }
        }

        // Use 'cmd' to get and set the CmdInterp.Cmd cmd object for the class

        private Cmd _cmd;
        /// <summary>
        /// Stays null until a subclass constructor sets it.
        /// </summary>
        public Cmd Cmd
        {
            get
            {
                return this._cmd;
            }
            protected set
            {
                this._cmd = value;
            }
        }

        // Add conditional queries for each argument specified
        protected virtual Query<AssignableControl> AddFiltersToQuery
            (UserArgumentValues args, Query<AssignableControl> query)
        {
            string name;
            // Each filter is added only when its switch was given, so with no switches the query
            // runs unfiltered. The name match is a case-sensitive substring test, so -n Pump
            // matches a control named MainPump.
            if (args.GetValueForArgument("name", out name))
            {
                query.AddFilter(new Query<AssignableControl>.Filter
                    (c => c.Where(con => con.Id.Name.Contains(name))));
            }

            AssignerRegularity regularity;
            if (args.GetEnumValueForArgument<AssignerRegularity>("regularity", out regularity))
            {
                query.AddFilter(new Query<AssignableControl>.Filter
                    (c => c.Where(con => con.Id.Regularity == regularity)));
            }

            int regular;
            if (args.GetInt32ValueForArgument("regular", out regular))
            {
                query.AddFilter(new Query<AssignableControl>.Filter
                    (c => c.Where(con => con.Id.Regular == regular)));
            }

            int index;
            if (args.GetInt32ValueForArgument("index", out index))
            {
                query.AddFilter(new Query<AssignableControl>.Filter
                    (c => c.Where(con => con.Id.Index == index)));
            }

            return query;
        }

        public static void RunQueries(UserArgumentValues args, params Query<AssignableControl>[] queries)
        {
            // Nothing runs until this is enumerated, and the results of all queries are joined in
            // the order the queries are passed.
            IEnumerable<AssignableControl> result =
                from q in queries
                from fnd in q.Run()
                select fnd;

            // When the arguments request a CSV file, the export takes the place of console output;
            // otherwise the results are materialised and printed in blocks.
            if (result.TryExportToCsvFile(args))
            {
                return;
            }
            else
            {
                ResultOutput.PrintInBlocks(result.ToArray(), PrintControlDetails);
            }
        }

        // Print succintly the given control details 
        protected static void PrintControlDetails(AssignableControl con)
        {
            // Prints the control's string form, then on a second line the result of SplitServer.
            Console.WriteLine("{0}", con);
            Console.WriteLine("{0}", con.SplitServer());
        }
    }
}
