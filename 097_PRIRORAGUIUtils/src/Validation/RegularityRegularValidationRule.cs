/*
 * Validates typed text as an integer within the minimum and maximum that AssignerRegularityHelper
 * gives for the configured Regularity.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIUtils.Validation
{
	public class RegularityRegularValidationRule : ValidationRule
	{
		public AssignerRegularity Regularity
		{
			get { return mRegularity; }
			set { mRegularity = value; }
		}

		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			int i = 0;
			try
			{
				// Empty text counts as 0 and is then range-checked. Text that fails to parse, or
				// overflows, is rejected with the exception's message.
				if (((string)value).Length > 0)
					i = int.Parse((string)value);

			}
			catch (Exception e)
			{
				return new ValidationResult(false, "Illegal characters or " + e.Message);
			}

			if ((i < AssignerRegularityHelper.Min(Regularity)) || (i > AssignerRegularityHelper.Max(Regularity)))
			{
				// The error message quotes the same bounds used in the check, for example "range:
				// 1 - 10".
				return new ValidationResult(false, "Please enter a regular in the range: " + AssignerRegularityHelper.Min(Regularity) + " - " + AssignerRegularityHelper.Max(Regularity) + ".");
			}
			else
			{
				return new ValidationResult(true, null);
			}
		}

		private AssignerRegularity mRegularity;
	}
}
