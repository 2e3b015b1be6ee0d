/*
 * Builds the STAGEbox command level that is exported as a device command. Once imports are
 * satisfied, each imported ICommand component, such as AUTOGAIN and SHOWdevices, adds itself to
 * the one shared level, and BuildCmd returns that level.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteStageBox.Driver.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteStageBox.Driver
{
    [Export(typeof(IDeviceCommand))]
	sealed class StageBoxCommandLevel : InitComponentImporter<ICommand>, IDeviceCommand
	{
		readonly CmdLevel level = new CmdLevel("STAGEbox", "PRIRORA Network IO Stage Box commands.");

		public CmdBase BuildCmd()
		{
			return level;
		}

		protected override void HandleImportsSatisfied()
		{
			base.HandleImportsSatisfied();
			
			//Add components commands.
			foreach (var component in Components)
			{
				component.AddToLevel(level);
			}
		}
	}
}
