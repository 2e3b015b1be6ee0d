/*
 * Maps each AES output pair rate to its display text, with lowercase multipliers for X1, X2 and
 * X4.
 */
using PRIRORA.NetworkTypes.IODevice;
using System;

namespace PRIRORA.DisplayUtils
{
    public static class AesOutputPairRateNames
    {
        public static string FullDisplayName(this AesOutputPairSettings.Rate rate)
        {
            switch (rate)
            {
                case AesOutputPairSettings.Rate.Default:
                    return "Default";
                case AesOutputPairSettings.Rate.X1:
                    return "x1";
                case AesOutputPairSettings.Rate.X2:
                    return "x2";
                case AesOutputPairSettings.Rate.X4:
                    return "x4";
                default:
                    // Unlike the AutoSection names, which fall back to ToString(), an unlisted
                    // rate value throws ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(rate));
            }
        }
    }
}
