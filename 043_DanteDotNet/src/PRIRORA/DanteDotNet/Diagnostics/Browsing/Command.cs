/*
 * Base type for browsing commands, each of which supplies one Cmd definition.
 */
namespace PRIRORA.DanteDotNet.Diagnostics.Browsing
{
    public abstract class Command
    {
        public abstract PRIRORA.CmdInterp.Cmd Cmd { get; }
    }
}
