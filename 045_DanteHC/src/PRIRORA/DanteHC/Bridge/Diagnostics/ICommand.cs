using PRIRORA.CmdInterp;

namespace PRIRORA.DanteHC.Bridge.Diagnostics
{
    /// <summary>
    /// Interface to which all <see cref="CmdInterp"/> command classes conform.
    /// The interface simply encapsulates the command in a temporary variable, along with other attributes.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Gets a new instance of the encapsulated command object.
        /// </summary>
        CmdBase Cmd { get; }    
    }
}
