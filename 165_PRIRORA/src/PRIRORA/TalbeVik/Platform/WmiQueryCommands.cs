/*
 * Registers a WMIQuery command group holding a RunQuery command on the shared Interp singleton.
 * The command takes one mandatory QueryString argument, runs it through WmiQuery and prints the
 * results to the console. AddCommands must run before the command can be used.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform
{
    public static class WmiQueryCommands
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("WmiQueryCommands", System.Diagnostics.SourceLevels.Information);

        public static void AddCommands()
        {
            Singleton<Interp>.Instance.AddCmd(new CmdLevel("WMIQuery", "Provides commands to run WMI queries.").AddCmd(new Cmd("RunQuery", "Runs a WMI query.", RunQueryCmd, new Argument[]
            {
                new MandatoryArgument("QueryString", "The WMI query string."),
            })));
        }

        /// <summary>
        /// Handler the interpreter invokes with the user's parsed arguments; WmiQuery traces
        /// through this class's source.
        /// </summary>
        private static void RunQueryCmd(UserArgumentValues args)
        {
            string queryStr;

            if (args.GetValueForArgument("QueryString", out queryStr) == false)
            {
                System.Console.WriteLine("Please provide a query string.");
            }

            var wmiQuery = new WmiQuery(queryStr, trace);

            wmiQuery.Run();
            wmiQuery.ShowResultsToConsole();
        }
    }
}
