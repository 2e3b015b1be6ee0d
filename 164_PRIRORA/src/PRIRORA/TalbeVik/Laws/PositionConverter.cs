using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using TalbeVik;

namespace PRIRORA.TalbeVik.Laws
{
    /// <summary>
    /// Provides position conversion between control position and
    /// value based on a scale.
    ///
    /// Supported scale types:
    /// - LOG: logarithmic curve
    /// - POWER: power curve using the skew as exponent
    /// - BACKEMF: power curve mirrored around the middle of the range
    /// - SPACEMAP: may be accelerated towards the ends of the range
    /// Any other scale type is interpolated linearly.
    /// </summary>
    public class PositionConverter : ILaw
    {
        private static readonly SeverityTraceSource mySource = new SeverityTraceSource("PositionConverter");

        private readonly LinearAccelerator scaleAccelerator;
        private readonly double minTravel;
        private readonly double maxTravel;
        private readonly double minValue;
        private readonly double maxValue;
        private readonly ScaleType scaleType;
        private readonly bool invert;
        private readonly double exponent;
        private readonly double minControlPosition;
        private readonly double maxControlPosition;
        private readonly double minEditControlPosition;
        private readonly double maxEditControlPosition;

        public PositionConverter(RealPrepareEventArgs prepareEventArgs,
            double maxControlPosition,
            double minControlPosition=0,
            double controlEndZonePercentage=0.25)
        {
            minTravel = prepareEventArgs.TravelMin;
            maxTravel = prepareEventArgs.TravelMax;
            minValue = prepareEventArgs.ScaledMin;
            maxValue = prepareEventArgs.ScaledMax;
            scaleType = prepareEventArgs.MappingScale;
            invert = prepareEventArgs.TravelInverted;
            exponent = prepareEventArgs.Skew;

            this.minControlPosition = minControlPosition;
            this.maxControlPosition = maxControlPosition;

            // controlEndZonePercentage is a percent: 0.25 reserves 0.25% of the control span at
            // each end, not a quarter. For a 0..1000 span that is 2.5 units.
            double lowerEdit=controlEndZonePercentage * (maxControlPosition-minControlPosition)/(100);

            // An end zone is only reserved when the scaled range sits inside the travel range.
            // Positions inside that zone then snap to TravelMin or TravelMax.
            if (minValue > minTravel) //matrix, delays, ect
            {
                minEditControlPosition = this.minControlPosition + lowerEdit;
            }
            else
            {
                minEditControlPosition = this.minControlPosition;
            }

            if (maxValue < maxTravel)//cuts and positioning
            {
                this.maxEditControlPosition = this.maxControlPosition - lowerEdit;
            }
            else
            {
                this.maxEditControlPosition = this.maxControlPosition;
            }

            if (!double.IsNaN(prepareEventArgs.AccelerateBelow) || !double.IsNaN(prepareEventArgs.AccelerateAbove))
            {
                if (scaleType == ScaleType.SPACEMAP)
                {
                    // The accelerator maps the full control span, not the edit span, so end zones
                    // are ignored for SPACEMAP with acceleration. If only one of AccelerateBelow
                    // or AccelerateAbove is set, only that end is accelerated.
                    scaleAccelerator = new LinearAccelerator(
                        this.minControlPosition,
                        this.maxControlPosition,
                        minValue,
                        maxValue,
                        acceleratorInputBelow: prepareEventArgs.AccelerateBelow,
                        acceleratorInputAbove: prepareEventArgs.AccelerateAbove);
                }
                else
                {
                    mySource.TraceEvent(TraceEventType.Error, 0, "Scale type {0} does not currently support acceleration", scaleType );
                }
            }

            if (scaleType == ScaleType.LOG)
            {
                // Only a range that spans or touches 0 is rejected. A range that is entirely
                // negative passes, and LogInterpolate's ratio max/min is positive for it.
                if (minValue <= 0.0 && maxValue >= 0.0)
                {
                    mySource.TraceEvent(TraceEventType.Error, 0, "Logarithmic scaling cannot be used with value range which includes 0.0");
                    mySource.TraceEvent(TraceEventType.Error, 0, "StackTrace:\n{0}", Environment.StackTrace);
                    throw new ArgumentOutOfRangeException(nameof(prepareEventArgs), prepareEventArgs, "Scaled Range for logarithmic function mustn't include 0.0" );
                }
            }
        }

