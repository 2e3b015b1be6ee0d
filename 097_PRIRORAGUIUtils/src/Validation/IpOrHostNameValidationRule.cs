/*
 * Accepts an empty value or any string that IpAddressUtils.ValidIpv4OrHostNameString approves, so
 * a blank field passes.
 */
using System.Windows.Controls;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils.Validation
{
    public class IpOrHostNameValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var ip = (value ?? string.Empty).ToString();

            if (ip == string.Empty)
            {
                return ValidationResult.ValidResult;
            }

            if (IpAddressUtils.ValidIpv4OrHostNameString(ip))
            {
                return ValidationResult.ValidResult;
            }

            // The same message is used whether the text was meant as an address or as a host name.
            return new ValidationResult(false, "Invalid IP address.");
        }
    }
}
