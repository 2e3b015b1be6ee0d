/*
 * Requires text to have at least MinChars characters, with null treated as empty.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class MinCharsValidationRule : ValidationRule
    {
        /// <summary>
        /// With the default 0 every value passes; with MinChars 2, both "" and "a" fail.
        /// </summary>
        int m_MinChars = 0;
        public int MinChars { get => m_MinChars; set => m_MinChars = value; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var str = (value ?? string.Empty).ToString();

            if (str.Length < MinChars)
            {
                return new ValidationResult(false, $"A Minimum of {MinChars} characters is required.");
            }

            return new ValidationResult(true, null);
        }
    }
}
