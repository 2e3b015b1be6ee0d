using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Gives a short label for the special endpoint values of some display kinds, or null so that
    /// the caller uses the number.
    /// </summary>
    public static class ValueLabels
    {
        public static string ValueLabel(this DisplayAs displayAs, double value)
        {
            // Values are compared exactly, so for StereoPosition -1 gives "L" but 0.5 or -0.999
            // give null.
            if (displayAs == DisplayAs.StereoPosition || displayAs == (DisplayAs)147)
            {
                if (value == -1) return "L";
                if (value == 0) return "C";
                if (value == 1) return "R";
            }
            else if (displayAs == DisplayAs.MsBlend)
            {
                if (value == 0) return "F";
                if (value == 1) return "R";
            }
            else if (displayAs == DisplayAs.BaBlend)
            {
                if (value == 0) return "B";
                if (value == 1) return "T";
            }
            else if (displayAs == DisplayAs.LedRingAutoManualBehaviour)
            {
                if (value == 0) return "Fast";
                if (value == 1) return "Slow";
            }
            else if (displayAs == DisplayAs.AutoPanLfoRate && FXConstants.AutoPanLfoStepsIsConsideredInfinite((int)value))
            {
                return "∞";
            }

            return null;
        }
    }
}
