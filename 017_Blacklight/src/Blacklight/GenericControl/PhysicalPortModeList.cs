/*
 * Registers a "LiStModes" command that prints the valid physical port modes as formatted by
 * BlacklightPortModeHelper. Any exception is caught in OnListModes and printed.
 */
using System;
using PRIRORA.Blacklight.GenericControl;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace Blacklight.GenericControl
{
	internal class PhysicalPortModeList
	{
		public PhysicalPortModeList(CmdLevel parentCmdLevel)
		{
			PriroraAssert.Assert(parentCmdLevel != null, "parentCmdLevel != null");
			parentCmdLevel.AddCmd(new Cmd("LiStModes", "List all entries of enum PhysicalPortMode.", OnListModes));
		}

		private static void OnListModes(UserArgumentValues arguments)
		{
			try
			{
				ListModes(arguments);
			}
			catch (Exception e)
			{
				Console.WriteLine("Encountered an error listing all entries of enum PhysicalPortModes: {0}", e.Message);
			}
		}

		/// <summary>
		/// The arguments are ignored. Direct callers of ListModes or PrintModes get no exception
		/// handling.
		/// </summary>
		public static void ListModes(UserArgumentValues arguments) => PrintModes();

		public static void PrintModes() =>
			Console.WriteLine("Valid PhysicalPortMode enum entries: " +
			                  BlacklightPortModeHelper.DisplayValidPhysicalPortModes());
	}
}
