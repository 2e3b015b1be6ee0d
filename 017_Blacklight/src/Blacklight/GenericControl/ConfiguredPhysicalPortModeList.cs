/*
 * Registers a "LiSt" command that prints the configured PhysicalPortMode of each primary port
 * controller. List reads the mode from each primary driver's PhysicalPortMode object into a
 * dictionary keyed by a running counter. PrintModes writes one console line per entry. OnList
 * turns any exception into a printed message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class ConfiguredPhysicalPortModeList
	{
		/// <summary>
		/// The caller's sequence is kept as given and enumerated afresh on each command.
		/// </summary>
		private readonly IEnumerable<BlacklightPortController> controllers;

		public ConfiguredPhysicalPortModeList(CmdLevel parentCmdLevel, IEnumerable<BlacklightPortController> controllers)
		{
			PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
			this.controllers = controllers;
			parentCmdLevel.AddCmd(new Cmd("LiSt", "List the Configured PhysicalPortMode for all blacklight ports.",
				OnList));
		}

		private void OnList(UserArgumentValues arguments)
		{
			try
			{
				List(arguments);
			}
			catch (Exception e)
			{
				Console.WriteLine(
					"Encountered an error listing configuration of blacklight drivers' configured PhysicalPortMode: {0}",
					e.Message);
			}
		}

		public void List(UserArgumentValues arguments)
		{
			// Counts primary controllers only. Example: for [primary, secondary, primary], the
			// printed indices are 0 and 1, not 0 and 2.
			var commandIndex = 0;
			var commandArguments = new Dictionary<int, PhysicalPortMode>();
			foreach (var listComponent in controllers.Where(d => d is PrimaryBlacklightPortController))
			{
				// The cast relies on a primary controller always wrapping a
				// PrimaryBlacklightPortDriver, as its constructor requires.
				var blacklightPortMode = ((PrimaryBlacklightPortDriver) listComponent.Driver).PhysicalPortMode
					.PhysicalPortMode;
				commandArguments.Add(commandIndex++, blacklightPortMode);
			}

			PrintModes(commandArguments);
		}

		public void PrintModes(Dictionary<int, PhysicalPortMode> modes)
		{
			foreach (var index in modes.Keys)
			{
				var port = modes[index];
				Console.WriteLine(string.Format("BlacklightPortController at index {0} has Configured PhysicalPortMode: {1}",
					index, port));
			}
		}
	}
}
