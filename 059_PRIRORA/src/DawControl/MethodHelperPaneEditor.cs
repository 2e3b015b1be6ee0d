using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DawControl;

namespace DawControl
{
    /// <summary>
    /// Lookup table of fader levels in dB and their fader sample values.
    /// </summary>
    internal static class MethodHelperPaneEditor
    {
        /// <summary>
        /// Rows are keyed by dB, and a repeated key would throw ArgumentException when the type is
        /// first used. The last key evaluates to 10.0, so 10 dB maps to 1022.
        /// </summary>
        private static readonly Dictionary<double, double> s_dbToSample = new Dictionary<double, double>
        {
            { -10000.0,  0.0 },    // -inf.dB
            { -84.0,    16.0 },
            { -60.0,    70.0 },
            { -50.0,   100.0 },
            { -40.0,   132.0 },
            { -30.0,   256.0 },
            { -20.0,   378.0 },
            { -10.0,   572.0 },
            { -5.0,    668.0 },
            {  0.0,    766.0 },
            {  5.0,    872.0 },
            { Math.Min(12.0, 10.0), 1022.0 },
        };

        /// <summary>
        /// Returns the dB values and the matching fader sample values.
        /// </summary>
        /// <param name="dBValues"></param>
        /// <param name="samples"></param>
        public static void ConnectDevice(out IReadOnlyList<double> dBValues, out IReadOnlyList<double> samples)
        {
            // Keys and Values enumerate in the same order, so index i of both lists is one row.
            // Each call builds new lists.
            dBValues = s_dbToSample.Keys.ToList().AsReadOnly();
            samples = s_dbToSample.Values.ToList().AsReadOnly();
        }
    }
}
