/*
 * Contract for a command that adds itself to a CmdLevel.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    public interface ICommand
    {
        void AddToLevel(CmdLevel level);
    }
}
