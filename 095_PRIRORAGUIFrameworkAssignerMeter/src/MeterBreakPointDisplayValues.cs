/*
 * Converts the warning and caution break points, given in dB, into meter positions. It produces
 * either pixel offsets for a given display height or fill ratios for brush gradients. Each dB
 * value is read from the system settings viewer when that viewer exists and meter colour break
 * points are enabled. Otherwise the dB values fall back to -9 and -18. A break point counts as
 * disabled only when settings are present and its enabled flag is false.
 * MeterTableScale.GetMeterFill converts dB into the fraction of the meter that is filled.
 */
using JetBrains.Annotations;
using Options;
using PRIRORA.MeterSlotsLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	/// <summary>
	/// This holds pixel offsets measured from the full-scale end, as computed in
	/// GetBreakPointHeights, together with each break point's disabled flag.
	/// </summary>
	public struct BreakPointHeightInfo
	{
		public readonly double WarningBpHeight;
		public readonly double CautionBpHeight;
		public readonly bool WarningBpDisabled;
		public readonly bool CautionBpDisabled;

		public BreakPointHeightInfo([UsedImplicitly] double warningHeight, [UsedImplicitly] double cautionHeight,
			[UsedImplicitly] bool warningDisabled, [UsedImplicitly] bool cautionDisabled)
		{
			WarningBpHeight = warningHeight;
			CautionBpHeight = cautionHeight;
			WarningBpDisabled = warningDisabled;
			CautionBpDisabled = cautionDisabled;
		}
	}

	/// <summary>
	/// This holds fill ratios for gradient stops. A disabled break point carries a ratio of 0.0.
	/// </summary>
	public struct SectionBreakPoints
	{
		public readonly double WarningPoint;
		public readonly double CautionPoint;
		public readonly bool WarningPointDisabled;
		public readonly bool CautionPointDisabled;

		public SectionBreakPoints(double warningPoint, double cautionPoint, bool warningDisabled, bool cautionDisabled)
		{
			WarningPoint = warningPoint;
			CautionPoint = cautionPoint;
			WarningPointDisabled = warningDisabled;
			CautionPointDisabled = cautionDisabled;
		}
	}

	public static class MeterBreakPointDisplayValues
	{
		private const double defaultWarningBreakPointDb = -9;
		private const double defaultCautionBreakPointDb = -18;

		public static BreakPointHeightInfo GetBreakPointHeights(double maxDisplayHeight, MeterDisplayType displayType)
		{
			double warningBreakPointDb = GetWarningBreakPointDbValue();
			double cautionBreakPointDb = GetCautionBreakPointDbValue();

			// The height is the display height minus the filled part. For example, a height of 200
			// and a fill of 0.75 give 200 - 150 = 50.
			double warningBreakPointHeight = maxDisplayHeight - (maxDisplayHeight * MeterTableScale.GetMeterFill(warningBreakPointDb, displayType));
			double cautionBreakPointHeight = maxDisplayHeight - (maxDisplayHeight * MeterTableScale.GetMeterFill(cautionBreakPointDb, displayType));

			// Heights are computed even for disabled break points. Callers must check the flags
			// before using them.
			return new BreakPointHeightInfo(warningBreakPointHeight, cautionBreakPointHeight,
				GetIsWarningBreakPointDisabled(), GetIsCautionBreakPointDisabled());
		}


		/// <summary>
		/// Used by the display, this is for the brush gradients, works same for vertical and horizontal meters
		/// </summary>
		/// <param name="displayType"></param>
		/// <returns></returns>
		public static SectionBreakPoints GetSectionBreakPoints(MeterDisplayType displayType)
		{
			var warningBreakPointDisabled = GetIsWarningBreakPointDisabled();
			var cautionBreakPointDisabled = GetIsCautionBreakPointDisabled();
			double warningBreakPointDb = GetWarningBreakPointDbValue();
			double cautionBreakPointDb = GetCautionBreakPointDbValue();

			// A disabled break point skips the scale lookup and reports 0.0.
			double warningBreakPointRatio = warningBreakPointDisabled ? 0.0 : MeterTableScale.GetMeterFill(warningBreakPointDb, displayType);
			double cautionBreakPointRatio = cautionBreakPointDisabled ? 0.0 : MeterTableScale.GetMeterFill(cautionBreakPointDb, displayType);

			return new SectionBreakPoints(warningBreakPointRatio, cautionBreakPointRatio, warningBreakPointDisabled, cautionBreakPointDisabled);
		}

		public static double GetWarningBreakPointDbValue()
		{
            if (RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer != null && Options.Options.HasMeterColourBreakPoints)
            {
                // MeterBreakPoints is indexed by the BreakPointType value. Item2 holds the dB
                // setting and Item1 holds the enabled flag.
                return RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[(int)BreakPointType.Warning].Item2.GetRealValue();
            }
			return -9.0;
		}

		public static double GetCautionBreakPointDbValue()
		{
            if (RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer != null && Options.Options.HasMeterColourBreakPoints)
            {
                return RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[(int)BreakPointType.Caution].Item2.GetRealValue();
            }
			return -18.0;
		}

		public static bool GetIsWarningBreakPointDisabled()
		{
            // Without a settings viewer, or with the break point option off, this returns false,
            // so the default break points are always shown.
            return RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer != null
                   && Options.Options.HasMeterColourBreakPoints && !RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[(int)BreakPointType.Warning].Item1.GetBoolValue();
		}

		public static bool GetIsCautionBreakPointDisabled()
		{
            return RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer != null
                   && Options.Options.HasMeterColourBreakPoints && !RalneRen.Platform.SettingsViewer.SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints[(int)BreakPointType.Caution].Item1.GetBoolValue();
		}
	}
}
