using PRIRORA.CmdInterp;

namespace PRIRORA.Blacklight.GenericControl.Diagnostics
{
    /// <summary>
    /// Represents a console command that's part of the DMI Diagnostics collection.
    /// </summary>
    public interface IBlacklightDiagnostic
    {
        #region Public properties

        /// <summary>
        /// Gets the command that will execute when invoked via the console.
        /// </summary>
        CmdBase Cmd { get; }

        #endregion
    }
}
