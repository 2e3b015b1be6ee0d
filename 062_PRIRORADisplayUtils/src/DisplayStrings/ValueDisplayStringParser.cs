using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Cryptography;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    /// <summary>
    /// Creates a ValueEventArgs by parsing an display string.
    /// </summary>
    /// <remarks>Currently supports:
    /// Integer
    /// Text
    /// Long name
    /// Encrypted text
    /// Real (via RealValueStringParser)
    /// 
    /// The entire display string is parsed, surrounding text, e.g. a preceding name, prevents parsing and will fail.</remarks>
    public static class ValueDisplayStringParser
    {
        /// <summary>
        /// Parses valueString according to the display type in the PrepareEventArgs used by the receiver. How the value string is parsed may depend on 
        /// the DisplayAs property and the event args type and the derived type if applicable. 
        /// </summary>
        /// <param name="valueString">The text to be parsed</param>
        /// <param name="prepareEventArgs">PrepareEventArgs of the display representing the parameter being parsed </param>
        /// <param name="newValueEventArgs">output ValueEventArgs</param>
        /// <returns>true if parse succeeds</returns>
        public static bool ParseString(string valueString, PrepareEventArgs prepareEventArgs, out ValueEventArgs newValueEventArgs)
        {
            // Always assigned first so every path that does not build args leaves the out value
            // null.
            newValueEventArgs = null;

            bool string_parsed = false;

            // The order of checks matters: Real and Int are matched by args type before DisplayAs
            // is consulted, so their DisplayAs values never reach the text branches below.
            if (prepareEventArgs is RealPrepareEventArgs)
            {
                // A bypassed or unknown real parameter is never parsed, whatever the text holds.
                if (prepareEventArgs.DisplayAs == DisplayAs.BYPASSED_UNKNOWN)
                {
                    string_parsed = false;
                }
                else
                {
                    // The out value is passed on even when TryParse returns false, because the
                    // caller still receives whatever args the real parser produced.
                    string_parsed = global::DisplayUtils.RealValueEventArgsParseHelper.RealParseString(valueString, prepareEventArgs as RealPrepareEventArgs, out RealValueEventArgs valueEventArgs);

                    if (valueEventArgs != null)
                        newValueEventArgs = valueEventArgs;
                }
            }
            else if (prepareEventArgs is IntPrepareEventArgs)
            {
                try
                {
                    // All ASCII letters are stripped first, so a typed unit such as "12dB" parses
                    // as 12. Any other leftover text throws FormatException, which is caught
                    // below. Digits are read in the current culture.
                    int number = int.Parse(Regex.Replace(valueString, "[a-zA-Z]", ""), CultureInfo.CurrentCulture);
                    var integerPrepareEventArgs = prepareEventArgs as IntPrepareEventArgs;

                    // Out-of-range input is clamped and args are still produced, but the method
                    // returns false. For example, with TravelMax 10, typing 15 yields
                    // IntValueEventArgs(10) and false.
                    if (number < integerPrepareEventArgs.TravelMin)
                        number = integerPrepareEventArgs.TravelMin;
                    else if (number > integerPrepareEventArgs.TravelMax)
                        number = integerPrepareEventArgs.TravelMax;
                    else
                        string_parsed = true;

                    newValueEventArgs = new IntValueEventArgs(number);
                }
                catch (FormatException)
                {
                    // Parse failed
                }
                catch (OverflowException)
                {
                    // Parse failed
                }
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.LongNameSet)
            {
                // Names and plain text are accepted as typed, with no trimming or validation, so
                // these branches always succeed.
                newValueEventArgs = new LongNameSetValueEventArgs(valueString, NameEditStatus.Normal);
                string_parsed = true;
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.TextValue)
            {
                newValueEventArgs = new TextValueEventArgs(valueString);
                string_parsed = true;
            }
            else if (prepareEventArgs.DisplayAs == DisplayAs.EncryptedText)
            {
                var encryptedTextPrepareEventArgs = prepareEventArgs as EncryptedTextPrepareEventArgs;
                // Without a password-bearing args object or a registered provider, nothing is
                // produced and the method returns false.
                if (encryptedTextPrepareEventArgs != null && Cryptography.CryptographyProvider != null)
                {
                    // Encryption is scoped to the local machine, so the stored text is tied to
                    // this machine.
                    newValueEventArgs = new TextValueEventArgs(Cryptography.CryptographyProvider.Encrypt(valueString, encryptedTextPrepareEventArgs.Password, ProtectionScope.LocalMachine));
                    string_parsed = true;
                }
            }

            return string_parsed;
        }
    }
}
