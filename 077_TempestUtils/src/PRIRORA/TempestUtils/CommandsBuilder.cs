using PRIRORA.CmdInterp;
using TempestUtils;

namespace PRIRORA.TempestUtils
{
    /// <summary>
    /// Builds the ProcessUtil level (show both ProcessUtil classes, write the settings file) that
    /// the program's common commands add to the command interpreter.
    /// </summary>
    public static class CommandsBuilder
    {
        internal const string LevelName = "ProcessUtil";
        internal const string LevelHelp = "Process settings of TempestUtils and UtilsLib.";

        public static CmdLevel Build()
        {
            var level = new CmdLevel(LevelName, LevelHelp);
            AddCommands(level);
            return level;
        }

        /// <summary>Adds the level's commands: show both ProcessUtil classes, write the settings file.</summary>
        internal static void AddCommands(CmdLevel level)
        {
            level.AddCmd(new TempestUtilsShowCommand().Cmd);
            level.AddCmd(new UtilsLibShowCommand().Cmd);
            level.AddCmd(new WriteSettingsCommand().Command);
        }
    }
}
