/*
 * Holds a MIDI note velocity as a byte from 1 to 127 and starts at 1. Typed text is checked by the
 * nested validation rule. The increment and decrement commands step the value by one and stop at
 * either limit. Values set from outside reach the display only when they fall inside the range,
 * and any other value is dropped without an error.
 */
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.ViewModel.CueAutomation
{
	/// <summary>
	/// View Model for a <see cref="CueAutomationPropertyType.MidiNoteVelocity"/>  <see cref="CueAutomationPropertyType"/>.
	/// </summary>
	public sealed class MidiNoteVelocityPropertyViewModel : IncDecPropertyViewModel<byte>
	{
		/// <summary>
		/// Maximum value.
		/// </summary>
		public const byte MaxValue = 127;
		/// <summary>
		/// Minimum value.
		/// </summary>
		public const byte MinValue = 1;

		#region Construction

		public MidiNoteVelocityPropertyViewModel()
			: base(DisplayUtils.CharacterSet.Alphanumeric, new[] { ValidationRule })
		{
			// The default is the lower bound, 1, which is the lowest velocity IsValid accepts.
			StoreDefaultValue(MinValue);
		}

		/// <summary>
		/// One static rule instance is shared by every instance of this view model and passed to
		/// the base constructor.
		/// </summary>
		private static readonly ValidationRule ValidationRule = new TrimValidationRule();

		private sealed class TrimValidationRule : ValidationRule
		{
			#region Construction

			public TrimValidationRule()
			{
			}

			/// <summary>
			/// A single failure result is reused for every rejected input, because its message
			/// never changes.
			/// </summary>
			private static readonly ValidationResult Result = new ValidationResult(false, "Not a valid note velocity");

			#endregion

			#region Public members

			public override ValidationResult Validate(object value, CultureInfo cultureInfo)
			{
				// Null input fails, and so does text that byte.TryParse cannot read or a value
				// outside 1 to 127. For example, "64" passes, "0" and "200" parse but fail the
				// range check, and "300" or "abc" fail to parse.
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

		private static bool IsValid(byte velocity)
		{
			return (velocity >= MinValue && velocity <= MaxValue);
		}

		#endregion

		#region Public members

		public override void Increment()
		{
			// Stops at 127, so the byte cast never wraps past the top of the range.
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
		/// Out-of-range requests are ignored, so the display keeps showing its previous value.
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
