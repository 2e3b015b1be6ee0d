using PRIRORA.CmdInterp;

namespace PRIRORA.BulkIO.Diagnostics
{
    /// <summary>
    /// Provides reference to parent of subtree of CMD(s) for managing bulk I/O devices.
    /// </summary>
    public interface IProvidesBulkIoCmdLevel
    {
        /// <summary>
        /// Get the parent of the TDM commands.
        /// </summary>
        CmdLevel CmdLevel { get; }
    }
}
