/*
 * A diagnostic command exposes its CmdBase definition through this contract.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.DanteRouting.Diagnostics
{
    public interface ICommand
    {
        CmdBase Cmd { get; }
    }
}
