/*
 * Computes the compressor transfer curve as output dB against input dB. SetValues stores ratio and
 * makeup gain under DataLock and passes threshold, knee and a change flag to the base
 * DynGraphCalc. CalculatePlotData evaluates the curve at every base plot input level and hands the
 * array to SetNewPlotValues. CalculateOutputValueDb evaluates the same curve at a single position.
 * Both use ListEmulator with the same three derived coefficients.
 */
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.UtilsLib;
using Options;

namespace PRIRORA.DisplayUtils
{
    public class CompDynGraphCalc : DynGraphCalc
    {
        private double ratio;
        private double makeupGain;

        public CompDynGraphCalc(int numPoints, double plotRange)
            : base(plotRange)
        {
            // A ratio of 1 with no makeup gain makes every output equal its input until SetValues
            // changes them.
            ratio = 1.0;
            makeupGain = 0.0;
            SetNumPoints(numPoints);
        }

        /// <summary>
        /// Both give the index of the last plot point.
        /// </summary>
        public int RatioPoint => NumPoints - 1;

        public double RatioPosition => NumPoints - 1;

        /// <summary>
        /// Set the values. Pass null to parameters you don't want to change.
        /// </summary>
        public void SetValues(
            double? ratio = null, double? makeupGain = null,
            double? threshold = null, double? knee = null)
        {
            var peqChanged = false;

            lock (DataLock)
            {
                if (ratio.HasValue)
                {
                    peqChanged |= (ratio.Value != this.ratio);
                    this.ratio = ratio.Value;
                }

                if (makeupGain.HasValue)
                {
                    peqChanged |= (makeupGain.Value != this.makeupGain);
                    this.makeupGain = makeupGain.Value;
                }
            }

            // Runs outside the lock. The flag is true only when ratio or makeup gain actually
            // changed value, and it is passed on together with threshold and knee.
            base.SetValues(peqChanged, threshold, knee);
        }

        /// <summary>
        /// Calculates the output level of the compressor curve for each plot input level.
        /// </summary>
        protected override void CalculatePlotData()
        {
            if (Options.Options.UsesLiveDsp || Options.Options.UsesBroadcastDsp)
            {
                lock (DataLock)
                {
                    // An infinite ratio gives a slope of zero above the threshold, so the output
                    // stays flat there.
                    var ratioInverse = double.IsInfinity(ratio) ? 0.0 : 1.0 / ratio;
                    // A knee of zero leaves curveB at zero and removes the quadratic zone, which
                    // gives a hard corner at the threshold.
                    var curveB = Knee > 0.0 ? (ratioInverse - 1) / (2 * Knee) : 0.0;
                    var curveD = (Knee / 2) - Threshold;
                    var plotData = new double[NumPoints];

                    for (var i = 0; i < NumPoints; ++i)
                    {
                        plotData[i] = ListEmulator(PlotInputLevels[i], ratioInverse, curveB, curveD);
                    }
                    SetNewPlotValues(plotData);
                }
            }
            else
            {
                PriroraAssert.Assert(false, "Unknown DSP");
            }
        }

        private double ListEmulator(double db, double ratioInverse, double curveLevelB, double CurveLevelD)
        {
            // The gain change has three zones. At or below Threshold - Knee/2 it is zero. Inside
            // the knee it is curveLevelB*(db - Threshold + Knee/2)^2. Above the knee it is
            // (1/ratio - 1)*(db - Threshold). With Threshold -20, Knee 10 and ratio 2, B is
            // -0.025, so an input of -20 gives -20.625. At -15 both formulas give -2.5, so the
            // curve joins without a step.
            var curve = (db <= Threshold - (Knee / 2)) ? 0 :
                ((db < Threshold + (Knee / 2)) ? curveLevelB * (db + CurveLevelD) * (db + CurveLevelD) : (ratioInverse - 1) * (db - Threshold));

            return (db + curve + makeupGain).RangeLimit(double.NegativeInfinity, double.PositiveInfinity);
        }

        public override double CalculateOutputValueDb(double inputPosition)
        {
            var ratioInverse = double.IsInfinity(ratio) ? 0.0 : 1.0 / ratio;
            var curveB = Knee > 0.0 ? (ratioInverse - 1) / (2 * Knee) : 0.0;
            var curveD = (Knee / 2) - Threshold;

            var result = ListEmulator(GetInputLevel(inputPosition), ratioInverse, curveB, curveD);

            return result;
        }
    }
}