        /// <summary>
        /// Helper function to interpolate between two values
        /// </summary>
        /// <param name="position"></param>
        /// <param name="ctlMin"></param>
        /// <param name="ctlMax"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns>Interpolated value of position</returns>
        internal static double Interpolate(double position,
                                     double ctlMin,
                                     double ctlMax,
                                     double min,
                                     double max)
        {
            double interpolate = (position - ctlMin) / (ctlMax - ctlMin);
            return (min + (interpolate * (max - min)));
        }


        /// <summary>
        /// Helper function to exponentially interpolate between two values
        /// </summary>
        /// <param name="position"></param>
        /// <param name="ctlMin"></param>
        /// <param name="ctlMax"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns>Exponentially interpolated  value of position</returns>
        private static double LogInterpolate(double position,
            double ctlMin,
            double ctlMax,
            double min,
            double max)
        {
            double interpolate = (position - ctlMin) / (ctlMax - ctlMin);
            return (min * Math.Pow((max / min), interpolate));
        }

        /// <summary>
        /// Helper function to interpolate on a logarithmic scale
        /// </summary>
        /// <param name="position"></param>
        /// <param name="ctlMin"></param>
        /// <param name="ctlMax"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns>Log-linearly interpolated  value of position</returns>
        private static double LogToLinear(double position,
            double ctlMin,
            double ctlMax,
            double min,
            double max)
        {
            // Inverse of LogInterpolate. Here position is the scaled value, and ctlMin and ctlMax
            // are the scaled bounds.
            double fEnc = Math.Log(position / ctlMin, ctlMax / ctlMin);
            return min + (fEnc * (max - min));
        }

        /// <summary>
        /// Helper to interpolate on a power curve
        /// preserves min and max values
        /// </summary>
        /// <param name="position"></param>
        /// <param name="ctlMin"></param>
        /// <param name="ctlMax"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="power"></param>
        /// <returns></returns>
        private static double LinearToRootPower(double position,
                                     double ctlMin,
                                     double ctlMax,
                                     double min,
                                     double max,
                                     double power)
        {
            // normalize position
            double normalized = (position - ctlMin) / (ctlMax - ctlMin);
            // NaN for a negative base with a non-integer power, so position must stay at or above
            // ctlMin.
            return min + (Math.Pow(normalized, power) * (max - min));
        }

        /// <summary>
        /// Helper to compute a power curve mirrored around the middle of the range
        /// </summary>
        /// <param name="position"></param>
        /// <param name="ctlMin"></param>
        /// <param name="ctlMax"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="power"></param>
        /// <returns></returns>
        private static double BilinearRootPower(double position,
                                double ctlMin,
                                double ctlMax,
                                double min,
                                double max,
                                double power)
        {
            // The half curve runs from 0 to the half width of the control span and maps onto
            // the half width of the value range.
            double midControl = (ctlMin + ctlMax) / 2;
            double midMapped = (min + max) / 2;

            // determine which side of back emf function the position is on and interpolate
            double localControlValue = Math.Abs(position - midControl);
            double localMappedMax = LinearToRootPower(localControlValue,
                                                        0,
                                                        (ctlMax - ctlMin) / 2,
                                                        0,
                                                        (max - min) / 2,
                                                        power);

            if (position <= midControl)
            {
                return (midMapped - localMappedMax);
            }
            return (midMapped + localMappedMax);
        }


