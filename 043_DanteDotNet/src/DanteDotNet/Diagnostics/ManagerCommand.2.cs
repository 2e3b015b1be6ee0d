/*
 * Defines the MANager command, which opens a ConMon manager client, optionally sets its active
 * network interfaces, and prints the manager's status through ManagerPrinter. The Verbose switch
 * raises the trace level inherited from Command for one run, and the previous level is put back
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class ManagerCommand : Command
    {
        private static readonly OptionalArgument ActiveInterfacesArg = new OptionalArgument("SetActiveInterfaces", "Set the active network interface(s); comma-separate in quotes, i.e. \"primary, secondary\".");
        private static readonly SwitchArgument VerboseOption = new SwitchArgument('v', "Verbose", "Display verbose output.");

        public override CmdBase Cmd => new Cmd("MANager", "Interact with the ConMon Manager; provide no args for status.",
            DoManager, ActiveInterfacesArg, VerboseOption);

        private void DoManager(UserArgumentValues args)
        {
            // Saved before any change so the finally block can restore it even if creating the
            // client or setting interfaces throws; the trace source is static, so a level left at
            // Verbose would affect all later tracing through it.
            var saveSwitchLevel = Trace.Switch.Level;
            if (args.ArgumentIsPresent(VerboseOption.Name))
                Trace.Switch.Level = SourceLevels.Verbose;
            try
            {
                string setActiveInterfacesArg;
                bool setInterfaces = args.GetValueForArgument(ActiveInterfacesArg.Name, out setActiveInterfacesArg);
                using (var managerClient = DanteAPI.CreateConMonManagerClientInstance())
                {
                    if (setInterfaces)
                    {
                        // Input "primary, secondary" becomes ["primary", "secondary"]; empty
                        // pieces such as the one in "a,,b" are dropped before trimming.
                        string[] activeInterfaces = setActiveInterfacesArg.Split(',').Where(s => s.Length > 0).Select(s => s.Trim()).ToArray();
                        Console.WriteLine("Setting interfaces to {0}...", activeInterfaces.AsString());
                        managerClient.SetActiveInterfaces(activeInterfaces);
                    }
                    ManagerPrinter.PrintManager(managerClient);
                }
            }
            finally
            {
                Trace.Switch.Level = saveSwitchLevel;
            }
        }
    }
}
