/*
 * Registers a "Set" command with an index and a mode. The command writes the chosen
 * BlacklightPortMode into the configured-mode object of the primary port driver at that index. Set
 * reads both arguments and looks up the controller with GetController. It then rejects any mode
 * missing from BlacklightPortModeHelper's current valid list, and only after that assigns it. Each
 * rejection prints a message and returns. OnSet wraps Set so that any exception is printed instead
 * of propagated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class ConfiguredBlacklightPortModeSetter
	{
		private readonly IEnumerable<BlacklightPortController> controllers;

		public ConfiguredBlacklightPortModeSetter(CmdLevel parentCmdLevel, IEnumerable<BlacklightPortController> controllers)
		{
			PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
			this.controllers = controllers;
			// This text is built once, for the help string only. Set rechecks validity against
			// ValidConfiguredBlacklightPortModes every time it runs.
			var allEntriesOfBlacklightPortModes =
				BlacklightPortModeHelper.DisplayValidConfiguredBlacklightPortModes();
			var arguments = new Argument[]
			{
				new MandatoryArgument("index",
					"BlacklightPortController index in collection of all available BlacklightPortControllers."),
				new MandatoryArgument("mode",
					"Configured BlacklightPortMode to set from one of the following valid BlacklightPortModes: " +
					allEntriesOfBlacklightPortModes + ".")
			};
			parentCmdLevel.AddCmd(new Cmd("Set",
				"Set the Configured BlacklightPortMode for the BlacklightPortController at specified index.", OnSet,
				arguments));
		}

		private void OnSet(UserArgumentValues arguments)
		{
			try
			{
				Set(arguments);
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered an error setting Configured BlacklightPortMode: {0}", e.Message);
			}
		}

		public void Set(UserArgumentValues arguments)
		{
			int index;
			arguments.GetInt32ValueForArgument("index", out index);
			BlacklightPortMode mode;
			arguments.GetEnumValueForArgument("mode", out mode);
			// The index counts all controllers in sequence order, primary and secondary alike.
			var listComponent = GetController(index);
			if (listComponent == null)
				return;
			// Checked after the lookup, so a missing controller is reported before an invalid
			// mode.
			if (!BlacklightPortModeHelper.ValidConfiguredBlacklightPortModes().Contains(mode))
			{
				Console.WriteLine(string.Format("BlacklightPortMode: {0} is not currently valid.", mode));
				return;
			}

			// If the index points at a secondary controller, it passes both checks but nothing is
			// changed and nothing is printed.
			if (listComponent is PrimaryBlacklightPortController blacklightPortController)
			{
				((PrimaryBlacklightPortDriver) blacklightPortController.Driver).ConfiguredBlacklightPortMode
					.BlacklightPortMode = mode;
				Console.WriteLine(string.Format("Updating BlacklightPortController at index {0} to BlacklightPortMode.{1}",
					index, mode));
			}
		}

		/// <summary>
		/// ElementAt throws ArgumentOutOfRangeException for an index below zero or at or past the
		/// end. That exception becomes a console message and a null result. Example: with three
		/// controllers, index 3 or -1 prints that the controller does not exist, and Set then
		/// returns.
		/// </summary>
		private BlacklightPortController GetController(int index)
		{
			BlacklightPortController blacklightPortController;
			try
			{
				blacklightPortController = controllers.ElementAt(index);
			}
			catch (ArgumentOutOfRangeException)
			{
				blacklightPortController = null;
				Console.WriteLine(string.Format("BlacklightPortController at index {0} does not exist.", index));
			}

			return blacklightPortController;
		}
	}
}
