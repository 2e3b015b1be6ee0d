/*
 * Registers a PROFiler console command whose handler passes the ConMon client's profiler record of
 * tardy work to ProfileRecordTable for printing. The command defines no arguments, so the handler
 * never reads its argument values.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    sealed internal class ProfilerCommand : Command
    {
        public ProfilerCommand()
        {}

        public override CmdBase Cmd
        {
            get
            {
                return new Cmd( "PROFiler", "Prints tardy ConMon client activity.", PrintTardyWork);
            }
        }


        /// <summary>
        /// Hands the profiler's tardy work list to ProfileRecordTable.SplitFunction for output.
        /// </summary>
        private void PrintTardyWork( UserArgumentValues values )
        {
            ProfileRecordTable.SplitFunction( DanteAPI.ConMonClient.Profiler.TardyWork );
        }
    }
}
