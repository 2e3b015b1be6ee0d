/*
 * Holds the limits and initial values for line and mic gain, the mic pad amount, extension methods
 * that apply the gain limits to a DecibelRange, and the list of allowed operating levels.
 */
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice;
using PRIRORA.UtilsLib;
using System;

namespace PRIRORA.SB_32_24
{
    public static class LineGain
    {
        public const float MinimumDecibels = -28,
                           MaximumDecibels =  6,
                           InitialValueDecibels = 0;

        /// <summary>
        /// Asserts that the range is not null, then calls Configure with the maximum first, the
        /// minimum second and the shift last.
        /// </summary>
        public static void ConfigureLineGainRange(this DecibelRange decibelRange, Boolean autopad, Single shift)
        {
            PriroraAssert.Assert(decibelRange is object);
            decibelRange.Configure(MaximumDecibels, MinimumDecibels, shift);
        }
    }

    public static class MicGain
    {
        /// <summary>
        /// The pad is stored as a negative number, -30, so the annotation attributes take its
        /// absolute value or divide its negation by three.
        /// </summary>
        public const Single MinimumDecibels = 2,
                            MaximumDecibels = 46,
                            InitialValueDecibels = 35,
                            PadAmountDecibels = -30;

        public static void ConfigureMicGainRange(this DecibelRange decibelRange, Boolean autopad, Single shift)
        {
            PriroraAssert.Assert(decibelRange is object);
            decibelRange.Configure(MaximumDecibels, MinimumDecibels, shift);
        }
    }

    public static class OperatingLevels
    {
        private static readonly Int32[] s_values = new[] { 15, 18, 20, 22, 24 };

        /// <summary>
        /// The default of 24 is the highest of the five values.
        /// </summary>
        public static Int32 DefaultValue = 24;

        /// <summary>
        /// Each read returns a new copy of the five levels, so callers cannot change the static
        /// array.
        /// </summary>
        public static Int32[] Values
        {
            get { return s_values.Clone() as Int32[]; }
        }
    }
}
