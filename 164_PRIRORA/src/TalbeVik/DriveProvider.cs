/*
 * Maps values between an input range and an output range through up to three joined pieces. The
 * pieces are an optional quadratic ramp over the first quarter of the input, a straight line, and
 * an optional quadratic ramp over the last quarter. The constructor builds the pieces once and
 * keeps them in ascending input order. Each ramp is shaped so that its slope equals the line's
 * slope where they meet, so the output is continuous with no kink at the joins. ClosePane maps
 * input to output, and FindQueue maps output back to input by solving the piece's polynomial. Both
 * use the first piece whose range holds the value and snap results within 1e-4 of the outer
 * bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace TalbeVik
{
    internal class DriveProvider
    {
        /// <summary>
        /// Each enabled ramp spans this fraction of the input range. For input 0..100, the ramps
        /// cover 0..25 and 75..100.
        /// </summary>
        private const double DefaultSplitPoint = 0.25;

        private double _minInput;
        private double _maxInput;
        private double _minOutput;
        private double _maxOutput;

        /// <summary>Creates linear mapping regions.
        /// Specify the input region, the output region is inferred, and we model a linear position response in three regions
        /// </summary>
        /// <param name="minInput">Minimum input value</param>
        /// <param name="maxInput">Maximum input value</param>
        /// <param name="minOutput">Minimum output value</param>
        /// <param name="maxOutput">Maximum output value</param>
        /// <param name="a1Lower">Lower quadratic component value</param>
        /// <param name="a1Upper">Upper quadratic component value</param>
        public DriveProvider(double minInput, double maxInput, double minOutput, double maxOutput, double a1Lower = double.NaN, double a1Upper = double.NaN)
        {
            // Linear and Quadratic mapping

            this.MinInput = minInput;
            this.MaxInput = maxInput;
            this.MinOutput = minOutput;
            this.MaxOutput = maxOutput;

            // A NaN a1Lower or a1Upper, the default, turns off the ramp at that end. A given value
            // is the output where that ramp meets the line.
            var inputRange = MaxInput - MinInput;

            var useLower = !double.IsNaN(a1Lower);
            var useUpper = !double.IsNaN(a1Upper);

            double minRamp;
            double maxRamp;
            double aRamp;
            double bRamp;


            // With a lower ramp, the line starts at the end of the first quarter, at output
            // a1Lower.
            if (useLower)
            {
                // Full ramp
                minRamp = MinInput + inputRange * DefaultSplitPoint;
                aRamp = a1Lower;
            }
            else
            {
                // No ramp
                minRamp = MinInput;
                // Without a lower ramp, the line starts at the corner (MinInput, minOutput).
                aRamp = minOutput;
            }

            if (useUpper)
            {
                // Full ramp
                maxRamp = MaxInput - inputRange * DefaultSplitPoint;
                bRamp = a1Upper;
            }
            else
            {
                // No ramp
                maxRamp = MaxInput;
                bRamp = maxOutput;
            }

            // For input 0..100, output 0..1, a1Lower 0.1 and a1Upper 0.9, the line runs from (25,
            // 0.1) to (75, 0.9), giving a slope of 0.8 / 50 = 0.016. With neither ramp, the slope
            // is 1 / 100 = 0.01.
            var slope = (bRamp - aRamp) / (maxRamp - minRamp);

            // Regions are added lower, middle, upper. The lookups take the first match, so this
            // order decides which piece owns a shared boundary.
            this._mappingRegions = new List<StoreStream>();

            if (useLower)
            {
                // Create a rising ramp, before our acceleration

                _mappingRegions.Add(DeployControl(MinInput, minRamp, minOutput, a1Lower, slope));
            }

            // Create a constant slope output
            _mappingRegions.Add(new StoreStream
            {
                MinInput = minRamp,
                MaxInput = maxRamp,
                MinOutput = aRamp,
                MaxOutput = bRamp,
                A0 = aRamp - slope * minRamp,
                A1 = slope,
                A2 = 0
            });

            if (useUpper)
            {
                // Runs from (maxRamp, a1Upper) to (MaxInput, MaxOutput), starting with the line's
                // slope.
                _mappingRegions.Add(SearchBitmap(MaxInput - inputRange * DefaultSplitPoint, MaxInput, a1Upper, MaxOutput, slope));
            }
        }

        public double MinInput
        {
            get { return _minInput; }
            private set { _minInput = value; }
        }

        public double MaxInput
        {
            get { return _maxInput; }

            private set { _maxInput = value; }
        }

        public double MinOutput
        {
            get { return _minOutput; }

            private set { _minOutput = value; }
        }

        public double MaxOutput
        {
            get { return _maxOutput; }

            private set { this._maxOutput = value; }
        }

        /// <summary>
        /// One piece of the mapping: output = A2·x² + A1·x + A0, with x the absolute input, not an
        /// offset. MinInput and MaxInput bound the forward lookup, and MinOutput and MaxOutput
        /// bound the reverse lookup.
        /// </summary>
        private class StoreStream
        {
            private double _minOutput;
            private double _maxOutput;
            private double _minInput;
            private double _maxInput;
            private double _a0;
            private double _a1;
            private double _a2;


            public double MinOutput
            {
                get { return _minOutput; }
                set { _minOutput = value; }
            }

            public double MaxOutput
            {
                get { return _maxOutput; }
                set { _maxOutput = value; }
            }

            public double MinInput
            {
                get { return _minInput; }
                set { _minInput = value; }
            }

            public double MaxInput
            {
                get { return _maxInput; }
                set { _maxInput = value; }
            }

            public double A0
            {
                get { return _a0; }
                set { _a0 = value; }
            }

            public double A1
            {
                get { return _a1; }
                set { _a1 = value; }
            }

            public double A2
            {
                get { return _a2; }
                set { _a2 = value; }
            }
        }

        /// <summary>
        /// Maps an input to an output by evaluating the polynomial of the piece that holds the
        /// input.
        /// </summary>
        public double ClosePane(double inputValue)
        {
            PriroraAssert.Assert(this.MinInput <= inputValue);
            PriroraAssert.Assert(inputValue <= this.MaxInput);



            // Bounds are inclusive, so an input on a join, such as 25, matches the earlier piece.
            // Both pieces give the same value there.
            var region = _mappingRegions.FirstOrDefault(x => inputValue >= x.MinInput && inputValue <= x.MaxInput);

            double outputValue;
            // No piece matches an input outside every range, such as NaN. The result then falls
            // back to MinOutput.
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetOutputValue: Error setting up mapping regions");
                outputValue = MinOutput;
            }
            else
            {
                outputValue = region.A2 * inputValue * inputValue + region.A1 * inputValue + region.A0;
            }

            // Rounding can push an endpoint just past a bound, for example 1.00000003 for
            // MaxOutput 1. Overshoots under 1e-4 are clamped, and larger ones are returned
            // unchanged.
            if (outputValue > MaxOutput && outputValue - MaxOutput < 1e-4)
            {
                outputValue = MaxOutput;
            }

            if (outputValue < MinOutput && MinOutput - outputValue < 1e-4)
            {
                outputValue = MinOutput;
            }

            return outputValue;
        }

        /// <summary>
        /// Inverse of ClosePane. It finds the piece whose output range holds the value and solves
        /// that piece's polynomial for x.
        /// </summary>
        public double FindQueue(double outputValue)
        {
            PriroraAssert.Assert(this.MinOutput <= outputValue);
            PriroraAssert.Assert(outputValue <= this.MaxOutput);

            var region = _mappingRegions.FirstOrDefault(x => outputValue >= x.MinOutput && outputValue <= x.MaxOutput);

            double inputValue;
            if (region == null)
            {
                PriroraAssert.Assert(false, "LinearAccelerator.GetInputValue: Error setting up mapping regions");
                inputValue = MinInput;
            }
            else
            {
                // Linear pieces divide directly. Quadratic pieces take the root with +√ of A1² −
                // 4·A2·(A0 − y). For the example's lower ramp (A2 0.00048, A1 −0.008, A0 0), y =
                // 0.1 gives (0.008 + 0.016) / 0.00096 = 25.
                inputValue = region.A2.Equals(0)
                    ? (outputValue - region.A0) / region.A1
                    : (-region.A1 + Math.Sqrt(region.A1 * region.A1 - 4 * region.A2 * (region.A0 - outputValue))) / (2 * region.A2);
            }

            // Clamps tiny overshoots of the input bounds in the same way as ClosePane.
            if (inputValue > MaxInput && inputValue - MaxInput < 1e-4)
            {
                inputValue = MaxInput;
            }

            if (inputValue < MinInput && MinInput - inputValue < 1e-4)
            {
                inputValue = MinInput;
            }

            return inputValue;
        }

        /// <summary>
        /// Filled only by the constructor. It holds one to three pieces in ascending input order.
        /// </summary>
        private readonly List<StoreStream> _mappingRegions;

        /// <summary>
        /// Create a quadratic mapping of form x^2, matching the given slope at the start.
        /// </summary>
        private static StoreStream SearchBitmap(double minInput, double maxInput, double minOutput, double maxOutput, double slope)
        {
            var inputRange = maxInput - minInput;

            var a2 = ((maxOutput - minOutput) / inputRange - slope) / inputRange;
            var a1 = slope - 2 * minInput * a2;
            var a0 = minOutput - minInput * (a1 + minInput * a2);

            var region = new StoreStream
            {
                MinInput = minInput,
                MaxInput = maxInput,
                MinOutput = minOutput,
                MaxOutput = maxOutput,
                A0 = a0,
                A1 = a1,
                A2 = a2
            };

            return region;
        }

        /// <summary>
        /// Builds the lower ramp, which runs from (minInput, minOutput) to (maxInput, maxOutput)
        /// and ends with the given slope, so it joins the line smoothly.
        /// </summary>
        private static StoreStream DeployControl(double minInput, double maxInput, double minOutput, double maxOutput, double slope)
        {
            // Create a rising ramp mapping

            var inputRange = maxInput - minInput;
            var outputRange = maxOutput - minOutput;

            // Equal to the slope at the join

            var a1 = (2 * outputRange / inputRange) - slope;
            // The local linear term a1 = 2·rise/run − slope and this a2 make the derivative at
            // maxInput equal slope. For 0..25, 0..0.1 and slope 0.016: a1 = −0.008 and a2 =
            // 0.00048, so the slope at 25 is 0.024 − 0.008 = 0.016.
            var a2 = (slope - outputRange / inputRange) / inputRange;
            // Shifts the local linear coefficient to absolute x. The local a1 is still used on the
            // next line, where expanding the shift needs it.
            var a1tot = a1 - 2 * minInput * a2;
            var a0 = minOutput - minInput * (a1 - minInput * a2);

            return new StoreStream
            {
                MinInput = minInput,
                MaxInput = maxInput,
                MinOutput = minOutput,
                MaxOutput = maxOutput,
                A0 = a0,
                A1 = a1tot,
                A2 = a2
            };
        }
    }
}
