/*
 * Validation rule that rejects text containing anything other than digits and '.', and that can
 * strip such characters out through FixText.
 */
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class DecimalCharsOnlyValidationRule : ValidationRule, IFixableValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var str = (value ?? string.Empty).ToString();

            if (IsTextDecimal(str))
            {
                return new ValidationResult(false, "Only Decimal Characters Permitted [0-9.]");
            }

            return new ValidationResult(true, null);
        }

        /// <summary>
        /// Returns true when str holds at least one disallowed character, and Validate fails on
        /// true; an empty string and "1.2.3" contain none, so both pass.
        /// </summary>
        public static bool IsTextDecimal(string str)
        {
            Regex regex = new Regex("[^0-9.]"); //regex that matches disallowed text
            return regex.IsMatch(str);

        }

        /// <summary>
        /// Text is rebuilt only when something must be removed, keeping allowed characters in
        /// order, so "12a.5b" becomes "12.5"; otherwise the same string is returned.
        /// </summary>
        public string FixText(string text)
        {
            StringBuilder numericText = new StringBuilder();
            if (IsTextDecimal(text))
            {
                Regex regex = new Regex("[^0-9.]"); //regex that matches disallowed text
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
