using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib.Platform.Composition;
using TempestUtils;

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
            CmdLevel level = Interp.Instance.FindOrAddLevel("ProcessUtil", "Process settings of TempestUtils and UtilsLib.");
            level.AddCmd(new TempestUtilsShowCommand().Cmd);
            level.AddCmd(new UtilsLibShowCommand().Cmd);
            level.AddCmd(new WriteSettingsCommand().Command);
        }
    }
}
