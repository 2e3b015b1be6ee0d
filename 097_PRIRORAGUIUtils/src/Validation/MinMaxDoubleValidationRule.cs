/*
 * Validates that text is a number within a configured range and, optionally, with a limited count
 * of digits after the decimal separator. MinMaxDoubleRangeChecker holds the bounds and the decimal
 * limit and is attached to a rule through ValidRange. The base rule parses with the current
 * culture, then checks the range, then the decimals. The Ignore variant first strips characters
 * other than digits, '.' and '-', and then applies the same checks. FixText clamps out-of-range
 * text to the nearest bound.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
    public class MinMaxDoubleRangeChecker
    {
        public MinMaxDoubleRangeChecker()
        {
            // -1 means no limit on decimal places, and Validate skips the decimal check for it.
            MaxNumDecimalPlaces = -1;
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public int MaxNumDecimalPlaces { get; set; }
    }
    public class IgnoreNonNumericMinMaxDoubleValidationRule : MinMaxDoubleValidationRule
    {
        /// <summary>
        /// Removes everything but digits, '.' and '-', so "$1,234.5" becomes "1234.5" before it is
        /// parsed.
        /// </summary>
        string nonNumericPattern = "[^0-9.-]";

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if(value is string == false)
            {
                return new ValidationResult(false, "Input value invalid format");
            }

            var converted = Regex.Replace((string)value, nonNumericPattern, string.Empty);
            return base.Validate(converted, cultureInfo);            
        }
    }
    public class MinMaxDoubleValidationRule : ValidationRule, IFixableValidationRule
    {        
        MinMaxDoubleRangeChecker m_ValidRange;
        public MinMaxDoubleRangeChecker ValidRange { get => m_ValidRange; set => m_ValidRange = value; }

        public MinMaxDoubleValidationRule()
        {
            
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var DoubleValue = double.MinValue;
            bool IsARealNumber = double.TryParse(value.ToString(), out DoubleValue);

            bool IsWithinRange = true;
            bool HasTooManyDecimalPlaces = true;
            // Without a ValidRange, only the parse result matters. A failed parse leaves
            // DoubleValue at 0, but the parse message still takes precedence below.
            if (m_ValidRange != null)
            {
                IsWithinRange = DoubleValue >= m_ValidRange.Minimum && DoubleValue <= m_ValidRange.Maximum;

                // Decimals are counted only for in-range values, and a true result here means the
                // count is acceptable.
                if (IsWithinRange && m_ValidRange.MaxNumDecimalPlaces != -1)
                {
                    HasTooManyDecimalPlaces = !TooManyDecimal(value.ToString());
                }
            }

            string error = !IsARealNumber ? "The string is in incorrect format" :
                                          !IsWithinRange  ? "The input integer is out of range" :
                                          !HasTooManyDecimalPlaces  ? "Too many numbers after the decimal point" : string.Empty;

            return new ValidationResult(IsARealNumber && IsWithinRange && HasTooManyDecimalPlaces, error);
        }

        /// <summary>
        /// Expects ValidRange to be set. Unparsable text yields 0 and is clamped like a number, so
        /// with bounds 1 to 10, "abc" becomes "1", "15" becomes "10" and "5" is returned unchanged.
        /// </summary>
        public string FixText(string text)
        {
            var DoubleValue = double.MinValue;
            double.TryParse(text, out DoubleValue);
            
            bool needed = false;
            if(DoubleValue < m_ValidRange.Minimum)
            {
                DoubleValue = m_ValidRange.Minimum;
                needed = true;
            }
            else if(DoubleValue > m_ValidRange.Maximum)
            {
                DoubleValue = m_ValidRange.Maximum;
                needed = true;
            }

            if(needed)
            {
                return DoubleValue.ToString();
            }

            return text;
        }

        /// <summary>
        /// Splits on the current culture's decimal separator and counts the characters of the
        /// second piece; with a limit of 2, "3.145" gives 3 and returns true. Empty pieces are
        /// dropped, so ".5" leaves one piece and returns false.
        /// </summary>
        private bool TooManyDecimal(string text)
        {
            var decimalPoint = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.ToCharArray();
            var arr = text.Split(decimalPoint, System.StringSplitOptions.RemoveEmptyEntries);

            if (arr.Count() < 2)
            {
                return false;
            }

            return arr[1].Count() > m_ValidRange.MaxNumDecimalPlaces;            
        }
    }
}
