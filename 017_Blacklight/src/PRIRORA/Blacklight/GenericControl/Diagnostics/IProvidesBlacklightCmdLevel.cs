using PRIRORA.CmdInterp;

namespace PRIRORA.Blacklight.GenericControl.Diagnostics
{
    /// <summary>
    /// Provides a console command level that's exposed as an MEF import; intended for use
    /// within the main DMI control service.
    /// </summary>
    public interface IProvidesBlacklightCmdLevel
    {
        /// <summary>
        /// Gets the command level that's exposed via MEF.
        /// </summary>
        CmdLevel CmdLevel { get; }
    }
}
