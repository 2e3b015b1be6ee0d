/*
 * Holds one spectrogram row for each FftAnalyserDisplay as a 320-element array of dB values,
 * filled with per-display defaults when constructed. Callers read and write the arrays in place
 * through GetDbValues. The copy constructor deep-copies a row. TakeMax merges other rows into this
 * one bin by bin, which lets several rows be folded into a single column.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Tools
{
	/// <summary>
	/// A row of values in db to be used for building up a spectrogram.
	/// i.e. 320 audio frequency bins.
	/// </summary>
	public class FftAnalyserValues
	{
        /// <summary>
        /// Defaults written by Reset. The two level displays start at their heat map minimum, so an
        /// idle bin shows as the lowest value, while the difference display starts at 0 dB, meaning
        /// no difference.
        /// </summary>
        protected static readonly Dictionary<FftAnalyserDisplay, double> s_resetVals = new Dictionary<FftAnalyserDisplay, double> {
            // Default these db values to display when off
            {
                FftAnalyserDisplay.CentreLeft,
                FftAnalyserViewModel.GetHeatMap(FftAnalyserDisplay.CentreLeft).MinValue
            },
            {
                FftAnalyserDisplay.Right,
                FftAnalyserViewModel.GetHeatMap(FftAnalyserDisplay.Right).MinValue
            },
            {
                FftAnalyserDisplay.RightLeftDifference,
                // Show nothing by default
                0
            }
        };

        private readonly Dictionary<FftAnalyserDisplay, double[]> m_values;

		public FftAnalyserValues()
		{
            // Builds one array per enum value so every display has a row; the size 320 must match
            // the bin loop in TakeMax.
            m_values = Enum.GetValues(typeof(FftAnalyserDisplay)).OfType<FftAnalyserDisplay>().ToDictionary(
                key => key,
                key => new double[320]
            );

            this.Reset();
		}

        public FftAnalyserValues(FftAnalyserValues other)
        {
            m_values = new Dictionary<FftAnalyserDisplay, double[]>();
            foreach (var val in Enum.GetValues(typeof(FftAnalyserDisplay))) {
                // Clones each array so the copy owns its storage, and later writes or TakeMax
                // calls on either instance leave the other untouched; no Reset is needed because
                // every bin is copied.
                m_values[(FftAnalyserDisplay)val] = (double[])other.GetDbValues((FftAnalyserDisplay)val).Clone();
            }
        }

        /// <summary>
        /// Get db values for display
        /// </summary>
        public double[] GetDbValues(FftAnalyserDisplay display)
        {
            // Returns the stored array itself, not a copy, so writes by the caller change this row
            // directly.
            return m_values[display];
        }

        /// <summary>
        /// Reset to defaults - used on init
        /// </summary>
        public void Reset()
        {
            foreach (var pair in m_values) {
                var display = pair.Key;
                var data = pair.Value;
                for (int i = 0; i < data.Length; i++) {
                    // Every key in m_values must have an entry in s_resetVals, otherwise this
                    // lookup throws.
                    data[i] = s_resetVals[display];
                }
            }
        }

        /// <summary>
        /// Update with max value
        /// </summary>
        public void TakeMax(FftAnalyserDisplay? display, params FftAnalyserValues[] others)
        {
            // With nothing to merge, the row is left as it is.
            if (others == null || others.Length == 0) {
                return;
            }
            var displays = Enum.GetValues(typeof(FftAnalyserDisplay)).OfType<FftAnalyserDisplay>();

            // A null display merges every display; a given display limits the work to that one
            // row.
            foreach (var disp in display == null ? displays : new[] { display.Value }) {
                var myVals = m_values[disp];
                for (int i = 0; i < 320; i++) {
                    foreach (var other in others) {
                        var otherVals = other.m_values[disp];
                        if (disp == FftAnalyserDisplay.RightLeftDifference) {
                            // Determine max by abs
                            if (Math.Abs(myVals[i]) < Math.Abs(otherVals[i])) {
                                myVals[i] = otherVals[i];
                            }
                        } else {
                            // Standard max determination
                            if (myVals[i] < otherVals[i]) {
                                myVals[i] = otherVals[i];
                            }
                        }
                    }
                }
            }
        }
	}
}
