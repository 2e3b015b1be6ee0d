/*
 * Registers a "LiStModes" command. It prints the valid configured port modes as formatted for
 * display by BlacklightPortModeHelper. OnListModes wraps the work so that an exception is reported
 * as a console message and does not escape the command handler.
 */
using System;
using System.Collections.Generic;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class BlacklightPortModeList
	{
		public BlacklightPortModeList(CmdLevel parentCmdLevel)
		{
			PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
			parentCmdLevel.AddCmd(new Cmd("LiStModes",
				"List all entries of enum BlacklightPortMode.",
				OnListModes));
		}

		private static void OnListModes(UserArgumentValues arguments)
		{
			try
			{
				ListModes(arguments);
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered an error listing all entries of enum BlacklightPortMode: {0}",
					e.Message);
			}
		}

		/// <summary>
		/// The arguments are ignored. Calling ListModes or PrintModes directly bypasses the
		/// wrapper, so exceptions are not caught on that path.
		/// </summary>
		public static void ListModes(UserArgumentValues arguments) => PrintModes();

		public static void PrintModes() =>
			Console.WriteLine("BlacklightPortMode enum entries: " +
			                  BlacklightPortModeHelper.DisplayValidConfiguredBlacklightPortModes());
	}
}
