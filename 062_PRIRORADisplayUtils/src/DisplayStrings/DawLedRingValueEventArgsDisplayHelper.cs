/*
 * Turns the LED states of a ring into a short display string. A width that is too narrow gives a
 * numeric form. Otherwise each LED becomes one character decoded from code page 437, with a
 * separate character for the centre LED when it is lit.
 */
using System.Globalization;
using System.Text;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class DawLedRingValueEventArgsDisplayHelper
    {
        public static string DawLedRingDisplayString(this DawLedRingValueEventArgs dawLedRingValueEventArgs,
            int? desiredMaxChars = null)
        {
            var states = dawLedRingValueEventArgs.GetIndividualLedStates();
            var centreLedState = dawLedRingValueEventArgs.CentreLedState;

            // When the caller's width cannot fit one character per LED, the result is the LED
            // value plus "*" if the centre LED is on. For example, a value of 5 with the centre
            // lit gives "5*".
            if (desiredMaxChars != null && desiredMaxChars < states.Count)
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "{0}{1}", dawLedRingValueEventArgs.LedValue,
                    dawLedRingValueEventArgs.CentreLedState ? "*" : string.Empty);
            }

            // Now we create a string with alternative bits for each of the LEDs (ie light when LED on)
            // and slightly different bits for the centre LED (if applicable)
            var values = new StringBuilder();
            // Integer division picks the middle LED, or the lower of the two middle ones when the
            // count is even: 9 LEDs give index 4, and 8 LEDs give index 3.
            var centreLedIndex = (states.Count - 1) / 2;
            for (var i = 0; i < states.Count; i++)
            {
                string decodedState;
                var codePage = CodePagesEncodingProvider.Instance.GetEncoding(437);
                // The centre character replaces the LED's own on or off state only when the centre
                // LED is on.
                if (i == centreLedIndex && centreLedState)
                {
                    decodedState = codePage.GetString(new byte[] { 0xDF });
                }
                else
                {
                    decodedState = states[i] ? codePage.GetString(new byte[] { 0xDB }) : codePage.GetString(new byte[] { 0xB0 });
                }
                values.Append(decodedState);
            }

            return values.ToString();
        }
    }
}
