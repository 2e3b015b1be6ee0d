/*
 * Holds fixed breakpoint tables that pair decibel gains with fader positions on a 0 to 1023 scale:
 * one generic table and four DAW-specific ones. Each public getter copies one table into two
 * parallel read-only lists. Callers get fresh lists that cannot alter the shared tables. Index i
 * of the decibel list pairs with index i of the position list, because a dictionary's Keys and
 * Values enumerate in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DawControl
{
    public static class McuFaderGainMap
    {
        /// <remarks>
        /// It says Raw PRIRORA Gains because these are machine values mapping decibel
        /// to fader position calculated for csXXXX network protocols.  They are NOT
        /// what you see from the MCU for example.  The MCU has its own decibel to fader
        /// position map and they are NOT the same.
        /// </remarks>
        private static readonly Dictionary<double, double> priroraRawGains = new Dictionary<double, double>
        {
            { -10000, 0 },
            { -84, 16 },
            { -60, 70 },
            { -50, 102 },
            { -40, 164 },
            { -30, 288 },
            { -20, 414 },
            { -10, 538 },
            { -5, 670 },
            { 0, 800 },
            { 5, 972 },
            { LimitToMaxGain(10), 1023 },
        };

        /// <summary>
        /// Like the other tables, this one anchors a -10000 dB floor at position 0 and is written
        /// in ascending decibel order; its top entry is 10 dB at 1023.
        /// </summary>
        private static readonly Dictionary<double, double> priroraToLogicProGains = new Dictionary<double, double>
        {
            { -10000, 0 },
            { -85, 9 },
            { -70, 12 },
            { -60, 28 },
            { -50, 90 },
            { -40, 160 },
            { -30, 249 },
            { -20, 330 },
            { -15, 404 },
            { -10, 475 },
            { -6, 617 },
            { -3, 702 },
            { 0, 777 },
            { 3, 853 },
            { 6, 927 },
            { 10, 1023 },
        };

        /// <summary>
        /// Same shape as the table above but with its own breakpoints: 0 dB sits at 804 here
        /// against 777 above, so the same gain lands at a different position for each DAW.
        /// </summary>
        private static readonly Dictionary<double, double> priroraToCubaseGains = new Dictionary<double, double>
        {
            { -10000, 0 },
            { -85, 11 },
            { -70, 25 },
            { -60, 46 },
            { -50, 110 },
            { -40, 175 },
            { -30, 300 },
            { -20, 426 },
            { -15, 480 },
            { -10, 553 },
            { -5, 678 },
            { 0, 804 },
            { 6, 955 },
            { 10, 1023 },
        };

        /// <summary>
        /// The top key comes from LimitToMaxGain(10), which evaluates to 10, so this table also
        /// tops out at 10 dB.
        /// </summary>
        private static readonly Dictionary<double, double> priroraToStudioOneGains = new Dictionary<double, double>
        {
            { -10000, 0 },
            { -85, 28 },
            { -70, 36 },
            { -60, 40 },
            { -54, 77 },
            { -48, 114 },
            { -36, 212 },
            { -24, 360 },
            { -12, 507 },
            { -6, 630 },
            { 0, 778 },
            { 6, 925 },
            { LimitToMaxGain(10), 1023 },
        };

        /// <summary>
        /// Unlike the other tables, this one reaches full travel, 1023, at 6 dB and has no entry
        /// above it; its lowest point above the floor is -69 dB.
        /// </summary>
        private static readonly Dictionary<double, double> priroraToAbletonGains = new Dictionary<double, double>
        {
            { -10000, 0 },
            { -69, 2 },
            { -66, 11 },
            { -60, 35 },
            { -54, 69 },
            { -48, 106 },
            { -42, 146 },
            { -36, 191 },
            { -30, 244 },
            { -24, 309 },
            { -18, 409 },
            { -12, 563 },
            { -6, 716 },
            { 0, 870 },
            { 6, 1023 },
        };

        /// <summary>
        /// Clamps a gain to at most 10 dB and passes lower values unchanged, for example 12 gives
        /// 10 and -3 gives -3.
        /// </summary>
        private static double LimitToMaxGain(double gain)
        {
            return Math.Min(gain, 10d);
        }

        /// <summary>
        /// Each call allocates new lists, so a caller can keep the result without it changing on
        /// later calls.
        /// </summary>
        public static void GetPriroraToGenericMcuDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = priroraRawGains.Keys.ToList().AsReadOnly();
            faderPositionValues = priroraRawGains.Values.ToList().AsReadOnly();
        }

        /// <summary>
        /// Same copy pattern for the next table; both lists have 16 entries here.
        /// </summary>
        public static void GetPriroraToLogicProDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = priroraToLogicProGains.Keys.ToList().AsReadOnly();
            faderPositionValues = priroraToLogicProGains.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToCubaseDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = priroraToCubaseGains.Keys.ToList().AsReadOnly();
            faderPositionValues = priroraToCubaseGains.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToStudioOneDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = priroraToStudioOneGains.Keys.ToList().AsReadOnly();
            faderPositionValues = priroraToStudioOneGains.Values.ToList().AsReadOnly();
        }

        public static void GetPriroraToAbletonLiveDecibelAndFaderPositionValues(out IReadOnlyList<double> decibelValues, out IReadOnlyList<double> faderPositionValues)
        {
            decibelValues = priroraToAbletonGains.Keys.ToList().AsReadOnly();
            faderPositionValues = priroraToAbletonGains.Values.ToList().AsReadOnly();
        }
    }
}
