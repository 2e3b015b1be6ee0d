using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.TempestUtils
{
    /// <summary>
    /// Adds the ProcessUtil level (show both ProcessUtil classes, write the settings file) to the
    /// command interpreter when the program composes its bootstrap components.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProcessUtilModule : ServerBootstrapComponent
    {
        public ProcessUtilModule()
        {
            // A console program's common commands (159's TempestApp) add the level with its commands already: they are
            // added where no program did, and not twice.
            CmdLevel level = Interp.Instance.FindOrAddLevel(CommandsBuilder.LevelName, CommandsBuilder.LevelHelp);
            if (level.FindCmd(new global::TempestUtils.TempestUtilsShowCommand().Cmd.Name) == null)
            {
                CommandsBuilder.AddCommands(level);
            }
        }
    }
}
