namespace PRIRORA.DisplayUtils
{
    using System;

    using NetworkTypes;

    /// <summary>
    /// Class to collate funcions relating to calculating null point from PrepareEventArgs and ValueEventArgs pairs.
    /// </summary>
    public static class DisplayNullValue
    {
        /// <summary>
        /// Min zone tolerance to be applied at the centre of the rotary range for gain/fader controls.
        /// </summary>
        public const double DefaultGainNullZoneTolerance = 0.049;

        /// <summary>
        /// Method to determine whether the given <paramref name="prepareArgs"/>/<paramref name="valueArgs"/> pair are close enough in value to show as being at the null point.
        /// </summary>
        /// <param name="prepareArgs">The PrepareEventArgs.</param>
        /// <param name="valueArgs">The ValueEventArgs.</param>
        /// <returns>A bool indicating whether the value is considered to be a null value.</returns>
        public static bool ValueIsAtNullPoint(PrepareEventArgs prepareArgs, ValueEventArgs valueArgs)
        {
            // No per-control override: the null value and tolerance come only from the prepare
            // args and the display mode.
            return ValueIsAtNullPoint(prepareArgs, valueArgs, null, null);
        }

        /// <summary>
        /// Method to determine whether the given <paramref name="prepareArgs"/>/<paramref name="valueArgs"/> pair are close enough in value to show as being at the null point.
        /// </summary>
        /// <param name="prepareArgs">The PrepareEventArgs.</param>
        /// <param name="valueArgs">The ValueEventArgs.</param>
        /// <param name="requestedNullValue">An overriden instance control specific Null value.</param>
        /// <param name="requestedNullZoneTolerance">An overriden instance control specific NullZone tolerance value.</param>
        /// <returns>A bool indicating whether the value is considered to be a null value.</returns>
        public static bool ValueIsAtNullPoint(PrepareEventArgs prepareArgs, ValueEventArgs valueArgs, double? requestedNullValue, double? requestedNullZoneTolerance)
        {
            // Numeric comparison needs both args to be the real variants. Any other combination,
            // including a mismatched pair, falls to the display mode check below.
            if (prepareArgs is RealPrepareEventArgs realPrepareArgs && valueArgs is RealValueEventArgs realValueArgs)
            {
                return RealValueIsAtNullPoint(realPrepareArgs, realValueArgs, requestedNullValue, requestedNullZoneTolerance);
            }

            switch (prepareArgs.DisplayAs)
            {
                // A twin LED ring reports its own centre state, so no numeric tolerance is
                // applied.
                case DisplayAs.TwinLedRingIntensity:
                    if (valueArgs is DawLedRingValueEventArgs valueArgs2)
                    {
                        return valueArgs2.CentreLedState;
                    }

                    break;
                default:
                    // Any other display mode without real values never counts as being at null.
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Method to determine whether the given <paramref name="realPrepareArgs"/>/<paramref name="realValueArgs"/> pair are close enough in value to show as being at the null point.
        /// </summary>
        /// <param name="realPrepareArgs">The RealPrepareEventArgs.</param>
        /// <param name="realValueArgs">The RealValueEventArgs.</param>
        /// <param name="requestedNullValue">An overriden instance control specific Null value.</param>
        /// <param name="requestedNullZoneTolerance">An overriden instance control specific NullZone tolerance value.</param>
        /// <returns>A bool indicating whether the value is considered to be a null value.</returns>
        public static bool RealValueIsAtNullPoint(RealPrepareEventArgs realPrepareArgs, RealValueEventArgs realValueArgs, double? requestedNullValue = null, double? requestedNullZoneTolerance = null)
        {
            var result = false;
            // A requested null value takes priority over the one in the prepare args. A NaN here
            // means "no null point".
            double nullValue = requestedNullValue ?? realPrepareArgs.NullValue;
            var currentValue = realValueArgs.RealValue;

            // Gain-cut displays without a declared null point treat 0 as their null.
            if (double.IsNaN(nullValue))
            {
                switch (realPrepareArgs.DisplayAs)
                {
                    case DisplayAs.GainCuts:
                    case DisplayAs.GainCutsWithSpecialMapping:
                        nullValue = 0;
                        break;
                    default:
                        break;
                }
            }

            // If there is still no null point, the result stays false, whatever tolerance was
            // requested.
            if (!double.IsNaN(nullValue))
            {
                double? nullValueZone;

                // A requested tolerance is used as given, in the same units as RealValue.
                if (requestedNullZoneTolerance.HasValue)
                {
                    nullValueZone = requestedNullZoneTolerance.Value;
                }
                else
                {
                    switch (realPrepareArgs.DisplayAs)
                    {
                        // dB and bargraph displays use a fixed absolute zone of 0.049, whatever
                        // their range.
                        case DisplayAs.Db:
                        case DisplayAs.Bargraph:
                        case DisplayAs.BargraphWithSpecialMapping:
                            nullValueZone = DefaultGainNullZoneTolerance;
                            break;
                        default:
                            nullValueZone = null;
                            break;
                    }

                    if (!nullValueZone.HasValue)
                    {
                        const double defaultNullFraction = 0.0025; // ~ 1 400th of full range
                        // Otherwise the zone is scaled to the range. For a range of -100 to +20 it
                        // is 0.0025 * 120 = 0.3. A zero range gives a zero zone, so nothing counts
                        // as null.
                        nullValueZone = defaultNullFraction * (realPrepareArgs.ScaledMax - realPrepareArgs.ScaledMin);
                    }
                }

                // The comparison is strict: a value exactly one zone width from null is not
                // treated as null.
                result = Math.Abs(currentValue - nullValue) < nullValueZone.Value;
            }

            return result;
        }
    }
}
