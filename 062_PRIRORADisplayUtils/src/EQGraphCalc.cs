using System;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Implements all the details of graph calculations required by an EQ monitoring tool.
    /// Critical operating concept is the function to update the values when solver info comes in.
    /// This class is common to both dynamic and graphic EQ.
    ///
    /// Calculates from the data you feed...this class doesn't know what a graphic
    /// or a dynamic EQ is.
    /// </summary>
    public class EQGraphCalc
    {
        internal static readonly SeverityTraceSource _clTrace = new SeverityTraceSource("EQGraphCalc");

        #region Begin Class Data

        private object _DataLock = new object();

        private double _MinFreq;
        private double _MaxFreq;
        private int _NumPoints;
        private double _MaxPlottedPhaseDegrees;

        private EQGraphValueEventArgs _EQGraphValueEventArgs;

        private int _NumBiquads;                // number of sections
        private bool _FirstTime = true;

        private bool _PlotGain;                 // Request to plot gain
        private bool _PlotPhase;                // Request to plot phase
        private bool _WrapPhase;                // Wrap phase so it doesn't clip at plus or minus 180 degrees

        /// <summary>
        /// Total frequency (composite) response of the equalizer.
        /// This total is the product (in linear terms) of the individual biquad responses.
        /// </summary>
        private double[] _ResultingGain;

        /// <summary>
        /// Total phase response of the equalizer.
        /// This total is the sum of the individual biquad responses.
        /// </summary>
        private double[] _ResultingPhase;

        /// <summary>
        /// Frequency vector for the resulting gain and/or total phase.
        /// </summary>
        private double[] _FreqVect;

        /// <summary>
        /// Frequency response of the individual biquads.
        /// [<i>Section x Freq</i>]
        /// </summary>
        private double[,] _PartialGain;

        /// <summary>
        /// Phase response of the individual biquads.
        /// [<i>Section x Freq</i>]
        /// </summary>
        private double[,] _PartialPhase;

        #endregion Begin Class Data

        #region Begin EQGraphCalc Methods

        #region Begin Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="minFreq">Minimum frequency to plot</param>
        /// <param name="maxFreq">Maximum frequency to plot. This is independent of the Nyquist frequency; it is entirely possible to plot
        /// gain beyond the guaranteed range of the EQ</param>
        /// <param name="numPoints">Number of points over which points are to be plotted. Larger numbers give
        /// greater resolution, but reduced performance.</param>
        /// <param name="plotGain">True if gain is to be calculated, false otherwise</param>
        /// <param name="plotPhase">True if phase is to be calculated, false otherwise</param>
        /// <param name="maxPlottedPhaseDegrees">Maximum value to which phase is to be plotted.</param>
        /// <param name="wrapPhase">True to wrap phase so it doesn't clip at plus or minus 180 degrees</param>
        public EQGraphCalc(double minFreq, double maxFreq, int numPoints, bool plotGain = true, bool plotPhase = false, double maxPlottedPhaseDegrees = 180, bool wrapPhase = true)
        {
            _PlotGain = plotGain;
            _PlotPhase = plotPhase;
            _MaxPlottedPhaseDegrees = maxPlottedPhaseDegrees;
            _WrapPhase = wrapPhase;
            SetPlotRange(minFreq, maxFreq, numPoints);
        }

        /// <summary>
        /// Finds the point on a graph corresponding to a particular frequency, using a log axis.
        /// </summary>
        /// <param name="freq">Frequency for which a point is desired</param>
        /// <param name="minFreq">Minimum frequency of the graph</param>
        /// <param name="maxFreq">Maximum frequency of the graph</param>
        /// <param name="numPoints">Number of points</param>
        /// <returns>Floating point number of points</returns>
        public static double GetFrequencyPoint(double freq, double minFreq, double maxFreq, int numPoints)
        {
            // The point is fractional, on a log axis. For example, 20 Hz to 20 kHz over 301 points
            // puts 632 Hz at point 150. Frequencies below minFreq give negative points.
            return (Math.Log(freq / minFreq, maxFreq / minFreq) * (numPoints - 1));
        }

        /// <summary>
        /// Lowest frequency to be plotted
        /// </summary>
        public double MinFreq => _MinFreq;

        /// <summary>
        /// Highest frequency to be plotted
        /// </summary>
        public double MaxFreq => _MaxFreq;

        /// <summary>
        /// Resolution: number of points to be plotted
        /// </summary>
        public int NumPoints => _NumPoints;

        /// <summary>
        /// Maximum value to which phase is to be plotted
        /// </summary>
        public double MaxPlottedPhaseDegrees => _MaxPlottedPhaseDegrees;

        /// <summary>
        /// Sets the range of frequencies to be calculated, and the number of points to calculate in the graph.
        /// </summary>
        /// <param name="minFreq">Minimum frequency to be plotted</param>
        /// <param name="maxFreq">Maximum frequency to be plotted</param>
        /// <param name="numPoints">Number of points to generate.
        /// Wide ranges with larger numbers of points give smoother frequency plots.</param>
        private void SetPlotRange(double minFreq, double maxFreq, int numPoints)
        {
            lock (_DataLock)
            {
                _MinFreq = minFreq;
                _MaxFreq = maxFreq;
                _NumPoints = numPoints;
                _FreqVect = new double[_NumPoints];
                CalculateFrequencies();
                _FirstTime = true;
                _ResultingPhase = new double[_NumPoints];
                _ResultingGain = new double[_NumPoints];

                if (_EQGraphValueEventArgs != null)
                {
                    // After the range changes, the last coefficients are replayed, so the partial
                    // arrays are rebuilt for the new size because _FirstTime is set.
                    Update(_EQGraphValueEventArgs);
                }
            }
        }

        /// <summary>
        /// Update the resulting graphs with the current EQ coefficients.
        /// </summary>
        /// <param name="graphValueEventArgs">State of the EQ event</param>
        public void Update(EQGraphValueEventArgs graphValueEventArgs)
        {
            lock (_DataLock)
            {
                var previousEvt = _EQGraphValueEventArgs;
                _EQGraphValueEventArgs = graphValueEventArgs;

                // The per-section arrays are reallocated whenever the section count changes, or on
                // first use, because incremental updates index the previous arrays.
                if ((previousEvt == null) || (_NumBiquads != _EQGraphValueEventArgs.Biquads.Count) || _FirstTime)
                {
                    _NumBiquads = _EQGraphValueEventArgs.Biquads.Count;
                    if (_PlotGain)
                    {
                        _PartialGain = new double[_NumBiquads, _NumPoints];
                    }
                    if (_PlotPhase)
                    {
                        _PartialPhase = new double[_NumBiquads, _NumPoints];
                    }

                    _FirstTime = false;
                    RecalculateAllBiquads();
                }
                else
                {
                    // A new sample rate changes every section's response, even when the
                    // coefficients are unchanged.
                    if (previousEvt.SampleRate != _EQGraphValueEventArgs.SampleRate)
                    {
                        RecalculateAllBiquads();
                    }
                    else
                    {
                        for (int i = 0; i < _EQGraphValueEventArgs.Biquads.Count; i++)
                        {
                            // Only sections whose parameters differ are recalculated. This relies
                            // on Equals comparing parameter values.
                            if (!Equals(previousEvt.Biquads[i], _EQGraphValueEventArgs.Biquads[i]))
                            {
                                UpdateBiquad(i);
                            }
                        }
                    }
                }
                // The total is always rebuilt, because any section may have changed.
                CalculateTotalResponse();
            }
        }

        /// <summary>
        /// Determines whether the EQ last supplied is in circuit.
        /// </summary>
        /// <returns>true if the EQ is in circuit, false otherwise.</returns>
        public bool GraphInCircuit()
        {
            bool inCircuit = false;

            if (_EQGraphValueEventArgs != null)
            {
                inCircuit = _EQGraphValueEventArgs.InCircuit;
            }
            return inCircuit;
        }

        /// <summary>
        /// Gets the equalizer response (gain or phase) across the plotted frequencies.
        /// </summary>
        /// <param name="plotType">Describes whether to plot gain or phase</param>
        /// <returns>Array of plotted values</returns>
        public double[] GetPlotValueArray(EQGraphPlotType plotType = EQGraphPlotType.db)
        {
            double[] pltArray;

            lock (_DataLock)
            {
                switch (plotType)
                {
                    case EQGraphPlotType.db:
                        pltArray = (double[])_ResultingGain.Clone();
                        if (!_PlotGain)
                        {
                            _clTrace.TraceEvent(TraceEventType.Error, 0, "Request to plot EQ gain, but gains not being calculated");
                        }
                        break;

                    case EQGraphPlotType.phase:
                        pltArray = (double[])_ResultingPhase.Clone();
                        if (!_PlotPhase)
                        {
                            _clTrace.TraceEvent(TraceEventType.Error, 0, "Request to plot EQ phase, but phases not being calculated");
                        }
                        break;

                    default:
                        _clTrace.TraceEvent(TraceEventType.Error, 0, "Don't know how to plot EQ graph as {0}", plotType);
                        pltArray = new double[NumPoints];
                        break;
                }
            }

            return pltArray;
        }

        /// <summary>
        /// Gets the point corresponding to the specified frequency.
        /// </summary>
        /// <param name="frequency">The desired frequency for which a point is desired</param>
        /// <returns>Floating point number corresponding to the frequency</returns>
        public double GetPoint(double frequency)
        {
            return GetFrequencyPoint(frequency, _MinFreq, _MaxFreq, _NumPoints);
        }

        /// <summary>
        /// Gets the number of points per octave
        /// </summary>
        /// <returns>Number of points per octave. Not required to be integer</returns>
        public double GetOctaveWidth()
        {
            double numOctaves = Math.Log((_MaxFreq / _MinFreq), 2);

            // This is the number of points per octave. For example, 20 Hz to 20480 Hz is 10
            // octaves, so 301 points give 30 points per octave.
            return (_NumPoints - 1) / numOctaves;
        }
        #endregion Begin Public Methods

        #region Begin Private Methods

        private void CalculateFrequencies()
        {
            lock (_DataLock)
            {
                // Equally spaced points on a log axis
                var r = _MaxFreq / _MinFreq;
                var maxIndex = _NumPoints - 1;
                for (int i = 0; i < _NumPoints; i++)
                {
                    // The points are evenly spaced on a log axis: the first point is exactly
                    // _MinFreq and the last is _MaxFreq.
                    _FreqVect[i] = _MinFreq * Math.Pow(r, (i / (double)maxIndex));
                }
            }
        }

        /// <summary>
        /// Recalculate entire EQ response with whatever is in the _EQGraphValueEventArgs
        /// </summary>
        private void RecalculateAllBiquads()
        {
            lock (_DataLock)
            {
                // Update of the transfer function of each filter
                for (int i = 0; i < _EQGraphValueEventArgs.Biquads.Count; i++)
                {
                    UpdateBiquad(i); // filter number
                }
            }
        }

        /// <summary>
        /// Extracts resulting gain and phase from given biquad filter
        /// </summary>
        private void CalculateBiquadResponse(double wOnFs, EQGraphValueEventArgs.EQBiquadParams coefs, out double gain, out double phase)
        {
            var cosWOFs = Math.Cos(wOnFs);
            var sinWOFs = Math.Sin(wOnFs);
            var cos2WOFs = Math.Cos(2 * wOnFs);
            var sin2WOFs = Math.Sin(2 * wOnFs);

            gain = 0;
            phase = 0;

            // If the numerator and the denominator complex products are given in the form:
            // Num = a + j*b
            // Den = c + j*d
            // the gain and the phase are respectively:
            // Gain = A * sqrt((a*a + b*b)/(c*c + d*d))
            // Phase = arctg((b*c - a*d)/(a*c + b*d))
            double a = 1 + (coefs.CoeffA * cosWOFs) + (coefs.CoeffB * cos2WOFs);    // Real part of numerator
            double b = (coefs.CoeffA * sinWOFs) + (coefs.CoeffB * sin2WOFs);        // Imaginary part of numerator
            double c = 1 - (coefs.CoeffC * cosWOFs) - (coefs.CoeffD * cos2WOFs);    // Real part of denominator
            double d = -(coefs.CoeffC * sinWOFs) - (coefs.CoeffD * sin2WOFs);       // Imaginary part of denominator

            if (_PlotGain)
            {
                // Gain calculation
                gain = Math.Abs(coefs.CoeffE) * Math.Sqrt((Math.Pow(a, 2) + Math.Pow(b, 2)) / (Math.Pow(c, 2) + Math.Pow(d, 2)));   // Linear (not dB)
            }
            if (_PlotPhase)
            {
                // Phase calculation.  Use atan2() so that all quadrants are correctly covered.
                var phaseNum = Math.Atan2(-b, a);
                var phaseDen = Math.Atan2(-d, c);
                phase = phaseNum - phaseDen;    // Radians

                if (coefs.CoeffE < 0)
                {
                    // signal is inverted. need to generate a phase plot that reflects that.
                    phase += Math.PI;
                }
            }
        }

        /// <summary>
        /// Function to update frequency response and phase of a biquad filter
        /// </summary>
        private void UpdateBiquad(int n)
        {
            lock (_DataLock)
            {

                // Calculation of the transmittance of the filter
                EQGraphValueEventArgs.EQBiquadParams coefs = _EQGraphValueEventArgs.Biquads[n];

                // Multiplying by a frequency in Hz gives the normalised angular frequency, omega
                // over Fs, in radians per sample.
                double Fs_norm = (2 * Math.PI) / _EQGraphValueEventArgs.SampleRate;

                for (int i = 0; i < _NumPoints; i++)
                {
                    double wOFs = Fs_norm * _FreqVect[i];
                    CalculateBiquadResponse(wOFs, coefs, out var gain, out var phase);
                    if (_PlotGain)
                    {
                        _PartialGain[n, i] = gain;
                    }
                    if (_PlotPhase)
                    {
                        _PartialPhase[n, i] = phase;
                    }
                }

                // Near the filter frequency, replace the points either side so peaks are not missed
                if (coefs.Frequency >= 0)
                {
                    // BinarySearch relies on _FreqVect being in ascending order. A negative result
                    // gives, by complement, the index of the first frequency above the filter
                    // frequency.
                    int index = Array.BinarySearch(_FreqVect, coefs.Frequency);
                    int uppIndex = index >= 0 ? index : ~index;
                    // The two grid points either side of the filter frequency are candidates for
                    // replacement with responses just below and just above it, so a sharp peak
                    // between grid points still appears. A point is replaced only if NearPeak
                    // accepts it.
                    int lowIndex = uppIndex - 1;
                    if ((lowIndex >= 0) && (uppIndex < _NumPoints))
                    {
                        // Slighty less than and greater than normal angular frequency so we can form a slope
                        var wOFs = Fs_norm * coefs.Frequency * 0.99999;
                        CalculateBiquadResponse(wOFs, coefs, out var gainLow, out var phase1);

                        var wOFs2 = Fs_norm * coefs.Frequency * 1.00001;
                        CalculateBiquadResponse(wOFs2, coefs, out var gainUpp, out var phase2);

                        if (_PlotGain)
                        {
                            // A filter frequency outside the plotted range gives lowIndex -1 or
                            // uppIndex NumPoints, and the check above then skips this block, so
                            // nothing is written.
                            if (NearPeak(_PartialGain, n, lowIndex))
                                _PartialGain[n, lowIndex] = gainLow;

                            if (NearPeak(_PartialGain, n, uppIndex))
                                _PartialGain[n, uppIndex] = gainUpp;
                        }

                        if (_PlotPhase)
                        {
                            if (NearPeak(_PartialPhase, n, lowIndex))
                                _PartialPhase[n, lowIndex] = phase1;

                            if (NearPeak(_PartialPhase, n, uppIndex))
                                _PartialPhase[n, uppIndex] = phase2;
                        }
                    }
                }
            }
        }

        private bool NearPeak(double[,] vals, int x, int y)
        {
            bool nearPeak = false;

            // If we're at an extreme, just do the interpolation
            if ((y == 0) || (y == vals.GetLength(1) -1))
            {
                nearPeak = true;
            }
            // If the curve changes direction, we're at a peak
            else if ((y >= 1) && (y <= vals.GetLength(1) - 2))
            {
                // A point counts as near a peak when the slope changes sign on either side of it.
                nearPeak = !((vals[x, y - 1] < vals[x, y]) == (vals[x, y] < vals[x, y + 1]));
            }

            return nearPeak;
        }

        /// <summary>
        /// Total equivalent frequency response: obtained from the product of the individual complex responses.
        /// The magnitude is determined by the product of the gain at each frequency and is transformed to dB.
        /// The resulting phase is determined by the sum of the phases of each affected frequency.
        /// </summary>
        private void CalculateTotalResponse()
        {
            lock (_DataLock)
            {
                for (int i = 0; i < _NumPoints; i++)
                {
                    // Phase
                    if (_PlotPhase)
                    {
                        double sum = 0;     // Sum of all the phases of the composing biquads
                        for (int j = 0; j < _NumBiquads; j++)
                        {
                            sum = sum + _PartialPhase[j, i];
                        }
                        // This constant is 180/pi, which converts radians to degrees.
                        _ResultingPhase[i] = 57.29577951308232 * sum; // radians to degrees
                    }

                    // Gain
                    if (_PlotGain)
                    {
                        double prod = 1;    // Product of all the gains of the composing biquads
                        for (int j = 0; j < _NumBiquads; j++)
                        {
                            // Linear gains are multiplied, which equals adding them in dB.
                            prod = prod * _PartialGain[j, i];
                        }
                        // A zero product gives negative infinity dB.
                        _ResultingGain[i] = 20 * Math.Log10(prod); // db
                    }
                } // ends loop

                // Wrap phase into the plotted range
                if (_PlotPhase && _WrapPhase)
                {
                    WrapPhaseValues(_ResultingPhase, _MaxPlottedPhaseDegrees);
                }
            }
        }

        internal static void WrapPhaseValues(double[] values, double maxPhase)
        {
            // Starting point
            double prevPhaseUnwrapped = 0;
            for (int i = 0; i < values.Length; i++)
            {
                // The remainder in C# keeps the sign of the dividend, so both signs are folded
                // into the range -maxPhase to +maxPhase.
                double curPhaseWrapped = values[i] % (2 * maxPhase);
                if (curPhaseWrapped > maxPhase)
                {
                    curPhaseWrapped -= 2 * maxPhase;
                }
                else if (curPhaseWrapped < -maxPhase)
                {
                    curPhaseWrapped += 2 * maxPhase;
                }

                // Square off the wraparound
                if (Math.Abs(curPhaseWrapped - prevPhaseUnwrapped) > maxPhase * 1.1)
                {
                    if (prevPhaseUnwrapped < 0)
                    {
                        // i is above zero here, because at i equal to 0 the previous value is 0
                        // and the wrapped value is within plus or minus maxPhase, so no jump can
                        // occur.
                        values[i - 1] = -maxPhase;
                        values[i] = maxPhase;
                    }
                    else
                    {
                        values[i - 1] = maxPhase;
                        values[i] = -maxPhase;
                    }
                }
                else
                {
                    // Normal case.
                    values[i] = curPhaseWrapped;
                }

                // The wrapped value, not the squared-off one, is used for comparison with the next
                // point.
                prevPhaseUnwrapped = curPhaseWrapped;
            }
        }

        #endregion End Private Methods

        #endregion End EQGraphCalc Methods
    }
}
