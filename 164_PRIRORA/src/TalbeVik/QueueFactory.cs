/*
 * Maps a value from an input range onto an output range with a curve of up to three pieces. An
 * optional quadratic piece covers the first quarter of the input range, a straight line covers the
 * middle, and an optional quadratic piece covers the last quarter. The constructor builds each
 * piece as a MappingRegion holding y = A2·x² + A1·x + A0, and each curved piece matches the line's
 * slope where they join. ReplaceOptions evaluates the curve for an input. FindSolution inverts it
 * for an output. Both pick the first region whose span holds the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
    internal class QueueFactory
    {
        /// <summary>
        /// Each transition piece covers this fraction of the input range, e.g. 25 of a 0..100
        /// range.
        /// </summary>
        private const double TransitionFraction = 0.25;
        private double minInput;
        private double maxInput;
        private double minOutput;
        private double maxOutput;
        private readonly List<MappingRegion> regions;

        /// <summary>
        /// Passing NaN for a transition output, which is the default, leaves that end straight; if
        /// both are NaN, one line runs from (MinInput, MinOutput) to (MaxInput, MaxOutput).
        /// Example: inputs 0..100, outputs 0..10 and transitions 2 and 8 give a line from (25, 2)
        /// to (75, 8).
        /// </summary>
        public QueueFactory(
            double minInput,
            double maxInput,
            double minOutput,
            double maxOutput,
            double lowerTransitionOutput = Double.NaN,
            double upperTransitionOutput = Double.NaN)
        {
            MinInput = minInput;
            MaxInput = maxInput;
            MinOutput = minOutput;
            MaxOutput = maxOutput;

            double inputRange = MaxInput - MinInput;

            bool hasLowerTransition = !Double.IsNaN(lowerTransitionOutput);
            bool hasUpperTransition = !Double.IsNaN(upperTransitionOutput);

            double linearMinInput;
            double linearMaxInput;
            double linearMinOutput;
            if (hasLowerTransition)
            {
                linearMinInput = MinInput + inputRange * TransitionFraction;
                linearMinOutput = lowerTransitionOutput;
            }
            else
            {
                linearMinInput = MinInput;
                linearMinOutput = MinOutput;
            }

            double linearMaxOutput;
            if (hasUpperTransition)
            {
                linearMaxInput = MaxInput - inputRange * TransitionFraction;
                linearMaxOutput = upperTransitionOutput;
            }
            else
            {
                linearMaxInput = MaxInput;
                linearMaxOutput = MaxOutput;
            }

            // This slope is also the slope each transition piece must reach at its join. In the
            // example, (8 − 2) / (75 − 25) = 0.12. The line's input span must be nonzero for the
            // slope to be finite.
            double slope = (linearMaxOutput - linearMinOutput) / (linearMaxInput - linearMinInput);

            // Regions are added in input order: lower piece, line, upper piece. At a shared
            // boundary the earlier region is found first, and both give the same value there.
            this.regions = new List<MappingRegion>();
            if (hasLowerTransition)
            {
                this.regions.Add(
                                   CreateLowerRegion
                                       (MinInput, MinInput + inputRange * TransitionFraction, MinOutput, lowerTransitionOutput, slope));
            }

            // A0 makes the line pass through (linearMinInput, linearMinOutput). In the example, 2
            // − 0.12·25 = −1, so input 50 maps to 0.12·50 − 1 = 5. A2 of 0 sends FindSolution down
            // its linear branch.
            this.regions.Add(
                               new MappingRegion
                               {
                                   MinInput = linearMinInput,
                                   MaxInput = linearMaxInput,
                                   MinOutput = linearMinOutput,
                                   MaxOutput = linearMaxOutput,
                                   A0 = linearMinOutput - slope * linearMinInput,
                                   A1 = slope,
                                   A2 = 0
                               });

            if (hasUpperTransition)
            {
                this.regions.Add(
                                   CreateUpperRegion(
                                            MaxInput - inputRange * TransitionFraction,
                                            MaxInput,
                                            upperTransitionOutput,
                                            MaxOutput,
                                            slope));
            }
        }

        public double MinInput
        {
            get
            {
                return minInput;
            }

            private set
            {
                minInput = value;
            }
        }

        public double MaxInput
        {
            get
            {
                return maxInput;
            }

            private set
            {
                maxInput = value;
            }
        }

        public double MinOutput
        {
            get
            {
                return minOutput;
            }

            private set
            {
                minOutput = value;
            }
        }

        public double MaxOutput
        {
            get
            {
                return maxOutput;
            }

            private set
            {
                maxOutput = value;
            }
        }

        /// <summary>
        /// Builds the quadratic through (startInput, startOutput) and (endInput, endOutput) whose
        /// slope at startInput equals slope, so it continues the line without a kink. a2 is the
        /// chord slope minus slope, divided by the width; a1 and a0 then anchor the curve at
        /// startInput. Example: inputs 75..100, outputs 8..10 and slope 0.12 give a2 = (0.08 −
        /// 0.12) / 25 = −0.0016.
        /// </summary>
        private static MappingRegion CreateUpperRegion(double startInput, double endInput, double startOutput, double endOutput, double slope)
        {
            double width = endInput - startInput;
            double a2 = ((endOutput - startOutput) / width - slope) / width;
            double a1 = slope - 2 * startInput * a2;
            double a0 = startOutput - startInput * (a1 + startInput * a2);

            return new MappingRegion
                   {
                       MinInput = startInput,
                       MaxInput = endInput,
                       MinOutput = startOutput,
                       MaxOutput = endOutput,
                       A0 = a0,
                       A1 = a1,
                       A2 = a2
                   };
        }

        /// <summary>
        /// Builds the quadratic through both end points whose slope at endInput equals slope.
        /// startSlope is the slope at startInput that still reaches endOutput, 2·rise/width −
        /// slope. Example: inputs 0..25, outputs 0..2 and slope 0.12 give startSlope 0.04 and a2 =
        /// (0.12 − 0.08) / 25 = 0.0016. Input 10 then maps to 0.04·10 + 0.0016·100 = 0.56.
        /// </summary>
        private static MappingRegion CreateLowerRegion(double startInput, double endInput, double startOutput, double endOutput, double slope)
        {
            double width = endInput - startInput;
            double rise = endOutput - startOutput;
            double startSlope = 2 * rise / width - slope;
            double a2 = (slope - rise / width) / width;
            double a1 = startSlope - 2 * startInput * a2;
            double a0 = startOutput - startInput * (startSlope - startInput * a2);

            return new MappingRegion
                   {
                       MinInput = startInput,
                       MaxInput = endInput,
                       MinOutput = startOutput,
                       MaxOutput = endOutput,
                       A0 = a0,
                       A1 = a1,
                       A2 = a2
                   };
        }

        /// <summary>
        /// The input must lie within [MinInput, MaxInput], and this is asserted. The result is the
        /// matching region's polynomial at that input.
        /// </summary>
        public double ReplaceOptions(double input)
        {
            InputRangeMatcher matcher = new()
            {
                value = input
            };

            PriroraAssert.Assert(MinInput <= matcher.value);
            PriroraAssert.Assert(matcher.value <= MaxInput);

            // The matcher's Contains serves as the predicate, with both bounds inclusive.
            MappingRegion region = regions.FirstOrDefault(matcher.Contains);

            double output;
            // This is null only when no region covers the input. MinOutput is then returned after
            // the failed assert.
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
                output = MinOutput;
            }
            else
            {
                output = region.A2 * matcher.value * matcher.value + region.A1 * matcher.value + region.A0;
            }

            // Results less than 0.0001 outside the output range are clamped back to absorb
            // rounding at the ends. Larger overshoots are returned unchanged.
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
        /// Inverse of ReplaceOptions: finds the region whose output span holds the value and solves
        /// that region's equation for x.
        /// </summary>
        public double FindSolution(double output)
        {
            OutputRangeMatcher matcher = new()
            {
                value = output
            };

            PriroraAssert.Assert(MinOutput <= matcher.value);
            PriroraAssert.Assert(matcher.value <= MaxOutput);

            MappingRegion region = regions.FirstOrDefault(matcher.Contains);

            double input;
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
                input = MinInput;
            }
            else
            {
                // A linear region (A2 of 0) divides by its slope; a quadratic region takes the
                // root with +√. Example: output 0.56 in the lower piece above gives √(0.0016 +
                // 4·0.0016·0.56) = 0.072, and (−0.04 + 0.072) / 0.0032 = 10.
                input = region.A2.Equals(0)
                                     ? (matcher.value - region.A0) / region.A1
                                     : (-region.A1 + Math.Sqrt((region.A1 * region.A1)
                                      - (4 * region.A2 * (region.A0 - matcher.value)))) / (2 * region.A2);
            }

            // The same 0.0001 clamp as in ReplaceOptions, applied to the input range.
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

        #region Nested type: MappingRegion

        /// <summary>
        /// One piece of the curve. Its input and output spans select the piece, and its
        /// coefficients give y = A2·x² + A1·x + A0, where x is the raw input, not an offset from
        /// MinInput.
        /// </summary>
        private class MappingRegion
        {
            private double minOutput;
            private double maxOutput;
            private double minInput;
            private double maxInput;
            private double a0;
            private double a1;
            private double a2;

            public double MinOutput
            {
                get
                {
                    return minOutput;
                }

                set
                {
                    minOutput = value;
                }
            }

            public double MaxOutput
            {
                get
                {
                    return maxOutput;
                }

                set
                {
                    maxOutput = value;
                }
            }

            public double MinInput
            {
                get
                {
                    return minInput;
                }

                set
                {
                    minInput = value;
                }
            }

            public double MaxInput
            {
                get
                {
                    return maxInput;
                }

                set
                {
                    maxInput = value;
                }
            }

            public double A0
            {
                get
                {
                    return a0;
                }

                set
                {
                    a0 = value;
                }
            }

            public double A1
            {
                get
                {
                    return a1;
                }

                set
                {
                    a1 = value;
                }
            }

            public double A2
            {
                get
                {
                    return a2;
                }

                set
                {
                    a2 = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds the sought value, so that Contains can be passed to FirstOrDefault as a predicate.
        /// Both bounds are inclusive.
        /// </summary>
        private sealed class OutputRangeMatcher
        {
            public double value;

            internal bool Contains(MappingRegion region)
            {
                return this.value >= region.MinOutput && this.value <= region.MaxOutput;
            }
        }

        /// <summary>
        /// Like OutputRangeMatcher, but tests a region's input span.
        /// </summary>
        private sealed class InputRangeMatcher
        {
            public double value;

            internal bool Contains(MappingRegion region)
            {
                return this.value >= region.MinInput && this.value <= region.MaxInput;
            }
        }
    }
}
