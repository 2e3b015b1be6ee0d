/*
 * Computes a normalised array of values that sketches a generator's output against a logarithmic
 * frequency axis. A setter that changes a value reruns CalculatePlotValues, which picks a fill
 * routine by function type and then raises GraphChanged. The tone and band-pass setters recompute
 * only when the current type uses them. Gains are scaled so that minGraphGainDb maps to 0 and
 * maxGraphGainDb maps to 1. Callers read a copy of the array through GetPlotValues.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Keeps set of values for plotting generator output characteristics against a logarithmic frequency
    /// axis on a graph.
    /// Values for a number of points along the logarithmic frequency axis are kept in an array that can
    /// be read using the GetPlotValues() method. This array is recalculated whenever a property of
    /// the object is changed that would affect the output characteristics of the generator. Thus, mainly,
    /// any change to the gain or the type of the generator.
    /// Subscribers to an event handler are notified after the plot values are recalculated.
    /// </summary>
    public class FuncGenPlusGraphCalc
    {
        /// <summary>
        /// Fixed-length result array, overwritten in place on each recalculation; its length sets
        /// the index spacing every fill routine uses.
        /// </summary>
        private readonly double[] plotValues_;
        private readonly double minDisplayFreqHz_;
        private readonly double maxDisplayFreqHz_;
        private readonly double minGraphGainDb_;
        private readonly double maxGraphGainDb_;
        /// <summary>
        /// Total dB drop across the display for the noise slope, at 3 dB for each octave between
        /// the limits: 20 Hz to 20 kHz spans log2(1000) ≈ 9.97 octaves, giving about 29.9 dB.
        /// </summary>
        private readonly double logDisplayFreqRange_;

        private double gainDb_;
        private GeneratorFunction functionType_;
        private double toneFreqHz_;
        private bool bandPassIn_;
        private double bandpassCentreFreqHz_;
        private double bandpassBandwidthOct_;

        /// <summary>
        /// Set only by UpdateBandPassFreqRange and stay 0 until it runs.
        /// </summary>
        private double bandpassLowCutoffHz_;
        private double bandpassHighCutoffHz_;
        private EventHandler chartChanged_;

        public FuncGenPlusGraphCalc(int numPlotValues, double minDisplayFreqHz, double maxDisplayFreqHz, double minGraphGainDb, double maxGraphGainDb)
        {
            plotValues_ = new double[numPlotValues];
            minDisplayFreqHz_ = minDisplayFreqHz;
            maxDisplayFreqHz_ = maxDisplayFreqHz;
            minGraphGainDb_ = minGraphGainDb;
            maxGraphGainDb_ = maxGraphGainDb;
            logDisplayFreqRange_ = 3 * Math.Log(maxDisplayFreqHz_ / minDisplayFreqHz_, 2);

            // Fills the array from the fields' default values; no handler can be attached yet, so
            // the event reaches nobody.
            CalculatePlotValues();
        }

        public double GainDb
        {
            get => gainDb_;
            set
            {
                // The equality check skips recalculation and the GraphChanged event when the same
                // gain is set again.
                if (!gainDb_.Equals(value))
                {
                    gainDb_ = value;
                    CalculatePlotValues();
                }
            }
        }

        public GeneratorFunction FunctionType
        {
            get => functionType_;
            set
            {
                if (functionType_ != value)
                {
                    functionType_ = value;
                    CalculatePlotValues();
                }
            }
        }

        public double ToneFreqHz
        {
            get => toneFreqHz_;
            set
            {
                if (!toneFreqHz_.Equals(value))
                {
                    toneFreqHz_ = value;
                    // Only Sine and Square recompute here, so other types keep their array and
                    // raise no event.
                    if (functionType_ == GeneratorFunction.Sine || functionType_ == GeneratorFunction.Square)
                        CalculatePlotValues();
                }
            }
        }

        public bool BandPassInState
        {
            get => bandPassIn_;
            set
            {
                if (bandPassIn_ != value)
                {
                    bandPassIn_ = value;
                    // The band-pass state only shapes the PassThrough plot.
                    if (functionType_ == GeneratorFunction.PassThrough)
                        CalculatePlotValues();
                }
            }
        }

        public double BandPassCentreFreqHz
        {
            get => bandpassCentreFreqHz_;
            set
            {
                if (!bandpassCentreFreqHz_.Equals(value))
                {
                    bandpassCentreFreqHz_ = value;
                    UpdateBandPassFreqRange();
                }
            }
        }

        public double BandPassBandwidthOct
        {
            get => bandpassBandwidthOct_;
            set
            {
                if (!bandpassBandwidthOct_.Equals(value))
                {
                    bandpassBandwidthOct_ = value;
                    UpdateBandPassFreqRange();
                }
            }
        }

        public event EventHandler GraphChanged
        {
            add => chartChanged_ += value;
            remove => chartChanged_ -= value;
        }

        public void UpdateBandPassFreqRange()
        {
            // The cutoffs sit half the bandwidth in octaves either side of the centre: 1000 Hz
            // with 2 octaves gives 1000·2^-1 = 500 Hz and 1000·2^1 = 2000 Hz.
            bandpassLowCutoffHz_ = bandpassCentreFreqHz_ * Math.Pow(2, -0.5 * bandpassBandwidthOct_);
            bandpassHighCutoffHz_ = bandpassCentreFreqHz_ * Math.Pow(2, 0.5 * bandpassBandwidthOct_);
            // The plot is recomputed only while PassThrough is shown; the cutoffs are updated
            // regardless.
            if (functionType_ == GeneratorFunction.PassThrough)
                CalculatePlotValues();
        }

        private void CalculatePlotValues()
        {
            // A type that matches no case leaves the previous values in place, yet the event is
            // still raised.
            switch (functionType_)
            {
                case GeneratorFunction.Sine:
                case GeneratorFunction.Square: CalculateSineCalcPlotValues(); break;
                case GeneratorFunction.Noise: CalculateNoisePlotValues(); break;
                case GeneratorFunction.PassThrough: CalculatePassThroughCalcPlotValues(); break;
            }
            // Raised after the array is filled, so handlers that call GetPlotValues see the new
            // values.
            DistributeEvent();
        }

        private void DistributeEvent()
        {
            chartChanged_?.Invoke(this, EventArgs.Empty);
        }

        private void CalculateSineCalcPlotValues()
        {
            // Maps the gain linearly between the graph limits: with limits of -60 and 0 dB, a gain
            // of -20 dB gives 40/60 ≈ 0.67. Equal limits give 0 and avoid dividing by zero. Only
            // the lower end is clamped.
            double plotGain = maxGraphGainDb_.Equals(minGraphGainDb_) ? 0 : (gainDb_ - minGraphGainDb_) / (maxGraphGainDb_ - minGraphGainDb_);
            if (plotGain < 0) plotGain = 0;

            for (int i = 0; i < plotValues_.Length; i++)
            {
                // Draws two full sine cycles (4π over the index range) centred on 0.5, with the
                // normalised gain setting the amplitude; at gain 1 the values span 0 to 1.
                plotValues_[i] = 0.5 + 0.5 * plotGain * Math.Sin(4 * Math.PI * i / (plotValues_.Length - 1));
            }
        }

        private double GetFreq(int arrayIndex)
        {
            // Index 0 maps to minDisplayFreqHz and the last index to maxDisplayFreqHz, spaced
            // geometrically: with 20 Hz to 20 kHz and 101 points, index 50 gives 20·1000^0.5 ≈ 632
            // Hz.
            double val = (double)arrayIndex / (double)(plotValues_.Length - 1);
            return minDisplayFreqHz_ * Math.Pow(maxDisplayFreqHz_ / minDisplayFreqHz_, val);
        }

        private void CalculateNoisePlotValues()
        {
            double plotGainLow, plotGainHigh;
            if (maxGraphGainDb_.Equals(minGraphGainDb_))
            {
                plotGainLow = 0;
                plotGainHigh = 0;
            }
            else
            {
                plotGainLow = (gainDb_ - minGraphGainDb_) / (maxGraphGainDb_ - minGraphGainDb_);
                // The high end sits below the low end by the octave-based drop in the same
                // normalised units: a 29.9 dB drop on a 60 dB graph lowers it by about 0.5.
                plotGainHigh = plotGainLow - logDisplayFreqRange_ / (maxGraphGainDb_ - minGraphGainDb_);
            }

            for (int i = 0; i < plotValues_.Length; i++)
            {
                // Index 0 takes plotGainLow and the last index takes plotGainHigh, so the array is
                // filled in the same direction as GetFreq, where index 0 is the lowest
                // frequency.
                plotValues_[i] = plotGainLow + (plotGainHigh - plotGainLow) * i / (plotValues_.Length - 1);
            }
        }

        private void CalculatePassThroughCalcPlotValues()
        {
            double plotGain = maxGraphGainDb_.Equals(minGraphGainDb_) ? 0 : (gainDb_ - minGraphGainDb_) / (maxGraphGainDb_ - minGraphGainDb_);

            for (int i = 0; i < plotValues_.Length; i++)
            {
                double freq = GetFreq(i);
                // With the band-pass in, frequencies outside the cutoffs get -1, below the 0..1
                // range. Inside the band, or with the band-pass out, the point takes the flat
                // gain.
                plotValues_[i] = (bandPassIn_ && (freq < bandpassLowCutoffHz_ || freq > bandpassHighCutoffHz_)) ? -1 : plotGain;
            }
        }

        public double[] GetPlotValues(out bool plotShapeIsFillable)
        {
            plotShapeIsFillable = functionType_ == GeneratorFunction.Sine || functionType_ == GeneratorFunction.Square ||
                                    (functionType_ == GeneratorFunction.PassThrough && bandPassIn_);
            // Returns a copy, so callers can't alter the stored array between recalculations.
            return plotValues_.Clone() as double[];
        }
    }
}
