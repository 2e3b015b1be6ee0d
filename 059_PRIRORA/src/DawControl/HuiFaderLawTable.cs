using System;
using System.Collections.Generic;
using System.Linq;

using JetBrains.Annotations;

namespace DawControl
{
    /// <summary>
    /// Lookup table of decibel values and fader positions on the 0 to 1022 scale, used to convert
    /// between the two.
    /// </summary>
    internal static class HuiFaderLawTable
    {
        /// <summary>
        /// Keys must be unique and in rising order, because the two lists are read out as matching
        /// pairs in insertion order. The top key works out to 10 dB, which is MaxDecibelLevel, so
        /// full scale 1022 sits at the top of the dB range. For example, 0 dB maps to 766.
        /// </summary>
        [NotNull] private static readonly Dictionary<double, double> DecibelToFaderPositionMapping =
            new Dictionary<double, double>
            {
                {
                    -1e4, 0
                }, // Use a very low number to represent -inf dB
                {
                    -84, 16
                },
                {
                    -60, 70
                },
                {
                    -50, 100
                },
                {
                    -40, 132
                },
                {
                    -30, 256
                },
                {
                    -20, 378
                },
                {
                    -10, 572
                },
                {
                    -5, 668
                },
                {
                    0, 766
                },
                {
                    5, 872
                },
                {
                    Math.Min(12, MaxDecibelLevel), 1022
                }
            };

        #region Fields

        /// <summary>The highest decibel level of the fader scale</summary>
        private const double MaxDecibelLevel = 10;

        #endregion

        #region Private Methods

        /// <summary>Pro Tools takes a float in dB, we should transform the result into -inf - +10dB range.</summary>
        private static double ClampRange(double decibels)
        {
            // Only the upper end is limited; low values, including very negative ones, pass
            // through unchanged.
            return Math.Min(decibels, MaxDecibelLevel);
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the decibel values and their matching fader positions.
        /// </summary>
        /// <param name="decibels">The decibel values</param>
        /// <param name="faderPositions">The fader positions for the decibel values</param>
        public static void ResolveTreeNode(out IReadOnlyList<double> decibels, out IReadOnlyList<double> faderPositions)
        {
            // Both lists are copied from one dictionary, so the same index in each gives a
            // matching pair (element 9 is 0 dB and 766). This relies on the dictionary keeping
            // insertion order, which holds here because nothing is ever removed.
            decibels = DecibelToFaderPositionMapping.Keys.ToList().AsReadOnly();
            faderPositions = DecibelToFaderPositionMapping.Values.ToList().AsReadOnly();
        }

        #endregion
    }
}
