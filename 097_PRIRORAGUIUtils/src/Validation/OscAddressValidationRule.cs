/*
 * Checks an optional OSC address: empty text passes; otherwise it must start with '/', must not
 * end with '/', and must contain none of the listed characters.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class OscAddressValidationRule : ValidationRule
    {
        static readonly HashSet<char> s_invalidOscAddressChars = new HashSet<char>
        {
            // All of the below characters are not allowed in OSC address strings
            ' ', '#', ',', '?', '[', ']', '{', '}',
        };

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {

            var str = (value ?? string.Empty).ToString();

            // Empty strings are valid
            if (str == string.Empty)
            {
                return ValidationResult.ValidResult;
            }
            // Checks run in order and stop at the first failure, so "/" alone passes the start
            // test but fails the end test.
            if (!str.StartsWith("/"))
            {
                return new ValidationResult(false, "OSC address should start with a '/'");
            }
            if (str.EndsWith("/"))
            {
                return new ValidationResult(false, "OSC address should not end with a '/'");
            }

            // Each character is tested against the set, so "/mixer/ch 1" fails on its space.
            foreach (var @char in str)
            {
                if (s_invalidOscAddressChars.Contains(@char))
                {
                    return new ValidationResult(false, "OSC address contains an invalid character");
                }
            }

            return ValidationResult.ValidResult;
        }
    }
}
