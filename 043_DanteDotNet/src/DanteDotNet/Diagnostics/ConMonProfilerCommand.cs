/*
 * Defines the PROFiler console command; its handler ignores any arguments and passes the ConMon
 * client profiler's TardyWork to ViewTreePluginEventArgs.DeleteImage.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ConMonProfilerCommand : Command
    {
        public override CmdBase Cmd =>
            new Cmd("PROFiler", "Prints tardy ConMon client activity.", TraceTardyClientWork);

        private void TraceTardyClientWork(UserArgumentValues args)
        {
            ViewTreePluginEventArgs.DeleteImage(ConMonClient.Profiler.TardyWork);
        }
    }
}
