/*
 * Exports, via MEF, a command addin that gathers the five browsing commands under a "Browsing"
 * sub-level.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;

namespace DanteDotNet.Diagnostics
{
    [Export(typeof(PRIRORA.DanteDotNet.Diagnostics.ICommand))]
    internal sealed class BrowsingCmdAddin : PRIRORA.DanteDotNet.Diagnostics.ICommand
    {
		#region Private
		private readonly CmdLevel browsingLevel;
		#endregion

		#region Constructor
		public BrowsingCmdAddin()
        {
            // The sub-level is filled once, in the constructor. Each command object is created
            // only to read its Cmd, whose handler delegate keeps a reference to that object.
            browsingLevel = new CmdLevel("Browsing", "Browsing commands");
            browsingLevel.AddCmd(new BrowseForDevices().Cmd);
            browsingLevel.AddCmd(new BrowseForRediscovery().Cmd);
            browsingLevel.AddCmd(new BrowseForRestart().Cmd);
            browsingLevel.AddCmd(new BrowseForSdps().Cmd);
            browsingLevel.AddCmd(new BrowseForSummary().Cmd);
        }
		#endregion

        #region ICommand Members
        public void AddToLevel(CmdLevel level)
        {
            // The whole sub-level is nested inside the caller's level rather than each command
            // being added directly.
            level.AddCmd(browsingLevel);
        }
		#endregion

    }
}
