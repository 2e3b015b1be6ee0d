/*
 * Adds a "Summary" console command that prints browsing activity through a SummaryPrinter.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Browsing;

namespace DanteDotNet.Diagnostics
{
	internal sealed class BrowseForSummary : PRIRORA.DanteDotNet.Diagnostics.Browsing.Command
    {
		#region Private
		private readonly SummaryPrinter summaryPrinter;
		#endregion

		#region Constructor
        internal BrowseForSummary()
        {
            // One printer is created per command object and reused on every run, because the Cmd
            // handler calls back into this instance.
            summaryPrinter = new SummaryPrinter();
        }
		#endregion

		public override Cmd Cmd => new Cmd("Summary", "Information about browsing activity.", PrintSummary);
		#region Private methods

		private void PrintSummary()
        {
            summaryPrinter.PrintSummaryToConsole();
        }
		#endregion
	}
}
