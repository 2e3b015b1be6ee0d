/*
 * Builds the "IODevice" command level. When composition has satisfied its imports, each imported
 * IDeviceCommand builds its command and adds it to the level. ICommand.AddToLevel then hangs the
 * whole level under a parent. The shared creation policy lets other components import this same
 * instance and add per-device levels to it.
 */
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DraneNo.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ICommand))]
    [Export]
#pragma warning disable 612
    internal sealed class DeviceScopePaneEditor : InitComponentImporter<IDeviceCommand>, ICommand
#pragma warning restore 612
    {
        public DeviceScopePaneEditor()
        {
        }
        /// <summary>
        /// Gives other parts access to the IODevice level so they can add and remove sub-levels.
        /// </summary>
        public CmdLevel ProcessBookmarkAndSplitFunction
        {
            get { return cmdLevel; }
        }

        protected override void HandleImportsSatisfied()
        {
            // The base handling runs first, before the imported commands are added to the level.
            base.HandleImportsSatisfied();

            foreach (var cmd in Components)
                cmdLevel.AddCmd(cmd.BuildCmd());
        }

        void ICommand.AddToLevel(CmdLevel parentLevel)
        {
            parentLevel.AddCmd(cmdLevel);
        }

        private readonly CmdLevel cmdLevel = new CmdLevel("IODevice", "Dante I/O Device diagnostics.");
    }
}
