/*
 * Holds the decibel limits for line and mic gain and exposes them as attributes that parameter
 * definitions can carry. The range attributes read the LineGain and MicGain constants, so changing
 * a constant changes the range and initial value that every annotated parameter reports. Extension
 * methods apply the same limits to an existing DecibelRange with a shift given by the caller.
 */
using System;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.MixedFormatStageBox
{
	namespace Annotations
	{
		public class LineGainRangeAttribute : DecibelRangeAttribute
		{
			#region Constructor

			public LineGainRangeAttribute() { }

			#endregion Constructor

			#region DecibelRangeAttribute Overrides

			/// <summary>
			/// Builds a new range on each call, here from -28 dB up to +6 dB.
			/// </summary>
			public override DecibelRange BuildRange()
			{
				return new DecibelRange
				{
					LowerLimitDecibels = LineGain.MinimumDecibels,
					UpperLimitDecibels = LineGain.MaximumDecibels
				};
			}

			public override float? InitialValue
			{
				get { return LineGain.InitialValueDecibels; }
			}

			#endregion DecibelRangeAttribute Overrides
		}

		public class MicGainRangeAttribute : DecibelRangeAttribute
		{
			#region Constructor

			public MicGainRangeAttribute() { }

			#endregion Constructor

			#region DecibelRangeAttribute Overrides

			/// <summary>
			/// Builds a new range on each call, here from 2 dB up to 46 dB.
			/// </summary>
			public override DecibelRange BuildRange()
			{
				return new DecibelRange
				{
					LowerLimitDecibels = MicGain.MinimumDecibels,
					UpperLimitDecibels = MicGain.MaximumDecibels
				};
			}

			public override float? InitialValue
			{
				get { return MicGain.InitialValueDecibels; }
			}

			#endregion DecibelRangeAttribute Overrides
		}

		public sealed class MicGainPadAmountAttribute : IntegerSetAttribute
		{
			#region Constructor

			/// <summary>
			/// The pad amount is stored as a negative figure, so Math.Abs turns -30 into the
			/// one-element set {30}.
			/// </summary>
			public MicGainPadAmountAttribute()
				: base(new[] {(int) Math.Abs(MicGain.PadAmountDecibels)}) { }

			#endregion Constructor

			#region IntegerSetAttribute Overrides

			public override int? DefaultInt
			{
				// The constructor puts exactly one value in the set, so this returns 30.
				get { return Ints.FirstOrDefault(); }
			}

			#endregion IntegerSetAttribute Overrides
		}
	}

	public static class LineGain
	{
		#region Constants

		public const float MinimumDecibels = -28;
		public const float MaximumDecibels = 6;
		public const float InitialValueDecibels = 0;

		#endregion Constants

		#region Extension Methods

		/// <summary>
		/// Passes the line limits, upper first, and the shift on to Configure.
		/// </summary>
		public static void ConfigureLineGainRange(this DecibelRange decibelRange, bool autopad, float shift)
		{
			decibelRange.Configure(MaximumDecibels, MinimumDecibels, shift);
		}

		#endregion Extension Methods
	}

	public static class MicGain
	{
		#region Constants

		public const float MinimumDecibels = 2;
		public const float MaximumDecibels = 46;
		public const float InitialValueDecibels = 35;
		public const float PadAmountDecibels = -30;

		#endregion Constants

		#region Extension Methods

		public static void ConfigureMicGainRange(this DecibelRange decibelRange, bool autopad, float shift)
		{
			// Passes the mic limits, upper first, and the shift on to Configure.
			decibelRange.Configure(MaximumDecibels, MinimumDecibels, shift);
		}

		#endregion Extension Methods
	}
}
