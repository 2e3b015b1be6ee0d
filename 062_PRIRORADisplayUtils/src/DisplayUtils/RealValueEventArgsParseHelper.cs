/*
 * Parses text typed by a user back into a RealValueEventArgs, reading the formats that
 * RealDisplayString writes. RealParseString first tries words and layouts tied to the DisplayAs,
 * such as off strings, ratios, positions, "Infinity" and "None". Next it tries infinity text when
 * a travel limit is infinite, and then a plain number with units stripped. The resulting display
 * value goes through GetFunctionValue and is clamped to TravelMin..TravelMax. The method returns
 * true only when no clamping was needed; a clamped value still produces args.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace DisplayUtils
{
    internal static class RealValueEventArgsParseHelper
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(RealValueEventArgsParseHelper));

        internal static bool RealParseString( this string inputValue,
                                          RealPrepareEventArgs prepareEventArgs,
                                          out RealValueEventArgs realValueEventArgs)
        {
            // The out value stays null on every early false return and when GetFunctionValue
            // fails.
            realValueEventArgs = null;

            bool rv = false;
            double? realValue = null;
            // Multiplies only the generic number parse. For Frequency it ends up as 1/1000 or 1,
            // so "440" becomes 0.44 and "2.5k" becomes 2.5; for FrequencyLog "2.5k" becomes 2500.
            double magnitude = 1;

            switch (prepareEventArgs.DisplayAs)
            {
                case DisplayAs.DecibelsMax3:
                    // "Off" becomes -10000, far below the -85 display threshold; the clamp then
                    // pulls it to TravelMin if the conversion result lies below that.
                    if (string.Equals(inputValue, "Off", StringComparison.OrdinalIgnoreCase))
                        realValue = -10000;
                    break;
                case DisplayAs.Frequency:
                case DisplayAs.FrequencyLog:
                    if (!ParseFrequency(inputValue, prepareEventArgs, out realValue, ref magnitude))
                        return false;

                    if (prepareEventArgs.DisplayAs == DisplayAs.Frequency)
                        magnitude /= 1000;
                    break;

                case DisplayAs.Picture:
                    if (!ParseRatio(inputValue, out realValue))
                        return false;
                    break;

                case DisplayAs.Position_1_1_PanKnob:
                case DisplayAs.Position_1_1_BinauralPanKnob:
                    if (!ParsePosition(inputValue, -1, 1, out realValue))
                        return false;
                    break;

                case DisplayAs.Position_0_1:
                    if (!ParsePosition(inputValue, 0, 1, out realValue))
                        return false;
                    break;

                case DisplayAs.Position_0_1_ST:
                    if (!ParsePosition(inputValue, 0, 1, out realValue))
                        return false;
                    break;

                case DisplayAs.FilterFrTestMeter:
                    // Matches the "Infinity" text from StepsDisplayString; int.MaxValue then
                    // passes through the same conversion and clamping as any other value.
                    if (string.Equals(inputValue, "Infinity", StringComparison.OrdinalIgnoreCase))
                        realValue = int.MaxValue;
                    break;

                case DisplayAs.AutoPanLfoSteps:
                    // inputValue is passed by ref because ParseRatioValue cuts off the ":1" part,
                    // and the generic parse below must see only the number.
                    if (!ParseRatioValue(ref inputValue, prepareEventArgs, out realValue))
                        return false;
                    break;
                case DisplayAs.Samples:
                    if (string.Equals(inputValue, "None", StringComparison.OrdinalIgnoreCase))
                        realValue = 1;
                    break;
            }

            if (!realValue.HasValue)
            {
                // PowerOfTen treats travel limits beyond ±1e11 as infinite. Infinity text typed
                // for it is stored as ±1e12 rather than as a true infinity.
                bool isMapOnInfinity = prepareEventArgs.DisplayAs == DisplayAs.PowerOfTen;

                if (double.IsPositiveInfinity(prepareEventArgs.TravelMax) || isMapOnInfinity && prepareEventArgs.TravelMax > 1e11)
                {
                    realValue = ParseInfinity(double.PositiveInfinity, inputValue);
                    if (isMapOnInfinity && realValue.HasValue)
                        realValue = 1e12;
                }

                // Negative infinity is tried only when positive infinity did not match.
                if (!realValue.HasValue && (double.IsNegativeInfinity(prepareEventArgs.TravelMin) || isMapOnInfinity && prepareEventArgs.TravelMin < -1e11))
                {
                    realValue = ParseInfinity(double.NegativeInfinity, inputValue);
                    if (isMapOnInfinity && realValue.HasValue)
                        realValue = -1e12;
                }
            }

            // For example, "-3.5 dB" is reduced to "-3.5". "12.5 kHz" for FrequencyLog becomes
            // 12.5 times the magnitude 1000, which is 12500.
            if (!realValue.HasValue)
            {
                // Every character except digits, '.' and '-' is stripped before parsing, so units
                // and letters are ignored. The culture's decimal separator is read as '.', and
                // TryParse then uses the invariant culture.
                if (double.TryParse(Regex.Replace(inputValue.Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, "."), @"[^.0-9-]", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var displayAs))
                    realValue = displayAs * magnitude;
                else
                {
                    traceSource.TraceEvent(TraceEventType.Warning,
                                              0,
                                              "RealParseString could not parse a valid real value from string '{0}'", inputValue);
                    return false;
                }
            }

            traceSource.TraceEvent(TraceEventType.Verbose,
                                      0,
                                      "RealParseString has valid display value of {0}", realValue.Value);

            // If the converted value is beyond a travel limit it is replaced by that limit. For
            // example, 12 with TravelMax 10 gives args holding 10, and the method returns false.
            if (prepareEventArgs.DisplayAs.GetFunctionValue(realValue.Value, prepareEventArgs.DisplayUnits, out var realvalueObj))
            {
                if (realvalueObj < prepareEventArgs.TravelMin)
                {
                    realvalueObj = prepareEventArgs.TravelMin;
                }
                else if (realvalueObj > prepareEventArgs.TravelMax)
                {
                    realvalueObj = prepareEventArgs.TravelMax;
                }
                else
                {
                    rv = true;
                }

                // Args are created even after clamping, so a caller can still apply the nearest
                // allowed value when the result is false.
                realValueEventArgs = new RealValueEventArgs(realvalueObj);
            }

            return rv;
        }

        /// <summary>
        /// Returns the given infinity when the input starts, in any letter case, with the current
        /// culture's text for that infinity, and null otherwise.
        /// </summary>
        private static double? ParseInfinity(double realValue, string inputValue)
        {
            var infinityString = realValue.ToString(CultureInfo.CurrentCulture);
            return inputValue.StartsWith(infinityString, StringComparison.InvariantCultureIgnoreCase)
                ? realValue
                : (double?)null;
        }

        /// <summary>
        /// Returns true with a null value when the input is not the off word, so parsing continues.
        /// For the off word it picks TravelMin if allowed and below ScaledMin, otherwise TravelMax
        /// if allowed and above ScaledMax. If neither limit lies outside the scaled range, it
        /// returns false.
        /// </summary>
        private static bool ParseOffLimit(RealPrepareEventArgs prepareEventArgs,
            string inputValue,
            string offString,
            bool allowMin, bool allowMax, out double? realValue)
        {
            realValue = null;

            if (string.Equals(inputValue, offString, StringComparison.OrdinalIgnoreCase))
            {
                if (allowMin && prepareEventArgs.TravelMin < prepareEventArgs.ScaledMin)
                {
                    realValue = prepareEventArgs.TravelMin;
                }
                else if (allowMax && prepareEventArgs.TravelMax > prepareEventArgs.ScaledMax)
                {
                    realValue = prepareEventArgs.TravelMax;
                }
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the part before '/' as the percentage from the right end toward the left end.
        /// "L25/75R" on -1..1 gives 25, so 1 + (-2)(0.25) = 0.5. Text with no digits, such as
        /// "L&gt;&lt;R", throws FormatException and returns false.
        /// </summary>
        private static bool ParsePosition(string inputValue,
                                          double leftEnd,
                                          double rightEnd,
                                          out double? realValue)
        {
            realValue = null;
            var slashIndex = inputValue.IndexOf('/');

            var pctString = Regex.Replace((slashIndex == -1 ? inputValue : inputValue.Substring(0, slashIndex)).Replace(NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, "."), @"[^.0-9]", "");

            try
            {
                var pct = double.Parse(pctString, CultureInfo.InvariantCulture);
                realValue = rightEnd + ((leftEnd - rightEnd) * (pct / 100));
            }
            catch (FormatException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Text with no colon returns true with a null value, so the generic parse reads it as a
        /// plain number. "70:30" gives 100*30/(70+30) = 30. A side that is not a number returns
        /// false.
        /// </summary>
        private static bool ParseRatio(string inputValue, out double? realValue)
        {
            realValue = null;

            var colonIndex = inputValue.IndexOf(':');
            if (colonIndex == -1)
                return true;
            var leftString = inputValue.Substring(0, colonIndex);
            var rightString = inputValue.Remove(0, colonIndex + 1);

            try
            {
                var left = double.Parse(leftString, CultureInfo.CurrentCulture);
                var right = double.Parse(rightString, CultureInfo.CurrentCulture);

                var ratioPercent = 100 * right / (left + right);
                realValue = ratioPercent;
            }
            catch (FormatException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps only the text before ':' and writes it back to the caller, so "4.5:1" becomes
        /// "4.5". Only the upper travel limit may stand in for InfiniteRatioString.
        /// </summary>
        private static bool ParseRatioValue(ref string inputValue,
                                        RealPrepareEventArgs prepareEventArgs,
                                        out double? realValue)
        {
            var indexOf = inputValue.IndexOf(':');

            if (indexOf >= 0)
                inputValue = inputValue.Substring(0, indexOf);

            if (!ParseOffLimit(prepareEventArgs, inputValue, DisplayStringConstants.InfiniteRatioString, false, true, out realValue))
                return false;
            return true;
        }

        /// <summary>
        /// The off string may map to either travel limit. Otherwise a 'k' anywhere in the text, in
        /// any case, makes the generic parse treat the number as kilohertz.
        /// </summary>
        private static bool ParseFrequency(string inputValue,
                                       RealPrepareEventArgs prepareEventArgs,
                                       out double? realValue,
                                       ref double magnitude)
        {
            if (!ParseOffLimit(prepareEventArgs, inputValue, DisplayStringConstants.FreqOffString, true, true, out realValue))
                return false;

            if (!realValue.HasValue && inputValue.ToLower(CultureInfo.CurrentCulture).Contains("k"))
                magnitude = 1000;
            return true;
        }
    }
}
