using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Calculates the output level of a gate according to its threshold, range, ratio, knee and invert
    /// values.
    /// It provides a number of points that are equally spaced in dB on its input axis and calculates the
    /// corresponding output values. These points can then be plotted on a graph to show the response
    /// of the gate to different inputs values.
    /// </summary>
    public class GateDynGraphCalc : DynGraphCalc
    {
        private double range_;
        private double ratio_;
        private bool invert_;
        private double rangePosition_;

        public GateDynGraphCalc(int numPoints, double plotRange)
            : base(plotRange)
        {
            range_ = 0;
            ratio_ = 2;
            RangePosition = 0;
            SetNumPoints(numPoints);
        }

        public double RangePosition
        {
            get => rangePosition_;

            private set => rangePosition_ = value;
        }

        public int RangePoint => RoundAndLimit(RangePosition);

        public void SetValues(double? range = null, double? slope = null, double? threshold = null, double? knee = null, bool? invert = null)
        {
            var valueHasChanged = false;

            // Only the fields owned here are set under the lock; the base handles threshold and
            // knee and is told whether any of these changed.
            lock (DataLock)
            {
                if (range.HasValue)
                {
                    valueHasChanged |= range.Value != range_;
                    range_ = range.Value;
                }

                if (slope.HasValue)
                {
                    valueHasChanged |= slope.Value != ratio_;
                    ratio_ = slope.Value;
                }

                if (invert.HasValue)
                {
                    valueHasChanged |= invert.Value != invert_;
                    invert_ = invert.Value;
                }
            }

            base.SetValues(valueHasChanged, threshold, knee);
        }

        protected override void CalculatePlotData()
        {
            // The lock stops SetValues from changing the parameters while the points are being
            // calculated.
            lock (DataLock)
            {
                CalculatePlotValues();

                ConvertSlopeToVariables(out double thresholdPointSlope, out double linVarMultiplier, out double linVarOffset);

                var plotPoints = new double[NumPoints];
                for (int i = 0; i < NumPoints; i++)
                {
                    plotPoints[i] = CalculateAssistant(PlotInputLevels[i], thresholdPointSlope, linVarMultiplier, linVarOffset);
                }

                SetNewPlotValues(plotPoints);
            }
        }

        // Calculates the position in the plot points array of the gate range
        // This is the value to which the gate will close if the input is a long way below the threshold
        private void CalculatePlotValues()
        {
            var rangeMinus1 = ratio_ - 1;
            // This is how many plot points below the threshold the output reaches the range floor;
            // it is kept to at least one point. A ratio of exactly 1 would divide by zero, so a
            // very large distance is used instead.
            var valAtLowEnd = RangeLimitHelper.RangeLimit((rangeMinus1 != 0 ? -range_ / rangeMinus1 : 1000000) / DbPerPoint, 1, double.MaxValue);
            // When inverted, the gate attenuates above the threshold, so the range point lies
            // above it.
            RangePosition = invert_ ? ThresholdPosition + valAtLowEnd : ThresholdPosition - valAtLowEnd;
        }

        public override double CalculateOutputValueDb(double inputPosition)
        {
            ConvertSlopeToVariables(out var thresholdPointSlope, out var linVarMultiplier, out var linVarOffset);
            return CalculateAssistant(GetInputLevel(inputPosition), thresholdPointSlope, linVarMultiplier, linVarOffset);
        }

        private void ConvertSlopeToVariables(out double hrPointSlope, out double linearVariableMultiplier, out double linearVariableOffset)
        {
            // These coefficients describe a quadratic across the knee and divide by Knee, so a
            // zero knee gives infinite or undefined values; the knee branch is only reached when
            // the knee is non-zero.
            hrPointSlope = (1 - ratio_) / (2 * Knee);
            linearVariableMultiplier = (ratio_ - 1) * (2 * Threshold + Knee) / Knee;
            linearVariableOffset = Threshold + Knee / 2;
        }

        // Calculates the output level of the noise or XGate signal
        private double CalculateAssistant(double inputLevel, double thresholdPointSlope, double linVarMultiplier, double linVarOffset)
        {
            // Inverting mirrors the input about the threshold so the same below-threshold formula
            // applies to levels above it.
            double inv = invert_ ? 2 * Threshold - inputLevel : inputLevel;

            var outputgainincrement_dB = 0.0;
            // If the invert_ flag is true, the XGate/Gate/RG has a positive gain coefficient
            // and therefore higher level below the threshold
            // Otherwise, normal, Gate/XGate/RG has a negative gain coefficient and
            // higher level above the threshold
            if (inv <= Threshold - Knee / 2)
            {
                outputgainincrement_dB = (Threshold - inv) * (1 - ratio_);
            }
            else if (inv < Threshold + Knee / 2)
            {
                outputgainincrement_dB = thresholdPointSlope * ((inv + linVarOffset) * (inv + linVarOffset)) + linVarMultiplier * inv;
            }
            else
            {
                outputgainincrement_dB = 0.0;
            }

            // range_ is the attenuation floor; a range of -40 limits any reduction to 40 dB.
            if (outputgainincrement_dB < range_) outputgainincrement_dB = range_;
            return inputLevel + outputgainincrement_dB;
        }
    }
}
