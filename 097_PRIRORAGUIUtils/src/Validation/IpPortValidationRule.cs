/*
 * Checks an optional port field: empty text passes; otherwise the text must parse as an int and
 * then satisfy PortHelpers.PortIsWithinRange.
 */
using System.Windows.Controls;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils.Validation
{
    public class IpPortValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var port = (value ?? string.Empty).ToString();

            if (port == string.Empty)
            {
                return ValidationResult.ValidResult;
            }

            // Parsing comes first, so the range check only sees real numbers, and text such as
            // "abc" gets a different message from an out-of-range number.
            if (!int.TryParse(port, out var portNum))
            {
                return new ValidationResult(false, "Port number must be an integer value.");
            }

            if (!PortHelpers.PortIsWithinRange(portNum))
            {
                return new ValidationResult(false, "Port number is not within the valid range.");
            }

            return ValidationResult.ValidResult;
        }
    }
}
