using PRIRORA.Diagnostics.Platform;
using PRIRORA.RalneRen.Platform.Backup;

namespace PRIRORA.AudioServer.AudioUtils
{
    /// <summary>
    /// Writes the stack of every registered thread to the log before a backup copies the logs (160), so a backup
    /// taken of a server that has locked up carries what its threads were doing.
    /// </summary>
    public sealed class DataTransferStackDumper : IPerformsStackDumps
    {
        public bool StackDumpIsRequired() => true;

        public void PerformStackDump()
        {
            ListThreads.ShowStackdump();
        }
    }
}
