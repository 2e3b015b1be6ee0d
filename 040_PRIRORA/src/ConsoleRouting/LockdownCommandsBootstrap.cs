/*
 * Registers the LOCKDOWN command with the console command interpreter when the composition
 * container creates this exported bootstrap component. A "ConsoleRouting" command level is added
 * to the interpreter singleton. A provider built on the NetManager instance then supplies the
 * command placed in that level.
 */
using System.ComponentModel.Composition;

using CmdInterp = PRIRORA.CmdInterp;
using Composition = PRIRORA.UtilsLib.Platform.Composition;
using IONet = PRIRORA.IONet;
using UtilsLib = PRIRORA.UtilsLib;

namespace ConsoleRouting
{
    /// <summary>
    /// Implements composition exports and imports for Lockdown command support.
    /// </summary>
    [Export(typeof(Composition.IServerBootstrapComponent))]
    internal sealed class LockdownCommandsBootstrap : Composition.ServerBootstrapComponent
    {
        private LockdownCommandsBootstrap()
        {
            var lockdownAndUnlockCmdLevel = new CmdInterp.CmdLevel("ConsoleRouting",
                "Commands related to ConsoleRouting.");
            UtilsLib.Singleton<CmdInterp.Interp>.Instance.AddCmd(lockdownAndUnlockCmdLevel);

            var provider = new LockdownCommandProvider(
                IONet.NetManager.Instance);
            lockdownAndUnlockCmdLevel.AddCmd(provider.LockdownCommand);
        }
    }
}
