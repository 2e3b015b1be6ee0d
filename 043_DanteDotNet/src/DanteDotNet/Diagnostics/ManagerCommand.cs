/*
 * Defines the MANager console command: it creates a ConMon manager client through DanteAPI,
 * applies any SetActiveInterfaces list, prints status with ManagerPrinter.PrintManager and
 * disposes the client. A -v/Verbose switch temporarily raises the level of the static
 * Command.Trace source, and try/finally restores it.
 */
using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal class ManagerCommand : Command
    {
        public ManagerCommand()
        { }

        const string commandName = "MANager";

        /// <summary>
        /// Static, so every Cmd built from this class refers to the same argument objects, whose
        /// Name properties the handler uses for its lookups.
        /// </summary>
        private static readonly OptionalArgument setActiveInterfacesArgument = new OptionalArgument
            ( "SetActiveInterfaces", "Set the active network interface(s); comma-separate in quotes, i.e. \"primary, secondary\".");
        private static readonly SwitchArgument verboseArgument = new SwitchArgument( 'v', "Verbose", "Display verbose output.");

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( commandName, "Interact with the ConMon Manager; provide no args for status.", RunManager, setActiveInterfacesArgument, verboseArgument);
            }
        }

        private void RunManager( UserArgumentValues values )
        {
            // Captured before the switch changes so the finally block can restore it even when a
            // client call throws.
            var oldTraceLevel = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command.Trace.Switch.Level;
            if (values.ArgumentIsPresent(verboseArgument.Name))
            {
                PRIRORA.DanteDotNet.Diagnostics.ConMon.Command.Trace.Switch.Level = SourceLevels.Verbose;
            }
            try
            {
                string interfaces;

                // With no interfaces argument nothing is changed; only the manager status is
                // printed.
                bool setInterfaces = values.GetValueForArgument(setActiveInterfacesArgument.Name, out interfaces);

                using (var managerClient = DanteAPI.CreateConMonManagerClientInstance())
                {
                    if (setInterfaces)
                    {
                        // Splits on commas, drops empty pieces, then trims; "primary, secondary"
                        // yields primary and secondary, and "a,,b" yields a and b.
                        var arr = interfaces.Split(',').Where(x => x.Length > 0).Select( x => x.Trim()).ToArray();

                        Console.WriteLine( "Setting interfaces to {0}...", arr.AsString( false, true, " " ) );
                        managerClient.SetActiveInterfaces( arr );
                    }

                    // Runs after any interface change and inside the using block, so status is
                    // read from the same client before it is disposed.
                    ManagerPrinter.PrintManager(managerClient);
                }
            }
            finally
            {
                PRIRORA.DanteDotNet.Diagnostics.ConMon.Command.Trace.Switch.Level = oldTraceLevel;
            }
        }
    }
}
