/*
 * Collects every imported diagnostic command under one "HC" command level and hands that level out
 * as the device's command. Commands are added once composition reports the imports satisfied, so
 * the level only holds them after that step; BuildCmd always returns the same level instance.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteHC.Bridge.Diagnostics;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteHC.Bridge
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IDeviceCommand))]
    internal sealed class DanteHcDeviceCommand : InitComponentImporter<ICommand>, IDeviceCommand
    {
        private readonly CmdLevel hcCommandLevel = new CmdLevel("HC", "PRIRORA Dante HC commands.");

        public CmdBase BuildCmd()
        {
            return hcCommandLevel;
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            foreach (ICommand component in Components)
            {
                // Each component's Cmd is read here, so a component whose Cmd getter throws fails
                // this import step.
                hcCommandLevel.AddCmd(component.Cmd);
            }
        }
    }
}
