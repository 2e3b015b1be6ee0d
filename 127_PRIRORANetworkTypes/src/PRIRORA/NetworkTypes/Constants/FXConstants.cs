namespace PRIRORA.NetworkTypes.Constants
{
    public static class FXConstants
    {
        /// <summary>The step count that stands for an endless (smooth) LFO; typed "Infinity" parses to it.</summary>
        public const int AutoPanLfoStepsInfinite = int.MaxValue;

        public static bool AutoPanLfoStepsIsConsideredInfinite(int steps)
        {
            return steps >= AutoPanLfoStepsInfinite;
        }
    }
}
