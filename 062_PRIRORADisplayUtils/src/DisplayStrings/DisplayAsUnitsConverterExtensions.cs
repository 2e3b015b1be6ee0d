/*
 * Converts values between function units and display units. The conversions depend on a sample
 * rate, a frame rate and a speed of sound that are held in static fields for the whole process.
 * Each setter replaces one of these and raises ConversionChanged with a null sender so that cached
 * display values can be rebuilt. GetDisplayValue multiplies by a factor from GetConversionFactor
 * and GetFunctionValue divides by that same factor, so the two undo each other. Two DisplayAs
 * kinds instead pass through a reciprocal before their degree units are applied.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class DisplayAsUnitsConverterExtensions
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("DisplayAsUnitsConverterExtensions");

        /// <summary>
        /// These defaults stay in effect until the matching setter is called.
        /// </summary>
        private static SampleRate _sampleRate = SampleRate.Hz44100;
        private static CFrameRate _frameRate = new CFrameRate(eFrameRate.Set25Fps);
        private static double _speedOfSound = 343.21;
        private static EventHandler onConversionChangedHandler;

        public static event EventHandler ConversionChanged
        {
            add { onConversionChangedHandler += value; }
            remove { onConversionChangedHandler -= value; }
        }

        public static void SetSampleRate(SampleRate sampleRate)
        {
            _sampleRate = sampleRate;
            onConversionChangedHandler?.Invoke(null, EventArgs.Empty);
        }

        public static void SetFrameRate(CFrameRate frameRate)
        {
            _frameRate = frameRate;
            onConversionChangedHandler?.Invoke(null, EventArgs.Empty);
        }

        public static void SetSpeedOfSound(double speedOfSound)
        {
            _speedOfSound = speedOfSound;
            onConversionChangedHandler?.Invoke(null, EventArgs.Empty);
        }

        public delegate void SubscribeToChangesDelegate(EventHandler changesEventHandler);

        public delegate bool DelaySamplesToDisplayFactorCallbackDelegate(DisplayUnits displayUnits,
            out double conversionFactor);

        /// <summary>
        /// <para>GetDisplayValue converts a value in its function units to a value in one of its
        /// display units (as defined in the DisplayDescriptor.Unit property)</para>
        /// <para>The returned value is true if it can successfully convert, or false if it can't.</para>
        /// <para>functionValue is the value in function units - which is what gets used in all functions
        /// such as AfvValueSelector</para>
        /// <para>displayUnits identifies a set of display units as defined per the DisplayDescriptor.Unit
        /// property</para>
        /// <para>displayValue is the corresponding value that it converted to display units - but note that
        /// this is in its AsDouble form.  It's the constant on which the >>() operator works.  displayValue
        /// is further converted into its string format in the DisplayValue class.</para>
        /// </summary>
        public static bool GetDisplayValue(this DisplayAs displayAs, double functionValue, DisplayUnits displayUnits, out double displayValue)
        {
            // Plain units, or a failed conversion factor (which is set to 1), leave the value
            // unchanged. The return flag is the only sign of failure.
            var succeeded = true;
            displayValue = functionValue;

            if (displayUnits != DisplayUnits.Plain)
            {
                // For these kinds, degree units work on the reciprocal of the value.
                // InverseLinearFrequency2 with DegreesPerMinute and value 500 gives 1000/500 = 2,
                // and then InverseLinear scales it by 60, giving 120. DisplayAs value 137 first
                // multiplies by 1000, so 0.5 also gives 120. A value of 0 gives infinity through
                // double division.
                if ((displayAs == DisplayAs.InverseLinearFrequency2 || displayAs == (DisplayAs)137) &&
                          (displayUnits == DisplayUnits.DegreesPerFrame || displayUnits == DisplayUnits.DegreesPerMinute))
                {
                    var intermediateValue = 1000.0 / ((displayAs == (DisplayAs)137) ? functionValue * 1000.0 : functionValue );
                    succeeded = GetDisplayValue(DisplayAs.InverseLinear, intermediateValue, displayUnits, out displayValue);
                }
                else
                {
                    double conversionFactor;
                    succeeded = displayAs.GetConversionFactor(displayUnits, out conversionFactor);
                    displayValue = functionValue * conversionFactor;
                }
            }

            return succeeded;
        }

        /// <summary>
        /// Inverse of GetDisplayValue. It divides by the same factor, or for the reciprocal kinds
        /// undoes each step in reverse: 120 DegreesPerMinute becomes 120/60 = 2, then 1000/2 = 500,
        /// and for value 137 it is then divided by 1000, giving 0.5.
        /// </summary>
        public static bool GetFunctionValue(this DisplayAs displayAs, double displayValue, DisplayUnits displayUnits, out double functionValue)
        {
            var succeeded = true;
            functionValue = displayValue;

            if (displayUnits != DisplayUnits.Plain)
            {
                if ((displayAs == DisplayAs.InverseLinearFrequency2 || displayAs == (DisplayAs)137) &&
                          (displayUnits == DisplayUnits.DegreesPerFrame || displayUnits == DisplayUnits.DegreesPerMinute))
                {
                    double intermediateValue;
                    succeeded = GetFunctionValue(DisplayAs.InverseLinear, displayValue, displayUnits,
                        out intermediateValue);
                    functionValue = 1000.0 / intermediateValue;
                    if (displayAs == ((DisplayAs)137))
                    {
                        functionValue = functionValue / 1000.0;
                    }
                }
                else
                {
                    double conversionFactor;
                    succeeded = displayAs.GetConversionFactor(displayUnits, out conversionFactor);
                    functionValue = displayValue / conversionFactor;
                }
            }

            return succeeded;
        }

        /// <summary>
        /// Chooses the factor family by DisplayAs kind. DisplayAs values 137 and 136 use the same
        /// family as InverseLinearFrequency2 and InverseLinear, scaled by 1000. Unknown kinds are
        /// logged and get factor 1 with a false result.
        /// </summary>
        private static bool GetConversionFactor(this DisplayAs displayAs, DisplayUnits displayUnits,
            out double factor)
        {
            bool testSucceded;

            if (displayUnits == DisplayUnits.Plain)
            {
                factor = 1;
                testSucceded = true;
                return testSucceded;
            }

            switch (displayAs)
            {
                case DisplayAs.EqCalibratedTime:
                    testSucceded = DelaySamplesToDisplayFactor(displayUnits, out factor);
                    break;
                case DisplayAs.InverseLinearFrequency2:
                case (DisplayAs)137:
                    testSucceded = TimeMsToDisplayFactor(displayUnits, out factor);
                    if (displayAs == (DisplayAs)137)
                    {
                        factor = factor * 1000;
                    }
                    break;
                case DisplayAs.InverseLinear:
                case (DisplayAs)136:
                    testSucceded = FrequencyToDisplayFactor(displayUnits, out factor);
                    if (displayAs == (DisplayAs)136)
                    {
                        factor = factor * 1000;
                    }
                    break;
                case DisplayAs.Degrees:
                    testSucceded = true;
                    factor = 1;
                    break;
                default:
                    Logger.TraceEvent(TraceEventType.Error, 0, "Don't know how to convert from {0}", displayAs );
                    factor = 1;
                    testSucceded = false;
                    break;
            }

            return testSucceded;
        }

        private static bool DelaySamplesToDisplayFactor(DisplayUnits units,
            out double delaySamplesToDisplayFactor)
        {
            var testSucceded = true;
            // A factor applied to a delay counted in samples. If Rate() returns 44100, one sample
            // lasts about 22.68 µs, so milliseconds use about 0.02268 and 25 fps frames use about
            // 0.000567.
            var sampleDurationS = 1.0 / _sampleRate.Rate();

            if (units == DisplayUnits.Seconds)
            {
                delaySamplesToDisplayFactor = sampleDurationS;
            }
            else if (units == DisplayUnits.Milliseconds)
            {
                delaySamplesToDisplayFactor = sampleDurationS * 1000;
            }
            else if (units == DisplayUnits.Frames)
            {
                var frameRate = _frameRate.AsDouble();
                delaySamplesToDisplayFactor = sampleDurationS * frameRate;
            }
            else
            {
                // The distance sound travels in one sample: about 22.68 µs × 343.21 ≈ 0.007783 m,
                // or 0.7783 cm.
                var sampleDurationInAirDistanceM = sampleDurationS * _speedOfSound;
                if (units == DisplayUnits.Metres)
                {
                    delaySamplesToDisplayFactor = sampleDurationInAirDistanceM;
                }
                else if (units == DisplayUnits.Centimetres)
                {
                    delaySamplesToDisplayFactor = sampleDurationInAirDistanceM * 100;
                }
                else
                {
                    // Metres to feet: 0.007783 m ≈ 0.02553 ft, or about 0.3064 in after the ×12.
                    var sampleDurationInAirDistanceFeet = sampleDurationInAirDistanceM * 3.280839895;
                    if (units == DisplayUnits.Feet)
                    {
                        delaySamplesToDisplayFactor = sampleDurationInAirDistanceFeet;
                    }
                    else if (units == DisplayUnits.Inches)
                    {
                        delaySamplesToDisplayFactor = sampleDurationInAirDistanceFeet * 12;
                    }
                    else
                    {
                        Logger.TraceEvent(TraceEventType.Error, 0,
                            "DelaySamplesToDisplayFactor() doesn't know how to convert to units {0}", units);
                        testSucceded = false;
                        delaySamplesToDisplayFactor = 1;
                    }
                }
            }

            return testSucceded;
        }

        /// <summary>
        /// The function value is in milliseconds here. Only seconds and minutes are handled, and
        /// any other unit is logged and returns false with factor 1.
        /// </summary>
        private static bool TimeMsToDisplayFactor(DisplayUnits displayUnits, out double timeMsToDisplayFactor)
        {
            var testSucceded = true;

            if (displayUnits == DisplayUnits.Seconds)
            {
                timeMsToDisplayFactor = (double)1 / 1000;   // 1 sec   = 1000ms
            }
            else if (displayUnits == DisplayUnits.Minutes)
            {
                timeMsToDisplayFactor = (double)1.0 / (60 * 1000);   // 1 second = 1000 ms; 60 seconds in a minute
            }
            else
            {
                Logger.TraceEvent(TraceEventType.Error, 0,
                    "TimeMsToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                testSucceded = false;
                timeMsToDisplayFactor = 1;
            }

            return testSucceded;
        }

        /// <summary>
        /// Degrees per frame pass through unchanged. Degrees per minute are 60 times larger, so 2
        /// becomes 120.
        /// </summary>
        private static bool FrequencyToDisplayFactor(DisplayUnits displayUnits, out double frequencyToDisplayFactor)
        {
            var testSucceded = true;

            if (displayUnits == DisplayUnits.DegreesPerFrame)
            {
                frequencyToDisplayFactor = 1;
            }
            else if (displayUnits == DisplayUnits.DegreesPerMinute)
            {
                frequencyToDisplayFactor = 60; // 60 seconds in a minute
            }
            else
            {
                Logger.TraceEvent(TraceEventType.Error, 0,
                    "FrequencyToDisplayFactor() doesn't know how to convert to units {0}", displayUnits);
                testSucceded = false;
                frequencyToDisplayFactor = 1;
            }

            return testSucceded;
        }
    }
}
