/*
 * Rejects a name that already appears in the CurrentValues list. Everything is accepted when no
 * checker or list is set, or when the list is empty.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.GUIUtils.Validation
{
	/// <summary>
	/// Checks if a name to be renamed is unique
	/// </summary>
	public class UniqueNameValidationRule : ValidationRule
	{
		public StringListValidationChecker CurrentValues
		{
			get { return mCurrentValues; }
			set { mCurrentValues = value; }
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			string newName = (value ?? string.Empty).ToString();

			// Null input is compared as empty text. For example, "Mix 1" is rejected when the list
			// holds "Mix 1", using the list's own Contains.
			if (CurrentValues != null && CurrentValues.CurrentList != null && CurrentValues.CurrentList.Count > 0 && CurrentValues.CurrentList.Contains(newName))
				return new ValidationResult(false, newName + " already exists. Please enter a unique value");
			else
				return ValidationResult.ValidResult;
		}

		private StringListValidationChecker mCurrentValues;
	}
}
