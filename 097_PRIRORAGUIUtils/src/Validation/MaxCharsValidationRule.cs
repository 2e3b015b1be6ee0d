/*
 * Rejects text longer than MaxChars; a length equal to MaxChars is allowed.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class MaxCharsValidationRule : ValidationRule
    {
        /// <summary>
        /// Defaults to 0, so until MaxChars is set every non-empty text fails; with MaxChars 5,
        /// "abcde" passes and "abcdef" fails.
        /// </summary>
        int m_MaxChars = 0;
        public int MaxChars { get => m_MaxChars; set => m_MaxChars = value; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            var str = (value ?? string.Empty).ToString();

            if (str.Length > MaxChars)
            {
                return new ValidationResult(false, "Maximum number of allowed characters was reached");
            }

            return new ValidationResult(true, null);
        }
    }
}
