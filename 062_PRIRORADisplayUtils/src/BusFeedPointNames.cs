/*
 * Gets a BusFeedPoint's display name from the UtilsLib ToDescription extension instead of from a
 * table here.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DisplayUtils
{
    public static class BusFeedPointNames
    {
        public static string FullDisplayName(this BusFeedPoint busFeedPoint)
        {
            return busFeedPoint.ToDescription();
        }
    }
}
