/*
 * Turns a real parameter value into a ValueDisplayText, choosing the text, the decimal count and
 * the units from the DisplayAs and DisplayUnits carried by a RealPrepareEventArgs.
 * RealDisplayString first asks GetDisplayValue for a scaled value and returns ErrorString if that
 * fails. Otherwise it switches on DisplayAs and passes either the raw value or the scaled value to
 * one of the formatters below. Most formatters end in FixedDecimalDisplayString, whose default
 * decimal count follows Options.Options.PluginMatchingTextValueDisplay. Most of them copy the
 * units text into both UnitsSuffix and Units. RegisterDisplayStringChangedCallback hooks callers
 * onto DisplayAsUnitsConverterExtensions.ConversionChanged.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Constants;
using PRIRORA.Severity;

#endregion Using Directives

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class RealValueEventArgsDisplayStringExtension
    {
        /// <summary>
        /// Text returned by RealDisplayString when GetDisplayValue cannot convert the value into
        /// the requested units.
        /// </summary>
        public const string ErrorString = "????";
        /// <summary>
        /// Receives the error traces written when a conversion fails or when a DisplayUnits value
        /// has no format in DelayDisplayString or TimeDisplayString.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RealValueEventArgsDisplayHelper");

        #region Public Extension Methods

        /// <summary>
        /// Registration for any control, parameter or window that uses display strings and threading.
        /// </summary>
        public static void RegisterDisplayStringChangedCallback(EventHandler onDisplayStringChanged)
        {
            // The event is static, so each handler added here stays referenced by it for as long
            // as it remains subscribed.
            DisplayAsUnitsConverterExtensions.ConversionChanged += onDisplayStringChanged;
        }

        /// <summary>
        /// desiredMaxChars only matters for the position cases, where a value below 7 selects the
        /// short form. displaySuitableForInputDesired chooses which value is shown, so that text
        /// meant for editing holds the stored value.
        /// </summary>
        public static ValueDisplayText RealDisplayString(this RealValueEventArgs realValueEventArgs, RealPrepareEventArgs prepareEventArgs, int? desiredMaxChars = null, bool displaySuitableForInputDesired = false)
        {
            ValueDisplayText rv;

            DisplayAs displayAs = prepareEventArgs.DisplayAs;
            DisplayUnits displayUnits = prepareEventArgs.DisplayUnits;

            // A DisplayRealValueEventArgs shows its EffectiveValue unless text for input is
            // wanted. In that case, and for any other args type, RealValue is used.
            double realValue = !displaySuitableForInputDesired && realValueEventArgs is DisplayRealValueEventArgs displayRealValueEventArgs
                ? displayRealValueEventArgs.EffectiveValue
                : realValueEventArgs.RealValue;

            // The conversion has to succeed for every DisplayAs. Only the time, Range,
            // DeltaSamples, SpatialAmount, PowerOfTen and Samples cases and the default case go on
            // to format scaledRealValue; every other case formats the unconverted realValue.
            if (!displayAs.GetDisplayValue(realValue, displayUnits, out double scaledRealValue))
            {
                rv = new ValueDisplayText(ErrorString);
                traceSource.TraceEvent(TraceEventType.Error, 0, "RealDisplayString() failed to convert {0} into {1}", displayAs, displayUnits);
            }
            else
                switch (displayAs)
                {
                    case DisplayAs.DecibelsMax3:
                        // The threshold is strict, so -90 shows "Off" while -85 itself is
                        // formatted. For example, -3.456 with the single-decimal option off
                        // becomes "-3.46" with units dB.
                        rv = realValue < -85 ? new ValueDisplayText("Off") : FixedDecimalDisplayString(realValue, "dB", Options.Options.SingleDecimalPlaceGainDisplay ? 1 : 2);
                        break;
                    case DisplayAs.DecibelsMax100LinFreq:
                    case DisplayAs.DecibelsMax100LogFreq:
                        rv = FixedDecimalDisplayString(realValue, "dB");
                        break;
                    case DisplayAs.DecibelsMax20Dbu:
                        rv = FixedDecimalDisplayString(realValue, "dBu");
                        break;
                    case DisplayAs.DecibelsMax36Dbspl:
                        // Always one decimal place in the current culture, whatever the options
                        // say.
                        rv = new ValueDisplayText(realValue.ToString("F1", CultureInfo.CurrentCulture)) { UnitsSuffix = "dBSPL", Units = "dBSPL" };
                        break;
                    case DisplayAs.DecibelsMax6Dbfs:
                        rv = FixedDecimalDisplayString(realValue, "dBFS");
                        break;
                    case DisplayAs.Frequency:
                    case DisplayAs.FrequencyLog:
                        // Both bounds count as in range. Only values strictly outside
                        // ScaledMin..ScaledMax show FreqOffString, which ParseFrequency maps back
                        // to a travel limit.
                        rv = realValue < prepareEventArgs.ScaledMin || realValue > prepareEventArgs.ScaledMax
                            ? new ValueDisplayText(DisplayStringConstants.FreqOffString)
                            : FrequencyDisplayString(realValue, prepareEventArgs.TravelMax, displayAs);
                        break;
                    case DisplayAs.Time0:
                    case DisplayAs.Time30:
                        rv = TimeDisplayString(scaledRealValue, displayUnits, displayAs);
                        break;
                    case DisplayAs.Percentage:
                        rv = PercentDisplayString(realValue);
                        break;
                    case DisplayAs.Picture:
                        rv = RatioDisplayString(realValue);
                        break;
                    case DisplayAs.Phase180:
                    case DisplayAs.Reduction:
                    case DisplayAs.Mono:
                        rv = PercentDisplayString(realValue);
                        break;
                    case DisplayAs.Position_1_1:
                        rv = PercentDisplayString(realValue);
                        break;
                    case DisplayAs.Position_1_1_PanKnob:
                    case DisplayAs.Position_1_1_BinauralPanKnob:
                        // The value runs from -1 at the left end to +1 at the right end;
                        // PositionDisplayString shows it as percentages with L and R markers.
                        rv = PositionDisplayString(realValue, -1, 1, 'L', 'R', desiredMaxChars);
                        break;
                    case DisplayAs.Position_0_1:
                        rv = PositionDisplayString(realValue, 0, 1, 'F', 'R', desiredMaxChars);
                        break;
                    case DisplayAs.Position_0_1_ST:
                        rv = PositionDisplayString(realValue, 0, 1, 'B', 'T', desiredMaxChars);
                        break;
                    case DisplayAs.Speed:
                        rv = FixedDecimalDisplayString(realValue, "m/s");
                        break;
                    case DisplayAs.Range:
                        rv = DelayDisplayString(scaledRealValue, displayUnits);
                        break;
                    case DisplayAs.DeltaSamples:
                    case DisplayAs.SpatialAmount:
                        rv = IntegerDisplayString(scaledRealValue, "", true);
                        break;
                    case DisplayAs.GainPaPerSqrtHz:
                        // The "0.###" format keeps at most three decimals and drops trailing
                        // zeros, so 1.50 shows as "1.5" mV/Pa.
                        rv = new ValueDisplayText(realValue.ToString("0.###", CultureInfo.CurrentCulture)) { UnitsSuffix = "mV/Pa", Units = "mV/Pa" };
                        break;
                    case DisplayAs.PowerOfTen:
                        rv = FixedDecimalDisplayString(RealValueConstants.MapPseudoInfinityToInfinity(scaledRealValue));
                        break;
                    case DisplayAs.NameListAddMode:
                    case DisplayAs.NameListNoSendsCard:
                        // Both text and units are empty, so nothing is shown for these kinds.
                        rv = new ValueDisplayText(string.Empty) { Units = string.Empty, UnitsSuffix = string.Empty };
                        break;
                    case DisplayAs.Kelvin:
                        rv = FixedDecimalDisplayString(realValue, "stn");
                        break;
                    case DisplayAs.BeatsPerMinute:
                        rv = FixedDecimalDisplayString(realValue, "BPM");
                        break;
                    case DisplayAs.EventList:
                        rv = LoudnessDisplayString(realValue, displayUnits);
                        break;
                    case DisplayAs.MsPer20dB:
                        rv = FixedDecimalDisplayString(realValue, "ms/20dB");
                        break;
                    case DisplayAs.DecibelsTrue:
                        rv = FixedDecimalDisplayString(realValue, "dBTP");
                        break;
                    case DisplayAs.Ohms:
                        rv = FixedDecimalDisplayString(realValue, "m");
                        break;
                    case DisplayAs.FilterFrTestMeter:
                        rv = StepsDisplayString(realValue);
                        break;
                    case DisplayAs.Samples:
                        // Convert.ToInt32 rounds to the nearest integer with halves going to even,
                        // and throws OverflowException outside the Int32 range. For example, 1.4
                        // becomes 1, which shows as "None"; RealParseString maps "None" back to 1.
                        int rvConverted = Convert.ToInt32(scaledRealValue);
                        // This case returns at once and sets no units.
                        return new ValueDisplayText(rvConverted == 1 ? "None" : rvConverted.ToString(CultureInfo.CurrentCulture));
                    case DisplayAs.SendQueueActive:
                        rv = DegreesDisplayString(realValue);
                        break;
                    case DisplayAs.SendQueueMuted:
                        rv = DegreesDisplayString(realValue);
                        break;
                    case DisplayAs.MixPercentage:
                        rv = PercentDisplayString(realValue);
                        break;
                    case DisplayAs.Hz:
                        // Rounded to a whole number; the units are separated from it by a space.
                        rv = IntegerDisplayString(realValue, "Fr", true);
                        break;
                    case DisplayAs.ByPassFactorHard:
                        // The units text starts with its own space, giving for example "1.50" and
                        // " x".
                        rv = FixedDecimalDisplayString(realValue, " x", 2);
                        break;
                    case DisplayAs.BlockingFactor:
                        rv = PercentDisplayString(realValue);
                        break;
                    case DisplayAs.AutoPanLfoSteps:
                        // Above ScaledMax the ratio shows as InfiniteRatioString:1.
                        // ParseRatioValue maps that text back to TravelMax.
                        if (realValue > prepareEventArgs.ScaledMax)
                        {
                            rv = new ValueDisplayText(DisplayStringConstants.InfiniteRatioString) { UnitsSuffix = ":1", Units = ":1" };
                        }
                        else
                        {
                            // With the option on, values below 20 get one decimal and larger ones
                            // none. With it off, values below 10 get two decimals and larger ones
                            // one, so 4.256 shows "4.26" and 12.34 shows "12.3".
                            int pluginMatchingTextValueDisplay = Options.Options.PluginMatchingTextValueDisplay
                                ? realValue < 20 ? 1 : 0
                                : realValue < 10
                                    ? 2 : 1;
                            rv = FixedDecimalDisplayString(realValue, ":1", pluginMatchingTextValueDisplay);
                        }

                        break;

                    default:
                        // Any DisplayAs without its own case shows the scaled value with the
                        // default decimal count and no units.
                        rv = FixedDecimalDisplayString(scaledRealValue);
                        break;
                }

            return rv;
        }

        #endregion Public Extension Methods

        #region Internal Methods

        /// <summary>
        /// When decimalPlaces is null, the count is 1 if PluginMatchingTextValueDisplay is set and
        /// 2 otherwise. Math.Round uses its default midpoint rule, which rounds halves to even,
        /// before the matching "F" format is applied.
        /// </summary>
        internal static ValueDisplayText FixedDecimalDisplayString(double inputValue, string units = "", int? decimalPlaces = null)
        {
            int pluginMatchingTextValueDisplay = decimalPlaces ?? (Options.Options.PluginMatchingTextValueDisplay ? 1 : 2);

            inputValue = Math.Round(inputValue, pluginMatchingTextValueDisplay);
            // Adding zero turns a negative zero into positive zero. For example, -0.004 rounded to
            // two decimals is -0, and after this line it prints "0.00" rather than "-0.00".
            inputValue += 0;
            return new ValueDisplayText(inputValue.ToString(string.Format($"F{pluginMatchingTextValueDisplay}"), CultureInfo.CurrentCulture)) { UnitsSuffix = units, Units = units };
        }

        /// <summary>
        /// Convert.ToInt32 rounds halves to even (2.5 gives 2) and throws OverflowException for
        /// values outside the Int32 range.
        /// </summary>
        internal static ValueDisplayText IntegerDisplayString(double inputValue, string units = "", bool separateUnitsWithSpace = true)
            => new ValueDisplayText(Convert.ToInt32(inputValue).ToString(CultureInfo.CurrentCulture))
            { UnitsSuffix = units, Units = units, SeparateUnitsWithSpace = separateUnitsWithSpace };

        #endregion Internal Methods
        #region Public Methods

        /// <summary>
        /// Public extension on double: the value uses the default decimal count and gets a "%"
        /// unit.
        /// </summary>
        public static ValueDisplayText PercentDisplayString(this double percentValue) => FixedDecimalDisplayString(percentValue, "%");

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Uses the default decimal count with a degree-sign unit.
        /// </summary>
        internal static ValueDisplayText DegreesDisplayString(double inputValue) => FixedDecimalDisplayString(inputValue, "°");

        /// <summary>
        /// Rounds the value to an integer n and shows "(100-n):n", so 30 becomes "70:30".
        /// ParseRatio turns that text back into 100*30/(70+30) = 30.
        /// </summary>
        private static ValueDisplayText RatioDisplayString(double inputValue)
        {
            int number = Convert.ToInt32(inputValue);
            int complement = 100 - number;

            return new ValueDisplayText(new StringBuilder().Append(complement).Append(":").Append(number).ToString());
        }

        private static ValueDisplayText PositionDisplayString(double inputValue, double minValue, double maxValue, char lowChar, char highChar, int? maxChars)
        {
            // number is the percentage of the way from minValue to maxValue and complement is the
            // rest. For the pan range -1..1, a value of 0.5 gives 100*1.5/2 = 75 and 25, shown in
            // full as "L25/75R".
            int number = Convert.ToInt32(100 * (inputValue - minValue) / (maxValue - minValue));
            int complement = 100 - number;
            string valueString;

            // A limit below 7 characters shows only the larger side: 0.5 gives "75R", -0.5 gives
            // "L75", and the exact centre gives "L><R". With no limit or a larger one, the full
            // form is used.
            if (maxChars.HasValue && maxChars.Value < 7)
            {
                if (complement > 50)
                    valueString = new StringBuilder().Append(lowChar).Append(complement).ToString();
                else
                    if (complement < 50)
                    valueString = new StringBuilder().Append(number).Append(highChar).ToString();
                else
                    valueString = lowChar.ToString() + "><" + highChar;
            }
            else
            {
                valueString = new StringBuilder().Append(lowChar).Append(complement).Append("/").Append(number).Append(highChar).ToString();
            }

            return new ValueDisplayText(valueString);
        }

        private static ValueDisplayText FrequencyDisplayString(double inputValue, double travelMax, DisplayAs displayAs)
        {
            // Frequency values and their travelMax are multiplied by 1000 before being treated as
            // hertz; FrequencyLog values are used unchanged.
            double hzValue = displayAs == DisplayAs.Frequency ? inputValue * 1000 : inputValue;
            double scaledTravelMax = displayAs == DisplayAs.Frequency ? travelMax * 1000 : travelMax;

            ValueDisplayText rv;
            // With ConstantUnitsFrequencyDisplay set, Frequency always shows kHz and FrequencyLog
            // always shows Hz. Without it, the unit switches to kHz from 1000 Hz up, so 2500 Hz
            // shows "2.50" kHz.
            if (Options.Options.ConstantUnitsFrequencyDisplay ? displayAs == DisplayAs.Frequency : hzValue >= 1000)
            {
                rv = new ValueDisplayText((hzValue / 1000).ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "kHz" };
            }
            else
            {
                // The hertz decimal count follows the size of the travel range: a maximum up to 10
                // Hz gives two decimals, up to 100 Hz one, and above that none. For example, with
                // travelMax 20000, 440 shows "440".
                string decimalPointFormatter = Options.Options.PluginMatchingTextValueDisplay ? "F1" : scaledTravelMax <= 10 ? "F2" : scaledTravelMax <= 100 ? "F1" : "F0";

                rv = new ValueDisplayText(hzValue.ToString(decimalPointFormatter, CultureInfo.CurrentCulture)) { UnitsSuffix = "Hz" };
            }
            // Units is filled only after the branch, so both branches share this one copy of the
            // suffix.
            rv.Units = rv.UnitsSuffix;

            return rv;
        }

        /// <summary>
        /// Formats the scaled Range value in the chosen units. Raw ADC values are rounded to an
        /// integer with no suffix; seconds get 4 decimals, milliseconds 3, and the remaining length
        /// and fraction units 2.
        /// </summary>
        private static ValueDisplayText DelayDisplayString(double inputValue, DisplayUnits displayUnits)
        {
            ValueDisplayText rv;

            switch (displayUnits)
            {
                case DisplayUnits.AdcValue:
                    rv = new ValueDisplayText(Convert.ToInt32(inputValue).ToString(CultureInfo.CurrentCulture));
                    break;

                case DisplayUnits.Seconds:
                    rv = new ValueDisplayText(inputValue.ToString("F4", CultureInfo.CurrentCulture)) { UnitsSuffix = "s" };
                    break;

                case DisplayUnits.Milliseconds:
                    rv = new ValueDisplayText(inputValue.ToString("F3", CultureInfo.CurrentCulture)) { UnitsSuffix = "ms" };
                    break;

                case DisplayUnits.Fractions:
                    rv = new ValueDisplayText(inputValue.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "Fr" };
                    break;

                case DisplayUnits.Meter:
                    rv = new ValueDisplayText(inputValue.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "m" };
                    break;

                case DisplayUnits.Centimeters:
                    rv = new ValueDisplayText(inputValue.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "cm" };
                    break;

                case DisplayUnits.Feet:
                    rv = new ValueDisplayText(inputValue.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "ft" };
                    break;

                case DisplayUnits.Inches:
                    rv = new ValueDisplayText(inputValue.ToString("F2", CultureInfo.CurrentCulture)) { UnitsSuffix = "in" };
                    break;

                default:
                    traceSource.TraceEvent(TraceEventType.Error,
                                              0,
                                              "DelayDisplayString(): Don't know how to display as {0}", displayUnits);
                    // An unknown unit is traced as an error and still gets a result: "F" with no
                    // precision uses the current culture's default decimal count and adds no
                    // suffix.
                    rv = new ValueDisplayText(inputValue.ToString("F", CultureInfo.CurrentCulture));
                    break;
            }
            rv.Units = rv.UnitsSuffix;
            return rv;
        }

        /// <summary>
        /// Formats the scaled time value. How ADC values are handled depends on displayAs; the
        /// other units each have a fixed decimal count and suffix.
        /// </summary>
        private static ValueDisplayText TimeDisplayString(double inputValue, DisplayUnits displayUnits, DisplayAs displayAs)
        {
            ValueDisplayText rv;

            switch (displayUnits)
            {
                case DisplayUnits.AdcValue:
                    // Time30 is shown in seconds. With the option on it gets 2 decimals below 1 s
                    // and 1 decimal from 1 s up; with it off, null lets FixedDecimalDisplayString
                    // choose, which then gives 2. Time0 is shown in milliseconds with the default
                    // count.
                    if (displayAs == DisplayAs.Time30)
                    {
                        int? pluginMatchingTextValueDisplay = Options.Options.PluginMatchingTextValueDisplay
                            ? inputValue < 1 ? 2 : 1
                            : (int?)null;
                        rv = FixedDecimalDisplayString(inputValue, "s", pluginMatchingTextValueDisplay);
                    }
                    else
                        rv = FixedDecimalDisplayString(inputValue, "ms");
                    break;

                case DisplayUnits.MilliHz:
                    // Whole number with BPM, separated by a space.
                    rv = new ValueDisplayText(inputValue.ToString("F0", CultureInfo.CurrentCulture)) { UnitsSuffix = "BPM", SeparateUnitsWithSpace = true };
                    break;

                case DisplayUnits.Hertz:
                    rv = new ValueDisplayText(inputValue.ToString("F3", CultureInfo.CurrentCulture)) { UnitsSuffix = "Hz" };
                    break;

                case DisplayUnits.Seconds:
                    rv = new ValueDisplayText(inputValue.ToString("F0", CultureInfo.CurrentCulture)) { UnitsSuffix = "s" };
                    break;

                case DisplayUnits.Minutes:
                    rv = new ValueDisplayText(inputValue.ToString("F0", CultureInfo.CurrentCulture)) { UnitsSuffix = "min", SeparateUnitsWithSpace = true };
                    break;

                default:
                    traceSource.TraceEvent(TraceEventType.Error,
                                              0,
                                              "TimeDisplayString(): Don't know how to display as {0}", displayUnits);
                    // Unknown units are traced and fall back to the culture's default "F" format
                    // with no suffix.
                    rv = new ValueDisplayText(inputValue.ToString("F", CultureInfo.CurrentCulture));
                    break;
            }
            rv.Units = rv.UnitsSuffix;

            return rv;
        }

        /// <summary>
        /// Only the loudness units get a suffix; any other unit gets the default decimals and no
        /// units, and unlike the other formatters nothing is traced.
        /// </summary>
        private static ValueDisplayText LoudnessDisplayString(double inputValue, DisplayUnits displayUnits)
        {
            switch (displayUnits)
            {
                case DisplayUnits.LKFS:
                    return FixedDecimalDisplayString(inputValue, "LKFS");

                case DisplayUnits.LUFS:
                    return FixedDecimalDisplayString(inputValue, "LUFS");

                case DisplayUnits.LK:
                    return FixedDecimalDisplayString(inputValue, "LK");

                case DisplayUnits.LU:
                    return FixedDecimalDisplayString(inputValue, "LU");

                default:
                    return FixedDecimalDisplayString(inputValue);
            }
        }

        /// <summary>
        /// The cast to int drops the fraction before FXConstants decides whether the count counts
        /// as infinite. RealParseString maps "Infinity" back to int.MaxValue.
        /// </summary>
        private static ValueDisplayText StepsDisplayString(double inputValue)
            => FXConstants.AutoPanLfoStepsIsConsideredInfinite((int)inputValue)
            ? new ValueDisplayText("Infinity")
            : new ValueDisplayText(inputValue.ToString("F0", CultureInfo.CurrentCulture));

        #endregion Private Methods
    }
}
