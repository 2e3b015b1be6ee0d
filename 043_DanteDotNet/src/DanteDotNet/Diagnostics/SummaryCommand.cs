/*
 * Exposes the "Summary" console command, which prints browsing activity through a SummaryPrinter
 * owned by this command, so each run compares against the snapshot taken by this command's
 * previous run.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;

namespace DanteDotNet.Diagnostics
{
    internal sealed class SummaryCommand : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
        private readonly PRIRORA.DanteDotNet.Diagnostics.Browsing.SummaryPrinter summaryPrinter;

        internal SummaryCommand()
        {
            summaryPrinter = new PRIRORA.DanteDotNet.Diagnostics.Browsing.SummaryPrinter();
        }
        


        public override Cmd Cmd => new Cmd("Summary",
            "Information about browsing activity.",
            Execute);
        

        private void Execute() => summaryPrinter.PrintSummaryToConsole();

    }
    
}
