/*
 * Lets a console user start or stop the ConMon client's diagnostic summary thread through one
 * command whose single argument is optional.
 */
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    sealed internal class DiagSummaryThreadCommand : Command
    {
        public DiagSummaryThreadCommand()
        { }

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( "DiagSummaryThread", "Start and Stop Diagnostic Summary Thread.", SetDiagnosticSummaryThread,
                   new OptionalArgument( "shouldRun", "(True|False) Whether to run the thread." ) );
            }
        }

        private void SetDiagnosticSummaryThread( UserArgumentValues values )
        {
            // With no shouldRun argument the command starts the thread, so a bare
            // DiagSummaryThread does the same as DiagSummaryThread True.
            if ( !values.ArgumentIsPresent( "shouldRun" ) )
            {
                DanteAPI.ConMonClient.StartDiagnosticSummaryThread();
            }
            else
            {
                bool should_run;
                values.GetBoolValueForArgument( "shouldRun", out should_run );

                // Only a value read as false stops the thread, and a value read as true starts it.
                if ( should_run )
                {
                    DanteAPI.ConMonClient.StartDiagnosticSummaryThread();
                }
                else
                {
                    DanteAPI.ConMonClient.StopDiagnosticSummaryThread();
                }
            }
        }
    }
}
