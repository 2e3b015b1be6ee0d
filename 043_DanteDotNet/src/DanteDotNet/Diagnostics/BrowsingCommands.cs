/*
 * Builds a "Browsing" command level that holds the browsing diagnostic commands and attaches it to
 * a host level through AddToLevel. The Export attribute lets a MEF container discover the class as
 * an ICommand.
 */
using System.ComponentModel.Composition;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(PRIRORA.DanteDotNet.Diagnostics.ICommand))]
    internal sealed class BrowsingCommands : PRIRORA.DanteDotNet.Diagnostics.ICommand
    {
        private readonly PRIRORA.CmdInterp.CmdLevel browsingLevel;

        public BrowsingCommands()
            : base()
        {
            // Each child command object is created only so its Cmd can be read. The level keeps
            // those Cmd values in this order, and the command objects themselves are not kept.
            this.browsingLevel = new PRIRORA.CmdInterp.CmdLevel("Browsing", "Browsing commands");
            this.browsingLevel.AddCmd(new DevicesCommand().Cmd);
            this.browsingLevel.AddCmd(new RediscoverCommand().Cmd);
            this.browsingLevel.AddCmd(new RestartCommand().Cmd);
            this.browsingLevel.AddCmd(new PluginFactoryPluginEventArgs().Cmd);
            this.browsingLevel.AddCmd(new ControlEventArgsPluginEventArgs().Cmd);
        }

        public void AddToLevel(PRIRORA.CmdInterp.CmdLevel level)
        {
            level.AddCmd(this.browsingLevel);
        }
    }
}
