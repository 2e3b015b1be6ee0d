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
            CommandsBuilder.AddCommands(Interp.Instance.FindOrAddLevel(CommandsBuilder.LevelName, CommandsBuilder.LevelHelp));
        }
    }
}
