using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.ResultOutput;
using PRIRORA.CmdInterp.Csv;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Diagnostics
{
    /// <summary>
    /// Base for commands that list assignable functions; a subclass sets Cmd and supplies the query
    /// that the filters narrow.
    /// </summary>
    public abstract class ListFunctionsCommand
    {
        // Name of the argument named 'name'
        protected static readonly Argument s_nameArgument =
            new SwitchValueArgument('n', "name", "Function name enclosed in quotes.");
        // Name of the argument named 'regularity'
        protected static readonly Argument s_regularityArgument =
            new SwitchValueArgument('a', "regularity", "Function AssignerRegularity.");

        // Name of the argument named 'regular'
        protected static readonly Argument s_regularArgument =
            new SwitchValueArgument('r', "regular", "Function regular.");

        // Name of the argument named 'index'
        protected static readonly Argument s_indexArgument =
            new SwitchValueArgument('i', "index", "Function index.");

        // Return an enumeration of the commands standard arguments
        protected static IEnumerable<Argument> StandardArguments
        {
            get
            {
                // A new array is built on every read, so callers may copy or alter it without
                // touching the shared argument objects.
                return new Argument[] { s_nameArgument, s_regularityArgument, s_regularArgument, s_indexArgument, CsvExtensions.FilePathArgument };
            }
        }

        // Use 'cmd' to get and set the CmdInterp.Cmd cmd object for the class
        private Cmd _cmd;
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
        protected virtual Query<AssignableFunction> AddFiltersToQuery
            (UserArgumentValues args, Query<AssignableFunction> query)
        {
            string name;
            // Each filter is added only when its argument was given; with no arguments the query
            // lists every function.
            if (args.GetValueForArgument("name", out name))
            {
                // Contains is case sensitive and matches any substring, so "Vol" matches "Volume"
                // but not "volume".
                query.AddFilter(new Query<AssignableFunction>.Filter
                    (funcs => funcs.Where(func => func.Id.Name.Contains(name))));
            }

            AssignerRegularity regularity;
            // The captured local supplies the value compared when the query later runs.
            if (args.GetEnumValueForArgument<AssignerRegularity>("regularity", out regularity))
            {
                query.AddFilter(new Query<AssignableFunction>.Filter
                    (funcs => funcs.Where(func => func.Id.Regularity == regularity)));
            }

            int regular;
            if (args.GetInt32ValueForArgument("regular", out regular))
            {
                query.AddFilter(new Query<AssignableFunction>.Filter
                    (funcs => funcs.Where(func => func.Id.Regular == regular)));
            }

            int index;
            if (args.GetInt32ValueForArgument("index", out index))
            {
                query.AddFilter(new Query<AssignableFunction>.Filter
                    (funcs => funcs.Where(func => func.Id.Index == index)));
            }

            return query;
        }

        // If csv, write result to csv
        // Otherwise if more than one filter, print function details verbosely 
        // Otherwise, print function details succintly
        public void RunQueries(UserArgumentValues args, params Query<AssignableFunction>[] queries)
        {
            IEnumerable<AssignableFunction> result =
                from q in queries
                from fnd in q.Run()
                select fnd;

            // The CSV export handles the output when it applies; otherwise each query is printed
            // on its own below.
            if (result.TryExportToCsvFile(args))
            {
                return;
            }

            // Each query is run again here for printing, so a query appears as its own block
            // instead of as one merged list.
            foreach (var q in queries)
            {
                // A filtered query usually yields few matches, so full details are shown; an
                // unfiltered one prints the short form.
                var printFunction = (q.NumFilters > 0) ?
                    new Action<AssignableFunction>(PrintVerboseFunctionDetails) :
                    new Action<AssignableFunction>(PrintSuccintFunctionDetails);
                ResultOutput.PrintInBlocks(q.Run(), printFunction);
            }
        }

        // Print verbosely the given function details 
        protected static void PrintVerboseFunctionDetails(AssignableFunction func)
        {
            // Show prints the details with two spaces of indent, and the blank line separates one
            // function from the next.
            func.Show("  ");
            Console.WriteLine();
        }

        // Print succintly the given function details 
        protected static void PrintSuccintFunctionDetails(AssignableFunction func)
        {
            Console.WriteLine("{0}", func);
            // The menu list is indented four spaces, under the function's own line.
            Console.WriteLine("{0}", func.ListMenu("    "));
        }
    }
}
