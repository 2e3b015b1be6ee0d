/*
 * Defines three console commands. AssemblyLayout and ToolbarDictionary each keep the result
 * delegate given at construction. On each run they wrap it in a fresh Query, apply the user's
 * filter arguments, and run the query through the shared listing code. TreeNodeFactory builds an
 * "Assign" command that reads five function values and five control values, prints them, and asks
 * the global assigner to link the two by name.
 */
#nullable enable

using System;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.CmdInterp;                // For Cmd and CmdArgsDelegate and UserArgumentValues
using PRIRORA.CmdInterp.ResultOutput;

using static PRIRORA.AssignerLib.Assigner;

namespace Assigner
{
    internal sealed class AssemblyLayout : ListControlsCommand
    {
        /// <summary>
        /// Kept so that every run of the command can build a new Query from the same source of
        /// controls.
        /// </summary>
        private readonly GetResults<AssignableControl> wrapperToken;

        public AssemblyLayout(string name, string help, GetResults<AssignableControl> resultWrapper)
        {
            wrapperToken = resultWrapper;
            // ListControls becomes the handler, and StandardArguments supplies the filter
            // arguments it later reads.
            Cmd = new Cmd(name, help, ListControls, StandardArguments.ToArray());
        }
        private void ListControls(UserArgumentValues argumentValues)
        {
            // The query lives only for this run; the using block disposes it once RunQueries
            // returns, even if RunQueries throws.
            using (Query<AssignableControl> query = new Query<AssignableControl>(wrapperToken))
            {
                AddFiltersToQuery(argumentValues, query);

                // RunQueries takes an array, so the single query is wrapped in a one-element
                // array.
                RunQueries(argumentValues, new Query<AssignableControl>[] { query });
            }
        }
    }
    internal sealed class ToolbarDictionary : ListFunctionsCommand
    {
        /// <summary>
        /// Kept so that every run of the command can build a new Query from the same source of
        /// functions.
        /// </summary>
        private readonly GetResults<AssignableFunction> wrapperToken;

        public ToolbarDictionary(string name, string help, GetResults<AssignableFunction> resultWrapper)
        {
            wrapperToken = resultWrapper;
            Cmd = new Cmd(name, help, ListFunctions, StandardArguments.ToArray());
        }

        private void ListFunctions(UserArgumentValues argumentValues)
        {
            using (Query<AssignableFunction> query = new Query<AssignableFunction>(wrapperToken))
            {
                AddFiltersToQuery(argumentValues, query);

                // As with the controls listing, the filtered query is passed as a one-element
                // array and disposed afterwards.
                RunQueries(argumentValues, new Query<AssignableFunction>[] { query });
            }
        }
    }

    internal sealed class TreeNodeFactory
    {
        public Cmd Cmd { get; }

        public TreeNodeFactory()
        {
             // The argument names double as the keys that AssignFunction reads back, so renaming
             // one here means renaming it there as well.
             Cmd = new Cmd(
                    "Assign",
                    "Assign a function to a control",
                    AssignFunction
                    , new MandatoryArgument("function name", "Function name")
                     , new MandatoryArgument("function regularity", "Function regularity")
                     , new MandatoryArgument("function regular", "Function regular")
                     , new MandatoryArgument("function index", "Function index")
                     , new MandatoryArgument("function location", "Function location")

                     , new MandatoryArgument("control name", "Control name")
                     , new MandatoryArgument("control regularity", "Control regularity")
                     , new MandatoryArgument("control regular", "Control regular")
                     , new MandatoryArgument("control index", "Control index")
                     , new MandatoryArgument("control location", "Control location")
                    );
        }

        /// <summary>
        /// Parses the ten mandatory arguments into typed values and then performs a single
        /// assignment.
        /// </summary>
        private static void AssignFunction(UserArgumentValues argument_values)
        {

            argument_values.GetValueForArgument("function name", out string functionname);
            // Regularity and location arguments are parsed as enum values, while the regular and
            // index arguments are parsed as Int32.
            argument_values.GetEnumValueForArgument("function regularity", out AssignerRegularity functionregularity);
            argument_values.GetInt32ValueForArgument("function regular", out int functionregular);
            argument_values.GetInt32ValueForArgument("function index", out int functionindex);
            argument_values.GetEnumValueForArgument("function location", out AssignerFunctionLocation functionlocation);

            argument_values.GetValueForArgument("control name", out string controlname);
            argument_values.GetEnumValueForArgument("control regularity", out AssignerRegularity controlregularity);
            argument_values.GetInt32ValueForArgument("control regular", out int controlregular);
            argument_values.GetInt32ValueForArgument("control index", out int controlindex);
            argument_values.GetEnumValueForArgument("control location", out AssignerControlLocation controllocation);

            // Echoes both parsed identities before assigning, so the user can check what was read.
            Console.WriteLine();
            Console.WriteLine($"Function to assign: [{functionname} {functionregularity} {functionregular} {functionindex} {functionlocation}]");
            Console.WriteLine($"Control to assign to: [{controlname} {controlregularity} {controlregular} {controlindex} {controllocation}]");
            Console.WriteLine();
            // AssignByName takes the control's five values first and the function's second, the
            // opposite of the order in which they are parsed.
            TheAssigner.AssignByName(controlname, controlregularity, controlregular, controlindex, controllocation, functionname, functionregularity, functionregular, functionindex, functionlocation);
        }
    }
}
