using PRIRORA.NetworkTypes.IODevice;
using System;

namespace PRIRORA.DisplayUtils
{
    public static class AesOutputPairRateNames
    {
        /// <summary>
        /// Throws ArgumentOutOfRangeException for any rate without a case, so any new enum member
        /// needs a case here.
        /// </summary>
        public static string FullDisplayName(this AesOutputPairSettings.Rate rate)
        {
            switch (rate)
            {
                case AesOutputPairSettings.Rate.ratedefault:
                    return "Default";
                case AesOutputPairSettings.Rate.rate1x:
                    return "x1";
                case AesOutputPairSettings.Rate.rate2x:
                    return "x2";
                case AesOutputPairSettings.Rate.rate4x:
                    return "x4";
                default:
                    throw new ArgumentOutOfRangeException(nameof(rate));
            }
        }
    }
}
