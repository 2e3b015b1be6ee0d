/*
 * Hands validation to a function supplied through SetValidationFunction. The function returns an
 * error message, or null when the input is valid.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
	public class SimpleFunctionValidationRule : ValidationRule
	{
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// The function must be set before the first Validate call. Any non-null string, even
			// an empty one, counts as a failure.
			string validationError = mValidationFunc(value);
			if (validationError != null)
			{
				return new ValidationResult(false, validationError);
			}
			else
			{
				return ValidationResult.ValidResult;
			}
		}

		public void SetValidationFunction(Func<object, string> validationFunc)
		{
			mValidationFunc = validationFunc;
		}

		private Func<object, string> mValidationFunc;
	}
}
