/*
 * Defines the DiagSummaryThread command, which starts or stops the ConMon client's diagnostic
 * summary thread.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DiagSummaryCommand : Command
    {
        public override CmdBase Cmd =>
            new Cmd("DiagSummaryThread", "Start and Stop Diagnostic Summary Thread.",
                DoDiagSummaryThread, new OptionalArgument("shouldRun", "(True|False) Whether to run the thread."));

        private void DoDiagSummaryThread(UserArgumentValues args)
        {
            // With no shouldRun argument the command defaults to starting the thread.
            if (!args.ArgumentIsPresent("shouldRun"))
            {
                ConMonClient.StartDiagnosticSummaryThread();
                return;
            }
            bool shouldRun;
            // The out value alone picks the branch: True starts the thread, False stops it.
            args.GetBoolValueForArgument("shouldRun", out shouldRun);
            if (shouldRun)
                ConMonClient.StartDiagnosticSummaryThread();
            else
                ConMonClient.StopDiagnosticSummaryThread();
        }
    }
}
