/*
 * Accepts a VTL count only if its text parses as an integer from 0 to 512 inclusive.
 */
using System.Globalization;
using System.Windows.Controls;


namespace PRIRORA.GUIUtils.Validation
{
	/// <summary>
	/// Checks if the user entered VTL count is valid.
	/// </summary>
	public class HcVtlCountValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			int count;
			// A null value becomes empty text, which fails parsing and is rejected instead of
			// throwing.
			if (int.TryParse((value ?? string.Empty).ToString(), out count)
			    && count >= 0
			    && count <= AudioChannelCount)
			{
				return ValidationResult.ValidResult;
			}

			return new ValidationResult(false, "Invalid VTL count.");
		}

		public const int AudioChannelCount = 512;
	}
}
