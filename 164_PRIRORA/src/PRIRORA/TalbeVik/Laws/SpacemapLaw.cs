/*
 * Provides two control-to-value laws, each chosen by display type. The rate law splits both the
 * control span and the travel range into three linear segments. The middle third of the control
 * covers only the central tenth of travel, which gives finer control there, and the outer thirds
 * cover the rest. The spread law maps control position onto the travel span on a log10 curve
 * offset by one. Each law exposes its UseMe check statically and through ILaw.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.TalbeVik.Laws
{
    public class SpacemapRateLaw : ILaw
    {
        /// <summary>
        /// Fraction of half the travel range kept around the midpoint. With travel 0..100,
        /// midRateStart is 45 and midRateEnd is 55.
        /// </summary>
        private const double midRateRangeRatio = 0.1;
        /// <summary>
        /// Fraction of half the control span kept around its midpoint. With positions 0..300 the
        /// middle segment runs from 100 to 200.
        /// </summary>
        private const double midPositionCurve = 1 / 3.0;


        private readonly double minTravel;
        private readonly double maxTravel;
        private readonly double minEditControlPosition;
        private readonly double midRateStart;
        private readonly double midRateEnd;
        private readonly double minMidPosition;
        private readonly double maxMidPosition;
        private readonly double maxEditControlPosition;



        public SpacemapRateLaw(RealPrepareEventArgs args, double maxPosition, double minPosition)
        {
            maxTravel = args.TravelMax;
            minTravel = args.TravelMin;

            // These hold the full control ends, which bound the two outer segments.
            this.minMidPosition = minPosition;
            this.maxMidPosition = maxPosition;

            // The value breakpoints pair with the control breakpoints below, so the two
            // conversions invert each other segment by segment.
            midRateStart = MidPointWithRatio(minTravel, maxTravel, midRateRangeRatio);
            midRateEnd = MidMinusMidPointWithRatio(minTravel, maxTravel, midRateRangeRatio);
            minEditControlPosition = MidPointWithRatio(minMidPosition, maxMidPosition, midPositionCurve);
            maxEditControlPosition = MidMinusMidPointWithRatio(minMidPosition, maxMidPosition, midPositionCurve);
        }

        /// <summary>
        /// Convert a control position value to a specific value on the scale
        /// </summary>
        /// <param name="controlPosition"></param>
        /// <returns></returns>
        public double ControlToFunction(double controlPosition)
        {
            // A position exactly on a breakpoint goes to the upper segment, which yields the same
            // value there. Positions outside the span are extrapolated by the end segments, not
            // clamped. With control 0..300 and travel 0..100, position 50 gives 22.5 and position
            // 150 gives 50.
            if (controlPosition < minEditControlPosition)
            {
                return PositionConverter.Interpolate(controlPosition,
                    minMidPosition, minEditControlPosition,
                    minTravel, midRateStart);
            }
            if (controlPosition < maxEditControlPosition)
            {
                return PositionConverter.Interpolate(controlPosition,
                    minEditControlPosition, maxEditControlPosition,
                    midRateStart, midRateEnd);
            }
            return PositionConverter.Interpolate(controlPosition,
                maxEditControlPosition, maxMidPosition,
                midRateEnd, maxTravel);
        }

        /// <summary>
        /// Convert a value on the scale to a control position
        /// </summary>
        /// <param name="functionValue"></param>
        /// <returns></returns>
        public double FunctionToControl(double functionValue)
        {
            // Mirrors ControlToFunction on the value axis. With the same ranges, value 50 gives
            // 100 + 0.5 * 100 = 150.
            if (functionValue < midRateStart)
            {
                return PositionConverter.Interpolate(functionValue,
                    minTravel, midRateStart,
                    minMidPosition, minEditControlPosition);
            }
            if (functionValue < midRateEnd)
            {
                return PositionConverter.Interpolate(functionValue,
                    midRateStart, midRateEnd,
                    minEditControlPosition, maxEditControlPosition);
            }
            return PositionConverter.Interpolate(functionValue,
                midRateEnd, maxTravel,
                maxEditControlPosition, maxMidPosition);
        }

        /// <summary>
        /// Point that lies ratio of the half-span below the midpoint. For 0..100 with ratio 0.1,
        /// mid is 50 and the result is 45.
        /// </summary>
        private double MidPointWithRatio(double minValue, double maxValue, double ratio)
        {
            double mid = (maxValue - minValue) / 2;
            return (mid - (mid * ratio)) + minValue;
        }

        /// <summary>
        /// Mirror of MidPointWithRatio above the midpoint. For 0..100 with ratio 0.1 it returns 55.
        /// </summary>
        private double MidMinusMidPointWithRatio(double minValue, double maxValue, double ratio)
        {
            double mid = (maxValue - minValue) / 2;
            return (mid + (mid * ratio)) + minValue;
        }

        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return prepareEventArgs.DisplayAs == DisplayAs.SLIDER_RATE;
        }
        /// <summary>
        /// Forwards to the static check, so the same test works with or without an instance.
        /// </summary>
        bool ILaw.UseMe(PrepareEventArgs args)
        {
            return UseMe(args);
        }
    }

    public class SpacemapSpreadLaw : ILaw
    {
        private readonly double maxTravel;
        private readonly double controlRange;

        public SpacemapSpreadLaw(RealPrepareEventArgs args, double maxPosition, double minPosition)
        {
            // Only the two spans are kept. The offsets do not enter either conversion, so
            // positions from 0 to controlRange give values from 0 to the travel span.
            maxTravel = args.TravelMax - args.TravelMin;
            controlRange = maxPosition - minPosition;

        }

        /// <summary>
        /// Convert a control position value to a specific value on the scale
        /// </summary>
        /// <param name="controlPosition"></param>
        /// <returns></returns>
        public double ControlToFunction(double controlPosition)
        {
            // Adding one before the log and subtracting it after maps position 0 to 0 and
            // controlRange to the full span. With span 99 and range 10, position 5 gives 10^(0.5 *
            // 2) - 1 = 9.
            return  Math.Pow(10, (controlPosition / controlRange) * Math.Log10(maxTravel + 1)) -1;
        }

        /// <summary>
        /// Convert a value on the scale to a control position
        /// </summary>
        /// <param name="functionValue"></param>
        /// <returns></returns>
        public double FunctionToControl(double functionValue)
        {
            // Inverse of ControlToFunction. Value 9 with span 99 and range 10 gives log10(10) /
            // log10(100) * 10 = 5.
            return (Math.Log10(functionValue + 1) / Math.Log10(maxTravel + 1)) * controlRange;
        }

        public static bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return prepareEventArgs.DisplayAs == DisplayAs.SLIDER_SPREAD;
        }

        bool ILaw.UseMe(PrepareEventArgs args)
        {
            return UseMe(args);
        }
    }
}
