/*
 * Base for commands that satisfy ICommand without providing one: reading Cmd through the interface
 * always throws NotSupportedException.
 */
using PRIRORA.DanteHC.Bridge.Diagnostics;
using PRIRORA.CmdInterp;

namespace DanteHC.Bridge
{
    internal abstract class UnsupportedCommand : ICommand
    {
        protected UnsupportedCommand()
        {
        }

        CmdBase ICommand.Cmd
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }
    }
}
