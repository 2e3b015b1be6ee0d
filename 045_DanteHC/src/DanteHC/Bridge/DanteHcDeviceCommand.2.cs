/*
 * Gathers the commands of every imported ICommand component under one "HC" command level and
 * exports that level as a device command. The level starts empty and is filled only once MEF has
 * satisfied the imports.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Bridge.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Export DanteHC commands to the system.
    /// </summary>
    [Export(typeof(IDeviceCommand))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class DanteHcDeviceCommand : InitComponentImporter<ICommand>, IDeviceCommand
    {
        /// <summary>
        /// A single level per instance; BuildCmd hands out this same object each time it is called.
        /// </summary>
        readonly CmdLevel hcCmdLevel = new CmdLevel("HC", "PRIRORA Dante HC commands.");

        /// <summary>
        /// Initialize a new instance.
        /// </summary>
        public DanteHcDeviceCommand()
        {}

        /// <summary>
        /// Build cmd.
        /// </summary>
        /// <returns></returns>
        public CmdBase BuildCmd()
        {
            return hcCmdLevel;
        }

        protected override void HandleImportsSatisfied()
        {
            // The base runs first, then each imported component's Cmd is added to the level in
            // Components order.
            base.HandleImportsSatisfied();

            foreach (var component in Components)
            {
                hcCmdLevel.AddCmd(component.Cmd);
            }
        }
    }
}
