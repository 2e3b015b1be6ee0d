using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Functions for determining if a received value lies in an 'end zone', beyond the
    /// scaled range of the control.
    /// </summary>
    public static class DisplayEndZoneValue
    {
        /// <summary>Check if a value lies in an end zone.</summary>
        /// <returns>True if the value lies past the midpoint between the scaled and travel limits.</returns>
        public static bool ValueIsInAnEndZone(PrepareEventArgs prepareArgs, ValueEventArgs valueArgs)
        {
            bool inEndZone = false;

            if (prepareArgs is RealPrepareEventArgs realPrepareArgs)
            {
                if (valueArgs is RealValueEventArgs realValueArgs)
                {
                    // The lower end zone exists only when travel reaches below the scaled range.
                    // For example, with TravelMin -20 and ScaledMin 0, values below -10 count as
                    // in the zone.
                    if (realPrepareArgs.TravelMin < realPrepareArgs.ScaledMin &&
                        realValueArgs.RealValue < ((realPrepareArgs.ScaledMin + realPrepareArgs.TravelMin) / 2.0))
                    {
                        inEndZone = true;
                    }
                    else if (realPrepareArgs.TravelMax > realPrepareArgs.ScaledMax &&
                        realValueArgs.RealValue > ((realPrepareArgs.ScaledMax + realPrepareArgs.TravelMax) / 2.0))
                    {
                        inEndZone = true;
                    }
                }
            }

            // Returns false when either argument is not the Real variant.
            return inEndZone;
        }
    }
}
