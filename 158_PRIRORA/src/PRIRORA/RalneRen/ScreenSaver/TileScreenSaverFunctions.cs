/*
 * Creates the screen saver time setting and the tile screen saver enable switch. The assert
 * expects this to run only when the tile screen saver option is set.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.InputMonitor;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.ScreenSaver
{
	public static class TileScreenSaverFunctions
	{
		/// <summary>
		/// Values are in milliseconds. The default 1200000 is 20 minutes, and 60000 (1 minute) and
		/// 7200000 (2 hours) are passed as the minimum and maximum.
		/// </summary>
		private const int ScreenSaverTimeDefaultTime = 20 * 60 * 1000;
		private const int ScreenSaverTimeMinimumTime = 60 * 1000;
		private const int ScreenSaverTimeMaximumTime = 2 * 60 * 60 * 1000;

		public static void MakeFunctions()
		{
			PriroraAssert.Assert(Options.Options.SupportsTileScreenSaver,
				"Creating TileScreenSaver time function when TileScreenSaver is not enabled");

			new InputTimeFunction(
				"ScreenSaverTime",
				AssignerRegularity.RegularInstance,
				0,
				0,
				new[] { "ScrT", "Scr Svr Time", "Screen Saver Time" },
				FileStorageFileId.UndefinedConfigFileId,
				new RealValueEventArgs(ScreenSaverTimeDefaultTime),
				ScreenSaverTimeMinimumTime,
				ScreenSaverTimeMaximumTime);

			new InputManagerEnabledFunction(
					"TileScreenSaverEnabled",
					AssignerRegularity.RegularInstance,
					0,
					0,
					new[] { "TScr", "TileScrSvr", "Tile Screen Saver Enabled" },
					FileStorageFileId.UndefinedConfigFileId
				);
		}
	}
}
