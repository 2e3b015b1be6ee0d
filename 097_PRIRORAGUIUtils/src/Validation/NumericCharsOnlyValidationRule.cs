/*
 * Validation rule that allows only the digits 0-9 and can strip everything else through FixText.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class NumericCharsOnlyValidationRule : ValidationRule, IFixableValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var str = (value ?? string.Empty).ToString();

            // Empty or null text fails here. IsTextNumeric returns true when a non-digit is
            // present, so "12" passes while "-1" and "1.5" fail.
            if (string.IsNullOrEmpty(str) || IsTextNumeric(str))
            {
                return new ValidationResult(false, "Only Numeric Characters Permitted");
            }

            return new ValidationResult(true, null);
        }

        public static bool IsTextNumeric(string str)
        {
            Regex regex = new Regex("[^0-9]"); //regex that matches disallowed text
            return regex.IsMatch(str);
        }

        /// <summary>
        /// Only text containing a non-digit is rebuilt, keeping the digits in order, so "12-3a"
        /// becomes "123"; other text is returned as given.
        /// </summary>
        public string FixText(string text)
        {
            StringBuilder numericText = new StringBuilder();
            if (IsTextNumeric(text))
            {
                Regex regex = new Regex("[^0-9]"); //regex that matches disallowed text
                for (int i = 0; i < text.Length; i++)
                {
                    if (!regex.IsMatch(text[i].ToString()))
                    {
                        numericText.Append(text[i]);
                    }
                }
                text = numericText.ToString();
            }

            return text;
        }
    }
}
