/*
 * Accepts only text that int.TryParse can read as a 32-bit integer.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class Int32ValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var str = (value ?? string.Empty).ToString();

            // Null and empty text fail, as does an overflowing value such as "2147483648"; the
            // cultureInfo argument is not used.
            if (!int.TryParse(str, out var intValue))
            {
                return new ValidationResult(false, "value isn't valid Int32");
            }

            return new ValidationResult(true, null);
        }
    }
}
