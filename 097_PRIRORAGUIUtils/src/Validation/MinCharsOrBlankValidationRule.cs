/*
 * Lets a field be left blank, but once anything is typed it requires at least MinChars characters.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class MinCharsOrBlankValidationRule : ValidationRule
    {
        int m_MinChars = 0;
        public int MinChars { get => m_MinChars; set => m_MinChars = value; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var str = (value ?? string.Empty).ToString();

            // With MinChars 3, "" passes, "ab" fails and "abc" passes; null counts as empty.
            if (str.Length != 0 && str.Length < MinChars)
            {
                return new ValidationResult(false, $"A Minimum of {MinChars} characters is required.");
            }

            return new ValidationResult(true, null);
        }
    }
}
