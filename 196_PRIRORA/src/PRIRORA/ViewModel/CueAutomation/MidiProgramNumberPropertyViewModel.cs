/*
 * Holds a MIDI program number as a byte from 1 to 128 and starts at 1. The nested rule accepts
 * typed text only when it parses as a byte inside that range. Increment and Decrement step by one
 * without passing either limit. Set requests reach the display only when they are in range, and
 * others are dropped without an error.
 */
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.ViewModel.CueAutomation
{
	/// <summary>
	/// View Model for a <see cref="CueAutomationPropertyType.MidiProgramChange"/> <see cref="CueAutomationPropertyType"/>.
	/// </summary>
	public sealed class MidiProgramNumberPropertyViewModel : IncDecPropertyViewModel<byte>
	{
		/// <summary>
		/// Together with MinValue this allows 128 values, 1 through 128.
		/// </summary>
		private const byte MaxValue = 128;
		private const byte MinValue = 1;

		#region Construction

		public MidiProgramNumberPropertyViewModel()
			: base(DisplayUtils.CharacterSet.Alphanumeric, new[] { ValidationRule })
		{
			// A new property starts at the lowest accepted number, 1.
			StoreDefaultValue(MinValue);
		}

		/// <summary>
		/// One static rule instance is shared by all instances and handed to the base constructor.
		/// </summary>
		private static readonly ValidationRule ValidationRule = new TrimValidationRule();

		private sealed class TrimValidationRule : ValidationRule
		{
			#region Construction

			public TrimValidationRule()
			{
			}

			private static readonly ValidationResult Result = new ValidationResult(false, "Not a valid program number");

			#endregion

			#region Public members

			public override ValidationResult Validate(object value, CultureInfo cultureInfo)
			{
				// For example, "1" and "128" pass, "0" parses but fails the range check, and "256"
				// or "x" fail the byte parse. Null input also fails.
				if (value == null || !byte.TryParse(value.ToString(), out var result) || !IsValid(result))
				{
					return Result;
				}
				return ValidationResult.ValidResult;
			}

			#endregion
		}

		#endregion

		#region Private members

		private static bool IsValid(byte delay)
		{
			return (delay >= MinValue && delay <= MaxValue);
		}

		#endregion

		#region Public members

		public override void Increment()
		{
			// Stops at 128, so adding one never moves past the accepted range.
			if (Value < MaxValue)
			{
				Value = (byte)(Value + 1);
			}
		}

		public override void Decrement()
		{
			if (Value > MinValue)
			{
				Value = (byte)(Value - 1);
			}
		}
		
		/// <summary>
		/// A value outside 1 to 128 is ignored, and the current display stays as it is.
		/// </summary>
		protected override void ProcessSetValueRequest(byte value)
		{
			if (IsValid(value))
			{
				Display(value);
			}
		}

		#endregion
	}
}
