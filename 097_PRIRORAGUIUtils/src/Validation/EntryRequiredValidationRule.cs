/*
 * Rejects a null or empty entry and accepts anything else.
 */
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class EntryRequiredValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var str = (value ?? string.Empty).ToString();

            // Whitespace-only text such as " " is not empty, so it passes.
            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(false, "Null or Empty text Not Permitted");
            }

            return new ValidationResult(true, null);
        }
    }
}
