using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Provides memory storage and format conversions for a gain value with a <see cref="DecibelRange"/> range.
	/// </summary>
	public abstract class DecibelValueDeviceParameter : DeviceParameter<float, float>
	{
		readonly float nativeOffset;
		DecibelRange? range;
		string? name;

		protected DecibelValueDeviceParameter(ParameterContext context, DecibelRange range,
			float? initialValue = null, float nativeOffset = 0)
			: base(context.Host)
		{
			name = context.Name;
			this.nativeOffset = nativeOffset;
			Range = range;

            // If an initial value is supplied, skip the initial behaviour of setting to the lower limit of the new range (below).
			if(initialValue.HasValue)
			{
				InitialiseFormattedValue(initialValue.Value);
				return;
			}

			if(Range != null)
			{
				// Each range change resets the value to the new lower limit until that
				// initialisation fails.
				Range.RangeChanged += RangeChangedHandler;
			}
			SetToLowerLimit();
		}

		public float NativeOffset => nativeOffset;
		
		/// <summary>
		/// The range of this gain parameter.
		/// The range is immutable and chosen during the construction of this parameter.
		/// </summary>
		public DecibelRange? Range
		{
			get => range;
			private set => range = value;
		}

		public sealed override string Name
		{
			get => name;
			set => name = value;
		}

		public void BlockSetRequestsWhileRangeChanges(bool block = true)
		{
			Trace.TraceEvent(TraceEventType.Information, 0, "{0} BlockSetRequestsWhileRangeChanges: {1}", this, block);
			RequestsBlocked = block;
		}

		protected override bool SetValue(string paramValue)
		{
			// Values that cannot be parsed are rejected; parsed values are limited to the range
			// through RequestSet.
			return float.TryParse(paramValue, out var dbValue) && RequestSet(dbValue);
		}

		protected override float LimitValue(float value)
		{
			// Range is null after disposal; this assumes it is not called then.
			return RangeLimitHelper.RangeLimit(value, (float)Range.LowerLimitDecibels, (float)Range.UpperLimitDecibels);
		}

		public override string AcceptedValues => Range?.ToString() ?? "None";

		public override bool ConvertFormattedValueToNativeValue(float formattedValue, out float nativeValue)
		{
			nativeValue = formattedValue - NativeOffset;
			return true;
		}

		public override bool ConvertNativeValueToFormattedValue(float nativeValue, out float formattedValue)
		{
			formattedValue = nativeValue + NativeOffset;
			return true;
		}

		void SetToLowerLimit()
		{
			var rangeRef = Range;
			if(rangeRef == null)
			{
				return;
			}
			if(InitialiseFormattedValue((float) rangeRef.LowerLimitDecibels))
			{
				return;
			}

			// A failed initialisation unsubscribes, so later range changes stop forcing the lower
			// limit.
			rangeRef.RangeChanged -= RangeChangedHandler;
		}

		void RangeChangedHandler(object? sender, System.EventArgs eventArgs)
		{
			SetToLowerLimit();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if(disposing)
				{
					Range = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