        /// <summary>
        /// Convenience method to determine whether control position needs to be changed for invert
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private double ProcessInvert(double position)
        {
            double inverted;
            if (invert)
            {
                // Mirrors the position across the control span. Applying it twice returns the
                // input, which FunctionToControl relies on.
                inverted = minControlPosition + (maxControlPosition - position);
            }
            else
            {
                inverted = position;
            }
            return inverted;
        }

        /// <summary>
        /// Convert a control position value to a specific value on the scale
        /// </summary>
        /// <param name="controlPosition"></param>
        /// <returns></returns>
        public double ControlToFunction(double controlPosition)
        {
            double ctlValue = ProcessInvert(controlPosition);

            double value;
            // The exact compare against the end positions makes the ends snap to travel values
            // even when no end zone is reserved.
            if (ctlValue < minEditControlPosition || ctlValue == minControlPosition)
            {
                value = minTravel;
            }
            else if ((ctlValue > maxEditControlPosition) || (ctlValue == maxControlPosition))
            {
                value = maxTravel;
            }
            else if (scaleType == ScaleType.LOG)
            {
                value = LogInterpolate(ctlValue,
                                    minEditControlPosition,
                                    maxEditControlPosition,
                                    minValue,
                                    maxValue);
            }
            else if (scaleType == ScaleType.POWER)
            {
                // The reverse direction uses exponent, so 1/exponent here keeps the two directions
                // inverse. An exponent of 0 gives an infinite power.
                value = LinearToRootPower(ctlValue,
                                    minEditControlPosition,
                                    maxEditControlPosition,
                                    minValue,
                                    maxValue,
                                    1.0 / exponent);
            }
            else if (scaleType == ScaleType.BACKEMF)
            {
                value = BilinearRootPower(ctlValue,
                                    minEditControlPosition,
                                    maxEditControlPosition,
                                    minValue,
                                    maxValue,
                                    1.0 / exponent);
            }
            else if (scaleAccelerator!=null)
            {
                value = scaleAccelerator.GetOutputValue(ctlValue);
            }
            else
            {
                value = Interpolate(ctlValue,
                                    minEditControlPosition,
                                    maxEditControlPosition,
                                    minValue,
                                    maxValue);
            }
            return value;
        }

        /// <summary>
        /// Convert a value on the scale to a control position
        /// </summary>
        /// <param name="functionValue"></param>
        /// <returns></returns>
        public double FunctionToControl(double functionValue)
        {
            double retVal;

            if (functionValue < minValue)
            {
                retVal = minControlPosition;
            }
            else if (functionValue > maxValue)
            {
                retVal = maxControlPosition;
            }
            else if (minValue == maxValue)
            {
                retVal = minControlPosition;
            }
            else if (scaleType == ScaleType.LOG)
            {
                retVal = LogToLinear(functionValue,
                                    minValue,
                                    maxValue,
                                    minEditControlPosition,
                                    maxEditControlPosition);
            }
            else if (scaleType == ScaleType.POWER)
            {
                retVal = LinearToRootPower(functionValue,
                                    minValue,
                                    maxValue,
                                    minEditControlPosition,
                                    maxEditControlPosition,
                                    exponent);
            }
            else if (scaleType == ScaleType.BACKEMF)
            {
                retVal = BilinearRootPower(functionValue,
                                    minValue,
                                    maxValue,
                                    minEditControlPosition,
                                    maxEditControlPosition,
                                    exponent);
            }
            else if (scaleAccelerator != null)
            {
                retVal = scaleAccelerator.GetInputValue(functionValue);
            }
            else
            {
                retVal = Interpolate(functionValue,
                                    minValue,
                                    maxValue,
                                    minEditControlPosition,
                                    maxEditControlPosition);
            }

            // Invert is applied after mapping because the curves work in un-inverted positions.
            return ProcessInvert(retVal);
        }

        public bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            return true;
        }
    }
}
