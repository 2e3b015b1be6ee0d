/*
 * Registers a "Set" command that writes a PhysicalPortMode into the physical-mode object of the
 * primary port driver at a given index. Set parses the index and the mode, then looks up the
 * controller. A missing controller or an invalid mode prints a message and stops before any
 * assignment. A secondary controller at the index is silently skipped. OnSet wraps Set so that any
 * exception becomes a console message.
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
	internal class PhysicalPortModeSetter
	{
		private readonly IEnumerable<BlacklightPortController> controllers;

		public PhysicalPortModeSetter(CmdLevel parentCmdLevel, IEnumerable<BlacklightPortController> controllers)
		{
			PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
			this.controllers = controllers;
			// Formatted once, for the help text only. Validity is rechecked against
			// ValidPhysicalPortModes on each Set.
			var allEntriesOfBlacklightPortModes =
				BlacklightPortModeHelper.DisplayValidPhysicalPortModes();
			var arguments = new Argument[]
			{
				new MandatoryArgument("index",
					"BlacklightPortController index in collection of all available BlacklightPortControllers."),
				new MandatoryArgument("mode",
					"Configured PhysicalPortMode to set from one of the following valid PhysicalPortModes: " +
					allEntriesOfBlacklightPortModes + ".")
			};
			parentCmdLevel.AddCmd(new Cmd("Set",
				"Set the Configured PhysicalPortMode for the BlacklightPortController at specified index.", OnSet,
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
				Console.WriteLine("Encountered an error setting Configured PhysicalPortMode: {0}", e.Message);
			}
		}

		public void Set(UserArgumentValues arguments)
		{
			int index;
			arguments.GetInt32ValueForArgument("index", out index);
			PhysicalPortMode mode;
			arguments.GetEnumValueForArgument("mode", out mode);
			// The index is a position in the whole controller sequence, secondaries included.
			var listComponent = GetController(index);
			if (listComponent == null)
				return;
			// Done after the lookup, so a bad index is reported before a bad mode.
			if (!BlacklightPortModeHelper.ValidPhysicalPortModes().Contains(mode))
			{
				Console.WriteLine(string.Format("PhysicalPortMode: {0} is not currently valid.", mode));
				return;
			}

			// No output is printed when the controller at the index is not a primary controller.
			if (listComponent is PrimaryBlacklightPortController blacklightPortController)
			{
				((PrimaryBlacklightPortDriver) blacklightPortController.Driver).PhysicalPortMode
					.PhysicalPortMode = mode;
				Console.WriteLine(string.Format("Updating BlacklightPortController at index {0} to PhysicalPortMode.{1}",
					index, mode));
			}
		}

		/// <summary>
		/// Turns ElementAt's ArgumentOutOfRangeException into a printed message and a null result.
		/// Example: with two controllers, index 2 prints that the controller does not exist.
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
