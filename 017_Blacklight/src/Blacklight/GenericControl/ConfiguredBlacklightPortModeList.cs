/*
 * Registers a "LiSt" command that prints the configured BlacklightPortMode of each primary port
 * controller. List gathers the modes into a dictionary keyed by a running counter. PrintModes
 * writes one console line per entry. OnList catches any exception and prints its message.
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
	internal class ConfiguredBlacklightPortModeList
	{
		/// <summary>
		/// Keeps the caller's sequence without copying it, so the sequence is enumerated again on
		/// every command.
		/// </summary>
		private readonly IEnumerable<BlacklightPortController> controllers;

		public ConfiguredBlacklightPortModeList(CmdLevel parentCmdLevel, IEnumerable<BlacklightPortController> controllers)
		{
			PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
			this.controllers = controllers;
			parentCmdLevel.AddCmd(new Cmd("LiSt", "List the Configured BlacklightPortMode for all blacklight ports.",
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
					"Encountered an error listing configuration of blacklight drivers' configured BlacklightPortMode: {0}",
					e.Message);
			}
		}

		public void List(UserArgumentValues arguments)
		{
			// The counter advances only for primary controllers, so the printed index is a
			// position among primaries. Example: with controllers [secondary, primary, primary],
			// the two primaries print as index 0 and index 1.
			var commandIndex = 0;
			var commandArguments = new Dictionary<int, BlacklightPortMode>();
			foreach (var listComponent in controllers.Where(d => d is PrimaryBlacklightPortController))
			{
				// The cast relies on the PrimaryBlacklightPortController constructor, which only
				// accepts a PrimaryBlacklightPortDriver.
				var blacklightPortMode = ((PrimaryBlacklightPortDriver) listComponent.Driver)
					.ConfiguredBlacklightPortMode.BlacklightPortMode;
				commandArguments.Add(commandIndex++, blacklightPortMode);
			}

			PrintModes(commandArguments);
		}

		public void PrintModes(Dictionary<int, BlacklightPortMode> modes)
		{
			foreach (var index in modes.Keys)
			{
				var port = modes[index];
				Console.WriteLine(string.Format("BlacklightPortController at index {0} has Configured BlacklightPortMode: {1}",
					index, port));
			}
		}
	}
}
