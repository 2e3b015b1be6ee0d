/*
 * Registers an argument-free command that writes every device hosted by DanteDevicesHost to the
 * console through its ToString, one WriteLine per device. Unlike AUTOGAIN, it does not filter by
 * driver type.
 */
using System;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.DanteStageBox.Driver.Diagnostics;

using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.IODevice;

namespace DanteStageBox.Driver
{
	 [Export(typeof(ICommand))]
	 class ShowDevicesCommand : ICommand
	 {
	 	public const string CommandName = "SHOWdevices";
	 	public const string CommandDescription = "Shows all stage boxes.";
		 
		public void AddToLevel(CmdLevel level)
		{
			level.AddCmd(new Cmd(CommandName, CommandDescription, ShowDevices));
		}

		void ShowDevices(UserArgumentValues args)
		{
			foreach (var device in DanteDevicesHost.Instance.HostedDevices)
			{
				Console.WriteLine(device);
			}
		}
	}
}
