/*
 * Creates the partial and full hibernation time settings and the hibernate-on-timeout switch, but
 * only when the surface hibernation option is set; otherwise nothing is created.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.InputMonitor;
using RalneRen;

namespace PRIRORA.RalneRen.Hibernation
{
	public static class HibernationFunctions
	{
		/// <summary>
		/// Times are in milliseconds. Partial hibernation passes 600000 (10 minutes) as the
		/// default, 60000 as the minimum and 7200000 as the maximum. Full hibernation passes
		/// 1800000 (30 minutes), 300000 and 14400000 (4 hours).
		/// </summary>
		private const int PartialHibernationDefaultTime = 10 * 60 * 1000;
		private const int PartialHibernationMinimumTime = 60 * 1000;
		private const int PartialHibernationMaximumTime = 2 * 60 * 60 * 1000;
		private const int FullHibernationDefaultTime = 30 * 60 * 1000;
		private const int FullHibernationMinimumTime = 5 * 60 * 1000;
		private const int FullHibernationMaximumTime = 4 * 60 * 60 * 1000;

		public static void MakeFunctions()
		{
			if (Options.Options.SupportsSurfaceHibernation)
			{
				new InputTimeFunction(
					"PartialTileHibernationTime",
					AssignerRegularity.RegularInstance,
					0,
					0,
					new[] { "Part", "Partial Hibernation" },
					FileStorageFileId.UndefinedConfigFileId,
					new RealValueEventArgs(PartialHibernationDefaultTime),
					PartialHibernationMinimumTime,
					PartialHibernationMaximumTime);

				new InputTimeFunction(
					"FullTileHibernationTime",
					AssignerRegularity.RegularInstance,
					0,
					0,
					new[] { "Full", "Full Hibernation" },
					FileStorageFileId.UndefinedConfigFileId,
					new RealValueEventArgs(FullHibernationDefaultTime),
					FullHibernationMinimumTime,
					FullHibernationMaximumTime);

				new HibernateScreensEnabledFunction("HibernateScreensOnTimeout", AssignerRegularity.RegularInstance, 0, 0, FileStorageFileId.UndefinedConfigFileId);
			}
		}
	}
}
