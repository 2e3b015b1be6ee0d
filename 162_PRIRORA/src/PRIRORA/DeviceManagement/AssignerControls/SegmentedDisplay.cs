/*
 * Drives an array of segmented digits, either as a text or number readout or, in test mode, as a
 * bar of lit segments. RequestPrepare must come first: it builds the law that maps a real value to
 * a segment count and opens the gate that RequestDisplayValue checks. An error prepare turns every
 * digit off and closes that gate. In readout mode each value is turned into a string according to
 * its args type, then folded into one character and decimal-point flag per digit. That data is
 * right-aligned with blanks and written to the digits, and values outside the range the digit
 * count can show become a row of dashes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;

using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class SegmentedDisplay : IDisplayer
    {
        /// <summary>
        /// Immutable pair of the character and decimal-point flag for one digit position.
        /// </summary>
        private class SegmentedDigitData
        {
            private readonly char m_char;
            private readonly bool m_decimalPoint;

            public SegmentedDigitData(char character = ' ', bool decimalPoint = false)
            {
                m_char = character;
                m_decimalPoint = decimalPoint;
            }

            public char Character => m_char;
            public bool HasDecimalPoint => m_decimalPoint;

            public override string ToString()
            {
                return string.Format("SegmentedDigitData character: {0}, has decimal point: {1}", Character, HasDecimalPoint);
            }
        }

        /// <summary>
        /// Index 0 is the leftmost digit, because padding blanks are inserted at the front of the
        /// converted data.
        /// </summary>
        private readonly IO.SegmentedDisplay.SegmentedDigit[] m_segmentedDigits;
        private readonly int m_numDigits;
        private bool m_testMode;

        /// <summary>
        /// Assigned on every prepare before the gate flag is set, so it has been built whenever
        /// m_prepareReceived is true; it is read only in test mode.
        /// </summary>
        private ILaw m_lawToControlSegments;
        /// <summary>
        /// Total segments over all digits, passed to the law builder as the segment count.
        /// </summary>
        private readonly int m_numSegments;
        /// <summary>
        /// False until a prepare whose output is not an error; while false, every value is dropped.
        /// </summary>
        private bool m_prepareReceived;

        /// <summary>
        /// Holds one dash per digit, shown for a null int or for any value outside the showable
        /// range.
        /// </summary>
        private readonly string m_zeroFilledString;
        private readonly int m_minNumber;
        private readonly int m_maxNumber;

        private static readonly SeverityTraceSource g_traceSource = new SeverityTraceSource("SegmentedDisplay", SourceLevels.Information);
        /// <summary>
        /// One shared blank without a decimal point, reused for every left padding position.
        /// </summary>
        private static SegmentedDigitData _fillText = new SegmentedDigitData();
        /// <summary>
        /// When true, ints are zero-padded to the full width; when false, they are right-aligned
        /// with blanks instead.
        /// </summary>
        private readonly bool _padText;

        public SegmentedDisplay(IO.SegmentedDisplay.SegmentedDigit[] segmentedDigits, bool padIntsWithLeadingZeros = true)
        {
            PriroraAssert.Assert(segmentedDigits != null, "SegmentedDisplay provided null parameter for segmentedDigits");
            m_segmentedDigits = segmentedDigits;
            m_numDigits = segmentedDigits.Length;
            _padText = padIntsWithLeadingZeros;
            foreach (var segmentedDigit in segmentedDigits)
            {
                m_numSegments += segmentedDigit.GetNumberOfSegments();
            }

            m_zeroFilledString = new string('-', m_numDigits);

            // One digit is kept for a minus sign, so with 4 digits the range is -999 to 9999.
            m_minNumber = (int)-(Math.Pow(10, (m_numDigits - 1)) - 1);
            m_maxNumber = (int)Math.Pow(10, m_numDigits) - 1;
        }

        /// <summary>
        /// The test-mode flag only changes how later values are drawn. Every digit has All_Off
        /// called when the mode changes.
        /// </summary>
        public void SetTestMode(bool enable)
        {
            g_traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Testmode set to {enable}");
            m_testMode = enable;
            foreach (var segmentedDigit in m_segmentedDigits)
            {
                segmentedDigit.All_Off();
            }
        }

        public void RequestPrepare(PrepareEventArgs e)
        {
            m_lawToControlSegments = LawBuilder.MakeMeALaw(e, m_numSegments, 0d, 0.25, false, null);
            m_prepareReceived = (e.OutputValid != OutputValidity.Error);
            // On an error prepare, every digit has All_Off called, and later values are
            // dropped until a valid prepare.
            if (!m_prepareReceived)
            {
                foreach (var segmentedDigit in m_segmentedDigits)
                {
                    segmentedDigit.All_Off();
                }
            }
        }

        public void RequestDisplayValue(ValueEventArgs e, bool? controlTouched = null, uint? msSinceControlInput = null)
        {
            if (!m_prepareReceived)
            {
                return;
            }

            // The test mode uses vu segments.
            if (m_testMode)
            {
                // Test mode accepts only real values; any other args are logged and ignored.
                if (!(e is RealValueEventArgs realValueEventArgs))
                {
                    g_traceSource.TraceEvent(TraceEventType.Warning, 0, $"Testmode expecting real Args. Received {e}");
                    return;
                }

                int numSegmentsToLight = Convert.ToInt32(m_lawToControlSegments.FunctionToControl(realValueEventArgs.RealValue));
                g_traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Converted {realValueEventArgs.RealValue} to light up {numSegmentsToLight} segments");

                int segmentsLit = 0;
                // Each digit gets the count still unlit after all earlier digits' segments, passed
                // as is even when it is larger than the digit or below zero. With three 8-segment
                // digits and 20 to light, the digits get 20, 12 and 4.
                for (int i = 0; i < m_numDigits; i++)
                {
                    var remainingSegmentsToLight = numSegmentsToLight - segmentsLit;
                    var segmentedDigit = m_segmentedDigits[i];
                    segmentedDigit.UpdateLeds(remainingSegmentsToLight);
                    segmentsLit += segmentedDigit.GetNumberOfSegments();
                }

                return;
            }

            // The non-test display mode prints the value to this display, and only supports text, int, null real, and real value types.

            string displayString;
            // Args types are tried in a fixed order and the first match wins; a type not in the
            // chain is logged, and the digits keep what they showed.
            var txtValueEventArgs = e as TextValueEventArgs;
            if (txtValueEventArgs != null)
            {
                displayString = StringHelperFunctions.Truncate(txtValueEventArgs.TxtValue, m_numDigits);
            }
            else
            {
                IntValueEventArgs intValueEventArgs = e as IntValueEventArgs;
                if (intValueEventArgs != null)
                {
                    displayString = DecodeInt(intValueEventArgs.IntValue);
                    g_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Converted int '{0}' to '{1}'", intValueEventArgs.IntValue, displayString);
                }
                else
                {
                    NullableIntValueEventArgs nullableInt = e as NullableIntValueEventArgs;
                    if (nullableInt != null)
                    {
                        displayString = DecodeNullableInt(nullableInt.NullableIntValue);
                        g_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Converted nullable int '{0}' to '{1}'", nullableInt.NullableIntValue, displayString);
                    }
                    else
                    {
                        // Tested before RealValueEventArgs, so an args object that matches both
                        // shows EffectiveValue rather than RealValue.
                        var displayRealValueEventArgs = e as DisplayRealValueEventArgs;
                        if (displayRealValueEventArgs != null)
                        {
                            displayString = DecodeRealDisplay(displayRealValueEventArgs.EffectiveValue);
                            g_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Converted display real value '{0}' to '{1}'", displayRealValueEventArgs.EffectiveValue, displayString);
                        }
                        else
                        {
                            var realValueEventArgs = e as RealValueEventArgs;
                            if (realValueEventArgs != null)
                            {
                                displayString = DecodeRealDisplay(realValueEventArgs.RealValue);
                                g_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Converted real value '{0}' to '{1}'", realValueEventArgs.RealValue, displayString);
                            }

                            else
                            {
                                g_traceSource.TraceEvent(TraceEventType.Warning, 0, $"Display received unsupported args{e}");
                                return; // ignore unknown ValueEventArgs
                            }
                        }
                    }
                }
            }

            SegmentedDigitData[] segmentedDigitData = ConvertDecodedToSegmentedDigitData(displayString);

            // preformatting finished, update SegmentedDigits
            UpdateDisplays(segmentedDigitData);
        }

        private void UpdateDisplays(SegmentedDigitData[] charAndDpData)
        {
            // ConvertDecodedToSegmentedDigitData always returns exactly m_numDigits entries, which
            // this check relies on.
            PriroraAssert.Assert(charAndDpData.Length == m_numDigits, "SegmentedDisplay UpdateDisplays input array length didn't match number of segmented digits");
            for (int i = 0; i < m_numDigits; i++)
            {
                m_segmentedDigits[i].SetNumber(charAndDpData[i].Character, charAndDpData[i].HasDecimalPoint);
            }
        }

        private bool InRange(double number)
        {
            // Both bounds are inclusive.
            return !(number < m_minNumber || number > m_maxNumber);
        }

        private string DecodeInt(int value)
        {
            string format;

            if (!InRange(value))
            {
                return m_zeroFilledString;
            }

            if (_padText)
            {
                // The minus sign takes one digit, so with 4 digits 7 becomes '0007' and -7 becomes
                // '-007', and both fill every digit.
                format = "D" + (value < 0 ? m_numDigits - 1 : m_numDigits).ToString();   // integer padded with leading zeros
            }

            else
            {
                // Unpadded output such as '7' is later right-aligned with blanks, showing '   7'.
                format = "D";   // integer without padding
            }


            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        private string DecodeNullableInt(int? value)
        {
            if (value == null)
            {
                return m_zeroFilledString;
            }
            return DecodeInt((int)value);
        }

        private string DecodeRealDisplay(double display)
        {
            if (!InRange(display))
            {
                return m_zeroFilledString;
            }
            // The integral width counts any minus sign and the rounding done by F0, and the
            // remaining digits go to decimals. The '.' costs no digit because it joins the digit
            // before it. With 4 digits, 3.14159 gives '3' (width 1), then F3 gives '3.142'; -3.14
            // gives '-3' (width 2), then F2 gives '-3.14'.
            var integralDigits = display.ToString("F0", CultureInfo.InvariantCulture).Length;
            var fractionalDigits = m_numDigits - integralDigits;
            // Invariant culture makes the separator '.', the character the conversion step folds
            // into decimal points.
            return display.ToString($"F{fractionalDigits}", CultureInfo.InvariantCulture);
        }

        private SegmentedDigitData[] ConvertDecodedToSegmentedDigitData(string text)
        {
            int digitCount;
            List<SegmentedDigitData> result = new List<SegmentedDigitData>(m_numDigits);
            // Trace with 4 digits: '1.2.' yields ('1', point) and ('2', point), because each '.'
            // after a character is consumed with it. Two blanks are then added in front, showing '
            // 1.2.'.
            for (digitCount = 0; digitCount < text.Length; digitCount++)
            {
                SegmentedDigitData newDigitData;
                char character = text[digitCount];
                if (character == '.')
                {
                    // a '.' without a preceding character means blank with decimal point
                    newDigitData = new SegmentedDigitData(' ', true);
                }
                else
                {
                    // a '.' directly right of a character is shown as that digit's decimal point
                    bool holdsDecimalPoint = false;
                    int overNextIndex = digitCount + 1;

                    if (overNextIndex < text.Length && text[overNextIndex] == '.')
                    {
                        holdsDecimalPoint = true;
                        // Skips the '.' just attached, so it is not read again as a blank with a
                        // point.
                        digitCount++;
                    }
                    newDigitData = new SegmentedDigitData(character, holdsDecimalPoint);
                }
                result.Add(newDigitData);

                // Characters beyond the digit count are dropped from the right.
                if (result.Count == m_numDigits)
                {
                    break; // can't display any more digits
                }
            }

            // A shorter result is right-aligned by inserting blanks at index 0, so the array
            // always ends with exactly m_numDigits entries.
            int digitsRemaining = m_numDigits - result.Count;
            for (digitCount = 0; digitCount < digitsRemaining; digitCount++)
            {
                result.Insert(0, _fillText); // if decoded string result doesn't use all digits, add blanks to fill up "   999"
            }

            return result.ToArray();
        }
    }
}
