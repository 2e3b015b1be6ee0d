/*
 * Turns entered text into a RealValueEventArgs for a real-valued setting. The display mode first
 * picks a special format: percent, ratio, Off or a "k" suffix, or keywords for Hue, Volume and
 * ViewDisplay. If none yields a value, infinity text is tried when the travel limits allow it.
 * Otherwise the text is stripped to numeric characters and parsed in the current culture. The
 * value is then mapped through GetFunctionValue and clamped to the travel range.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace DisplayUtils
{
	internal static class RealValueEventArgsParseHelper
	{
		private static SeverityTraceSource traceSource = new SeverityTraceSource("RealValueEventArgsParseHelper");

		/// <summary>
		/// Returns true only when the mapped value already lies within TravelMin..TravelMax. A
		/// clamped value still sets result but returns false. Unparsable text returns false with
		/// result null.
		/// </summary>
		internal static bool TryParseRealValue(
		  this string text,
		  RealPrepareEventArgs prepareArgs,
		  out RealValueEventArgs result)
		{
			result = null;
			bool withinRange = false;
			double? displayValue = new double?();
			// Scale multiplies only the generic numeric parse. TryParseOffOrKilo may raise it to
			// 1000, and StartReference then divides it by 1000.
			double scale = 1.0;
			switch (((PrepareEventArgs)prepareArgs).DisplayAs)
			{
				case DisplayAs.PercentActuated:
					// 100% maps to -1.0 and 0% to 1.0, so "50%" gives 1 + (-2 × 0.5) = 0.
					if (!RealValueEventArgsParseHelper.TryParsePercent(text, -1.0, 1.0, out displayValue))
						return false;
					break;
				case DisplayAs.PercentActuatedPoints:
					// Here "25" gives 1 + (0 - 1) × 0.25 = 0.75.
					if (!RealValueEventArgsParseHelper.TryParsePercent(text, 0.0, 1.0, out displayValue))
						return false;
					break;
				case DisplayAs.PercentCompleted:
					if (!RealValueEventArgsParseHelper.TryParsePercent(text, 0.0, 1.0, out displayValue))
						return false;
					break;
				case DisplayAs.PercentPipelined:
					// Text without a colon returns true with no value, so it falls through to the
					// plain number parse.
					if (!RealValueEventArgsParseHelper.TryParseRatio(text, out displayValue))
						return false;
					break;
				case DisplayAs.DateReference:
				case DisplayAs.StartReference:
					if (!RealValueEventArgsParseHelper.TryParseOffOrKilo(text, prepareArgs, out displayValue, ref scale))
						return false;
					// For StartReference, "5" parses as 5 × 0.001 = 0.005 and "5k" as 5 × 1 = 5.
					// For DateReference, "5k" gives 5000.
					if (((PrepareEventArgs)prepareArgs).DisplayAs == DisplayAs.StartReference)
					{
						scale /= 1000.0;
						break;
					}
					break;
				case DisplayAs.Hue:
					if (string.Equals(text, "Off", StringComparison.OrdinalIgnoreCase))
					{
						displayValue = new double?(-10000.0);
						break;
					}
					break;
				case DisplayAs.Volume:
					if (string.Equals(text, "Infinity", StringComparison.OrdinalIgnoreCase))
					{
						displayValue = new double?((double)int.MaxValue);
						break;
					}
					break;
				case DisplayAs.ViewDisplay:
					if (string.Equals(text, "None", StringComparison.OrdinalIgnoreCase))
						displayValue = new double?(1.0);
					break;
			}
			if (!displayValue.HasValue)
			{
				bool isQueueBytes = ((PrepareEventArgs)prepareArgs).DisplayAs == DisplayAs.QueueBytes;
				// Infinity text is accepted only for an infinite limit, or for QueueBytes beyond
				// ±1e11, where it is then replaced by ±1e12.
				if (double.IsPositiveInfinity(prepareArgs.TravelMax) || isQueueBytes && prepareArgs.TravelMax > 100000000000.0)
				{
					displayValue = RealValueEventArgsParseHelper.ParseInfinity(double.PositiveInfinity, text);
					if (isQueueBytes && displayValue.HasValue)
						displayValue = new double?(1000000000000.0);
				}
				// This check runs only when the positive one matched nothing, so with both limits
				// infinite either infinity text is kept.
				if (!displayValue.HasValue && (double.IsNegativeInfinity(prepareArgs.TravelMin) || isQueueBytes && prepareArgs.TravelMin < -100000000000.0))
				{
					displayValue = RealValueEventArgsParseHelper.ParseInfinity(double.NegativeInfinity, text);
					if (isQueueBytes && displayValue.HasValue)
						displayValue = new double?(-1000000000000.0);
				}
			}
			if (!displayValue.HasValue)
			{
				// Keeps digits, '.', the culture's decimal separator and '-'. In en-US, "1,234.5
				// ms" becomes "1234.5". Text with no digits leaves an empty string, whose parse
				// throws FormatException, so the method returns false.
				string digits = Regex.Replace(text, "[^.0-9" + Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + "-]", "");
				try
				{
					displayValue = new double?(double.Parse(digits, CultureInfo.CurrentCulture) * scale);
				}
				catch (FormatException)
				{
					return false;
				}
			}
			if (displayValue.HasValue)
			{
				((TraceSource)RealValueEventArgsParseHelper.traceSource).TraceEvent(TraceEventType.Information, 0, "RealParseString has display value of {0}", (object)displayValue.Value);
				// If GetFunctionValue fails, result stays null and the method returns false.
				if (((PrepareEventArgs)prepareArgs).DisplayAs.GetFunctionValue(displayValue.Value, ((PrepareEventArgs)prepareArgs).DisplayUnits, out double functionValue))
				{
					if (functionValue < prepareArgs.TravelMin)
						functionValue = prepareArgs.TravelMin;
					else if (functionValue > prepareArgs.TravelMax)
						functionValue = prepareArgs.TravelMax;
					else
						withinRange = true;
					result = new RealValueEventArgs(functionValue);
				}
			}
			return withinRange;
		}

		private static double? ParseInfinity(
		  double infinity,
		  string text)
		{
			// Matches only a prefix equal to the current culture's text for the given infinity,
			// ignoring case.
			return text.StartsWith(infinity.ToString((IFormatProvider)CultureInfo.CurrentCulture), StringComparison.InvariantCultureIgnoreCase) ? new double?(infinity) : new double?();
		}

		private static bool TryParsePercent(
		  string text,
		  double valueAtFull,
		  double valueAtZero,
		  out double? value)
		{
			value = new double?();
			int slashIndex = text.IndexOf('/');
			// Only text before the first '/' counts, and '-' is stripped, so "40/100" reads as 40
			// and no percent can be negative.
			string digits = Regex.Replace(slashIndex == -1 ? text : text.Substring(0, slashIndex), "[^.0-9" + Regex.Escape(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator) + "]", "");
			try
			{
				double percent = double.Parse(digits, CultureInfo.CurrentCulture);
				value = new double?(valueAtZero + (valueAtFull - valueAtZero) * (percent / 100.0));
			}
			catch (FormatException)
			{
				return false;
			}
			return true;
		}

		private static bool TryParseRatio(string text, out double? value)
		{
			value = new double?();
			int colonIndex = text.IndexOf(':');
			if (colonIndex == -1)
				return true;
			string left = text.Substring(0, colonIndex);
			string right = text.Remove(0, colonIndex + 1);
			try
			{
				double leftValue = double.Parse(left, CultureInfo.CurrentCulture);
				double rightValue = double.Parse(right, CultureInfo.CurrentCulture);
				// Gives the right-hand share as a percent, so "1:3" becomes 100 × 3 / 4 = 75.
				value = new double?(100.0 * rightValue / (leftValue + rightValue));
			}
			catch (FormatException)
			{
				return false;
			}
			return true;
		}

		private static bool TryParseOffOrKilo(
		  string text,
		  RealPrepareEventArgs prepareArgs,
		  out double? value,
		  ref double scale)
		{
			if (string.Equals(text, "Off", StringComparison.OrdinalIgnoreCase))
			{
				// "Off" takes whichever travel limit lies beyond the scaled range, checking the
				// lower one first. If neither does, the whole parse fails.
				if (prepareArgs.TravelMin < prepareArgs.ScaledMin)
					value = new double?(prepareArgs.TravelMin);
				else if (prepareArgs.TravelMax > prepareArgs.ScaledMax)
					value = new double?(prepareArgs.TravelMax);
				else
				{
					value = new double?();
					return false;
				}
			}
			else
			{
				// A 'k' anywhere in the text, in any case, selects the thousands scale.
				if (text.ToLower(CultureInfo.CurrentCulture).Contains("k"))
					scale = 1000.0;
				value = new double?();
			}
			return true;
		}
	}
}
