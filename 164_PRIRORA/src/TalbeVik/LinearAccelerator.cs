using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
    /// <summary>
    /// Defines linear interpolator/acceleration using several points: min control value, max control value, min scaled
    /// value, max scaled value, end value 1 and value 2
    /// Provides two functions: GetOutputValue (to convert from control to scaled value) and GetInputValue (the 
    /// reverse)
    /// </summary>
    internal class LinearAccelerator
    {
        /// <summary>
        /// One piece of the curve: output = A2*x^2 + A1*x + A0 for x in [MinInput, MaxInput]. A2 is
        /// 0 for the straight center piece.
        /// </summary>
        private class MappingRegion
        {
            public double MinOutput { get; set; }
            public double MaxOutput { get; set; }
            public double MinInput { get; set; }
            public double MaxInput { get; set; }
            public double A0 { get; set; }
            public double A1 { get; set; }
            public double A2 { get; set; }
        }

        public double MinInput { get; private set; }
        public double MaxInput { get; private set; }
        public double MinOutput { get; private set; }
        public double MaxOutput { get; private set; }

        /// <summary>
        /// Calculate portion of control range to be used for low-gain/high-gain region of acceleration. 
        /// </summary>
        private const double AcceleratorEnd = 0.25;

        /// <summary>
        /// Regions are stored in input order (lower, center, upper) with shared edges, so
        /// FirstOrDefault picks the lower region at a boundary. Both give the same value there.
        /// </summary>
        private readonly List<MappingRegion> _mapRegions;

        public LinearAccelerator(
            double minInput,
            double maxInput,
            double minOutput,
            double maxOutput,
            double acceleratorInputBelow = double.NaN,
            double acceleratorInputAbove = double.NaN)
        {
            MinInput = minInput;
            MaxInput = maxInput;
            MinOutput = minOutput;
            MaxOutput = maxOutput;

            // Each end region covers AcceleratorEnd of the input range. For input 0..100 the lower
            // region is 0..25 and the upper region is 75..100.
            double inRange = MaxInput - MinInput;

            double in3 = MinInput;
            double in4;
            double out3;
            double out4;

            bool accelerateBelow = !double.IsNaN(acceleratorInputBelow);
            bool accelerateAbove = !double.IsNaN(acceleratorInputAbove);

            // The acceleration arguments are output values. The curve passes through
            // acceleratorInputBelow at the inner edge of the lower end region.
            if (accelerateBelow)
            {
                in3 = MinInput + (inRange * AcceleratorEnd);
                out3 = acceleratorInputBelow;
            }
            else
            {
                in3 = MinInput;
                out3 = MinOutput;
            }

            if (accelerateAbove)
            {
                in4 = MaxInput - (inRange * AcceleratorEnd);
                out4 = acceleratorInputAbove;
            }
            else
            {
                in4 = MaxInput;
                out4 = MaxOutput;
            }

            // calculate the center difference in the first degree polynomial
            // we will use this as the center region slope
            double centerDiff = (out4-out3)/(in4-in3);

            _mapRegions = new List<MappingRegion>();

            // create the initial region
            if (accelerateBelow)
            {
                var mapRegion1 = CreateLowerMapRegion(MinInput, MinInput + (inRange * AcceleratorEnd), MinOutput, acceleratorInputBelow, centerDiff);
                _mapRegions.Add(mapRegion1);
            }

            var mapRegion2=new MappingRegion()
            {
                MinInput = in3,
                MaxInput = in4,
                MinOutput = out3,
                MaxOutput = out4,
                A0 = out3 - (centerDiff * in3),
                A1 = centerDiff,
                A2 = 0,
            };
            _mapRegions.Add(mapRegion2);

            // create the final region
            if (accelerateAbove)
            {
                var mapRegion3 = CreateUpperMapRegion(MaxInput - (inRange * AcceleratorEnd), MaxInput, acceleratorInputAbove, MaxOutput, centerDiff);
                _mapRegions.Add(mapRegion3);
            }

        }

        /// <summary>
        /// Creates the region below the center region. Its slope at the end matches the center region slope.
        /// </summary>
        private static MappingRegion CreateLowerMapRegion(
            double in3,
            double in4,
            double out3,
            double out4,
            double centerDiff)
        {
            double x3 = in3;
            double x4 = in4;
            double range = x4 - x3;
            double rise = out4 - out3;
            // With a quadratic, the average slope over the region is the mean of the start and end
            // slopes. So the start slope is 2*rise/range minus the end slope. Example: range 25,
            // rise 10, centerDiff 0.2 gives 0.8-0.2 = 0.6.
            double startSlope = (2 * rise / range) - centerDiff; // (2*(y2 - y1) / (x2 - x1)) - slope1

            // create curve with continuous first derivative at the end of the region, solve for a,b,c in ax^2+bx+c
            double a = (centerDiff - rise / range) / range;
            double b = startSlope - (2 * x3 * a);
            // Chosen so the curve passes through (x3, out3).
            double c = out3 - x3 * (startSlope - x3 * a);

            return new MappingRegion()
            {
                MinInput = x3,
                MaxInput = x4,
                MinOutput = out3,
                MaxOutput = out4,
                A0 = c,
                A1 = b,
                A2 = a,
            };
        }

        /// <summary>
        /// Creates the region above the center region. Its slope at the start matches the center region slope.
        /// </summary>
        private static MappingRegion CreateUpperMapRegion(
            double in3,
            double in4,
            double out3,
            double out4,
            double centerDiff)
        {
            double x3 = in3;
            double x4 = in4;
            double slope = (out4 - out3) / (x4 - x3);

            // create curve with continuous first derivative at the start of the region, solve for a,b,c in ax^2+bx+c
            double a = (slope - centerDiff) / (x4 - x3); // slope difference between first and second region across region
            double b = centerDiff - (2 * x3 * a);
            double c = out3 - x3 * (b + x3 * a);

            return new MappingRegion()
            {
                MinInput = x3,
                MaxInput = x4,
                MinOutput = out3,
                MaxOutput = out4,
                A0 = c,
                A1 = b,
                A2 = a,
            };
        }

        /// <summary>
        /// Get the output value for a given input value. Input shall be in [MinInput, MaxInput], else assert is raised
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public double GetOutputValue(double input)
        {
            PriroraAssert.Assert(MinInput <= input && input <= MaxInput);
            MappingRegion region = _mapRegions.FirstOrDefault(mr => input >= mr.MinInput && input <= mr.MaxInput);
            double output;

            if (region == null)
            {
                // this should not happen
                PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
                output = MinOutput;
            }
            else
            {
                // Inverted by the quadratic formula in GetInputValue, so both directions must use
                // the same coefficients.
                output = region.A2 * input * input + region.A1 * input + region.A0;
            }

            // special processing to make sure we return exact min/max output 
            // some regions compute them as value+/-error 
            if (output > MaxOutput && output - MaxOutput < 0.0001)
            {
                output = MaxOutput;
            }

            if (output < MinOutput && MinOutput - output < 0.0001)
            {
                output = MinOutput;
            }

            return output;
        }

        /// <summary>
        /// Get the input value for a given output value. Output shall be in [MinOutput, MaxOutput], else assert is raised
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public double GetInputValue(double output)
        {
            PriroraAssert.Assert(MinOutput <= output && output <= MaxOutput);
            var region = _mapRegions.FirstOrDefault(mr => output >= mr.MinOutput && output <= mr.MaxOutput);
            double input;

            if (region == null)
            {
                // this should not happen
                PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
                input = MinInput;
            }
            else
            {
                // This is an exact compare. The center region is always built with A2 = 0. An end
                // region whose chord slope equals centerDiff also gets A2 = 0 and takes the linear
                // path.
                if (region.A2.Equals(0))
                {
                    input = (output - region.A0)/region.A1;
                }
                else
                {
                    // Always takes the + root. This is the right branch only while 2*A2*x + A1
                    // stays non-negative across the region, that is, while the curve is
                    // increasing.
                    input = (-region.A1 + Math.Sqrt((region.A1*region.A1) - (4*region.A2)*(region.A0 - output))) /
                            (2*region.A2);
                }
            }

            // special processing to make sure we return exact min/max output 
            // some regions compute them as value+/-error 
            if (input > MaxInput && input - MaxInput < 0.0001)
            {
                input = MaxInput;
            }

            if (input < MinInput && MinInput - input < 0.0001)
            {
                input = MinInput;
            }

            return input;
        }
    }
}
