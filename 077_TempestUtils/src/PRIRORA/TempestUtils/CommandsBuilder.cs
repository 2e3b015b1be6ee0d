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
        public static CmdLevel Build()
        {
            var level = new CmdLevel("ProcessUtil", "Process settings of TempestUtils and UtilsLib.");
            level.AddCmd(new TempestUtilsShowCommand().Cmd);
            level.AddCmd(new UtilsLibShowCommand().Cmd);
            level.AddCmd(new WriteSettingsCommand().Command);
            return level;
        }
    }
}
