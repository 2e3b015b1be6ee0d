/*
 * Registers a "LiStPorts" console command under the given command level. The command prints a
 * table with one row for each controller passed in. Each row shows the driver's system name,
 * fitted state, lock status and active state.
 */
using System;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class BlacklightPortList
	{
		private readonly BlacklightPortController[] controllers;

		public BlacklightPortList(CmdLevel parentCmdLevel, System.Collections.Generic.IEnumerable<BlacklightPortController> controllers)
		{
			PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
			// The controllers are copied into an array once, so later changes to the caller's
			// sequence do not change what the command lists.
			this.controllers = controllers.ToArray();
			parentCmdLevel.AddCmd(new Cmd("LiStPorts", "List information about all blacklight ports.", ListPorts));
		}

		/// <summary>
		/// Static and shared by all instances. Each column reads its cell from the controller's
		/// Driver at the moment Tabulate runs, so every listing shows current values.
		/// </summary>
		private static readonly Tabulator<BlacklightPortController> portTabulator = new Tabulator<BlacklightPortController>(
			new ColumnDefinition<BlacklightPortController>("Name",
				c => c.Driver.SystemName),
			new ColumnDefinition<BlacklightPortController>("Is Fitted",
				c => c.Driver.IsFitted),
			new ColumnDefinition<BlacklightPortController>("Lock Status",
				c => c.Driver.LockStatus),
			new ColumnDefinition<BlacklightPortController>("Is Active",
				c => c.Driver.IsActive)
		);

		private void ListPorts(UserArgumentValues arguments)
		{
			Console.WriteLine(portTabulator.Tabulate(controllers, false));
		}
	}
}
