/*
 * Exported through MEF as an ICommand, this groups the ConMon diagnostic commands under one
 * "Conmon" command level. The constructor builds that level once, and AddToLevel attaches the same
 * prebuilt level to whichever parent level it is given.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(ICommand))]
    internal class ConMonCommands : ICommand
    {
        private readonly CmdLevel _cmdLevel;

        private ConMonCommands()
        {
            _cmdLevel = new CmdLevel("Conmon", "ConMon commands");
            // Each command object is created only to read its Cmd property; the resulting CmdBase
            // is what the level keeps.
            _cmdLevel.AddCmd(new PaneQueuePluginEventArgs().Cmd);
            _cmdLevel.AddCmd(new ControlMessageTimeoutCommand().Cmd);
            _cmdLevel.AddCmd(new DiagSummaryCommand().Cmd);
            _cmdLevel.AddCmd(new ManagerCommand().Cmd);
            _cmdLevel.AddCmd(new ChannelDirectionsCommand().Cmd);
            _cmdLevel.AddCmd(new ChannelTypesCommand().Cmd);
            _cmdLevel.AddCmd(new ConMonProfilerCommand().Cmd);
            _cmdLevel.AddCmd(new LineTypePluginEventArgs().Cmd);
            _cmdLevel.AddCmd(new ProcessStackPluginEventArgs().Cmd);
            _cmdLevel.AddCmd(new ActionPluginEventArgs().Cmd);
            _cmdLevel.AddCmd(new RegistrySettingsPluginEventArgs().Cmd);
        }

        #region ICommand Support
        void ICommand.AddToLevel(CmdLevel cmdLevel)
        {
            cmdLevel.AddCmd(_cmdLevel);
        }

        #endregion
    }
}
