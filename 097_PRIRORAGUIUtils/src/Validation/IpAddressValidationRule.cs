/*
 * Accepts an empty value or any string that IPAddress.TryParse can parse, including IPv6 forms.
 */
using System.Net;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class IpAddressValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var ip = (value ?? string.Empty).ToString();

            if (ip == string.Empty)
            {
                return ValidationResult.ValidResult;
            }

            // TryParse also accepts short forms such as "1", which it reads as 0.0.0.1.
            if (IPAddress.TryParse(ip, out var _))
            {
                return ValidationResult.ValidResult;
            }

            return new ValidationResult(false, "Invalid IP address.");
        }
    }
}
