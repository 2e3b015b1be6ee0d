using PRIRORA.Severity;
using System;
using System.Diagnostics;
using System.Linq;


namespace PRIRORA.DeviceManagement
{
	public interface IDrivesSegmentedMeter
	{
		void SendLevel(double level);
		void SendLevel(double level, double peakLevel, bool overload);
		void TurnOff();
		int NumSegments { get; }
	}

	/// <summary>
	/// This is an meter driver for any meter with a number of discrete segments that can assume several intensities
	/// </summary>
	public abstract class SegmentedMeterDriver : TileMeterDriver, IDrivesSegmentedMeter
	{
		/// <summary>
		/// The segment levels array is an array of levels that was passed in to this instance 
		/// </summary>
		private readonly double[] _segmentLevels;
		private readonly bool _reversedDisplay; // reversedDisplay == True means the meter segments light from right to left

		/// <inheritdoc />
		protected SegmentedMeterDriver(double[] segmentLevels, bool reversedDisplay)
		{
			_segmentLevels = segmentLevels;
			_reversedDisplay = reversedDisplay;
		}

		protected double[] SegmentLevels { get { return _segmentLevels; } }
		protected bool ReversedDisplay { get { return _reversedDisplay; } }

		public int NumSegments { get { return SegmentLevels.Length; } }

		/// <summary>
		/// Returns how many segments to light for a level, with SegmentLevels sorted ascending as
		/// Array.BinarySearch requires.
		/// </summary>
		protected ushort LevelToSegmentNum(double level, bool? topDown = null)
		{
			bool isTopDown = topDown ?? ReversedDisplay;

			// Since SegmentLevels is in low-to-high order, we want to search from the bottom up to determine if the level is higher than this segment's set peak value
			int iTest = Array.BinarySearch(SegmentLevels, level);
			if (iTest == -1)
			{
				// set level is below the lowest segment's peak, so meter shouldn't light up any segments
				iTest = 0;
			}
			else if (iTest >= 0)  // this means the level is an EXACT match for the peak value of a segment.  so we want the meter to light up to this segment
			// Binary search returns ~the index of the next number larger than the level if this is the case.  It is guaranteed never to return 0
			{
				if (!isTopDown)
				{
					iTest += 1;  // just use the raw result if we're going top-down
				}
			}
			else
			{
				// The complement of a negative result is the index of the first larger segment
				// level, which equals the count of segments below the level.
				iTest = ~iTest;
			}

			return (ushort) iTest;
		}
	}

	/// <summary>
	/// A segmented meter driver for any meter with discrete segments that can be represented by a UShort bitfield
	/// </summary>
	public abstract class BitfieldSegmentedMeterDriver : SegmentedMeterDriver
	{ 
		private readonly ushort _overloadIndicator;
		private readonly double? _assumedPreviousSegmentLevel;  // These are for bitfield displays where the next and previous segments may not be known, i.e. meter segment float displays
		private readonly double? _assumedNextSegmentLevel;
		private readonly double[] _variableLedIntensities;  // this is for segments that can assume several intensities to simulate a fractional brightness
		private int? _previousIntensitySegment;

		protected abstract void SendLevelBitfield(ushort levelBitfield);

		protected BitfieldSegmentedMeterDriver(double[] segmentLevels, bool reversedDisplay, double[] variableLedIntensities,
												double? assumedPreviousSegmentLevel = null, double? assumedNextSegmentLevel = null) : 
			base(segmentLevels, reversedDisplay)
		{
			// this gets used later and here only once
			_overloadIndicator = (ushort) (1 << (segmentLevels.Length - 1));  // The topmost segment represents overload
			_variableLedIntensities = variableLedIntensities;  // the Strategy pattern would be better here, but more convoluted
			_assumedPreviousSegmentLevel = assumedPreviousSegmentLevel;
			_assumedNextSegmentLevel = assumedNextSegmentLevel;
		}

		/// <summary>
		/// Send the current level to the meter.
		/// </summary>
		/// <param name="level">level must range from the minimum of SegmentLevels to +MM_HUGE</param>
		public override void SendLevel(double level)
		{
			SendLevelAsBitfield(level, null, null);
		}  // end SendLevel

		/// <summary>
		/// Send the current and peak levels to the meter.
		/// </summary>
		/// <param name="level">level must range from the minimum of segmentLevels to +MM_HUGE</param>
		/// <param name="peakLevel"></param>
		/// <param name="overload"></param>
		public override void SendLevel(double level, double peakLevel, bool overload)
		{
			// work with levels
			SendLevelAsBitfield(level, peakLevel, overload);
		}

		public void SendLevelAsBitfield(double level, double? peakLevel, bool? overload)
		{
			var litSegmentNum = LevelToSegmentNum(level);  // number of segments needed to light up to incorporate the entire level

			// create a bitfield of the segments below the level segment, ones representing the 
			//  segments that need to be lit are left to decode later
			var levelBitfield = (ushort) ((1 << litSegmentNum) - 1);

			int? intensitySeg;
			double intensity;
			FindIntensitySegment(level, litSegmentNum, out intensitySeg, out intensity);

			// The intensity segment number is one-based, so segment 1 maps to bit 0.
			ushort? intensityBit = intensitySeg != null ? (ushort?) (1 << (intensitySeg.Value - 1)) : null;

			if (peakLevel.HasValue)  // if there is a peak level, light the peak segment
			{
				int iPeakSegment = LevelToSegmentNum(peakLevel.Value) - 1;  // index of the peak segment
				// A peak below the lowest level gives segment count 0 and so index -1, lighting no
				// peak segment.
				if (iPeakSegment >= 0)  // if iPeakSegment is -1, peak is low and none of these segments should be indicated
				{
					ushort bPeakLevel = (ushort) (1 << iPeakSegment);
					levelBitfield |= bPeakLevel;

					if (intensityBit.GetValueOrDefault() == bPeakLevel)
					{
						// The peak or overload segment is shown fully lit, so it is not dimmed as
						// the fractional segment.
						intensitySeg = null;
					}
				}
			}
			if (overload.HasValue && overload.Value)   // if in overload, light the topmost segment
			{
				levelBitfield |= _overloadIndicator;

				if (intensityBit.GetValueOrDefault() == _overloadIndicator)
				{
					intensitySeg = null;
				}
			}

			if (ReversedDisplay)
			{
				// Reversed displays invert the whole field before the intensity bit is ORed in, so
				// that bit stays set after inversion.
				levelBitfield = (ushort) ~levelBitfield;    // Make LEDs CATHODE-anode style
			}
			if (intensityBit != null)
			{
				levelBitfield |= intensityBit.Value;
			}

			int? previousIntensitySeg;
			UpdateIntensitySegment(intensitySeg, intensity, out previousIntensitySeg);

			// The previous fractional segment is restored to full brightness only after this
			// write, so it does not flash bright first.
			SendLevelBitfield(levelBitfield);

			if (previousIntensitySeg != null)
			{
				// restore brightness of segment after all writes are done
				RestoreSegmentBrightness(previousIntensitySeg.Value);
			}
		}  // end SendLevelAsBitfield

		protected virtual void SetSegmentBrightness(int segmentNum, double segmentBrightness)
		{
		}

		private void UpdateIntensitySegment(int? intensitySeg, double intensity, out int? previousIntensitySeg)
		{
			int? ps = _previousIntensitySegment;
			int? ai = intensitySeg;
			// Reports the old fractional segment only when it differs from the new one, so an
			// unchanged segment is not reset to full brightness.
			previousIntensitySeg = ps == ai ? null : ps = _previousIntensitySegment;

			if (intensitySeg != null)
			{
				SetSegmentBrightness(intensitySeg.Value, intensity);
			}

			_previousIntensitySegment = intensitySeg;
		}

		private void RestoreSegmentBrightness(int intensitySeg)
		{
			SetSegmentBrightness(intensitySeg, 1.0);
		}

		/// <summary>
		/// Finds the segment that is shown at a fractional intensity for the level, and that intensity.
		/// </summary>
		/// <param name="level"></param>
		/// <param name="litSegmentNum"></param>
		/// <param name="intensitySeg"></param>
		/// <param name="intensity"></param>
		private void FindIntensitySegment(double level, int litSegmentNum, out int? intensitySeg, out double intensity)
		{
			intensitySeg = null;
			intensity = 0;
			if (_variableLedIntensities != null)
			{
				var intensityFirstSegNum = ReversedDisplay ? litSegmentNum + 1 : litSegmentNum;

				var idxOfFloating = ReversedDisplay ? intensityFirstSegNum - 1 : intensityFirstSegNum + 1;
				if (idxOfFloating > 0 && idxOfFloating <= SegmentLevels.Length)
				{
					var floatingSegment = SegmentLevels[idxOfFloating - 1];
					double? assumedLowerSegmentLevel = intensityFirstSegNum <= 0
															? _assumedPreviousSegmentLevel
															: (intensityFirstSegNum > SegmentLevels.Length
																? _assumedNextSegmentLevel
																: SegmentLevels[intensityFirstSegNum - 1])
						;
					if (assumedLowerSegmentLevel != null)  // indicates a floating segment that should be lit
					{
						intensitySeg = Math.Abs(idxOfFloating);  // the segment nearest the level, which we instead are showing the floating, or intensity bit
						// The fraction of the way from the lower level to the floating segment is
						// scaled to intensity steps; the small epsilon keeps exact steps from
						// rounding down. Example: with 3 intensities and a level halfway, 0.5 * 4
						// = 2, minus 1 gives index 1.
						int intensityIndex = (int) ((Math.Abs((level - assumedLowerSegmentLevel.Value)/(floatingSegment - assumedLowerSegmentLevel.Value))*
						                             (_variableLedIntensities.Length + 1)) + 0.00001) - 1;
						if (intensityIndex < 0)
						{
							intensity = 0;  // segment is so dark it should be off
						}
						else if (intensityIndex < _variableLedIntensities.Length)
						{
							intensity = _variableLedIntensities[intensityIndex];  // a segment with the right intensity to display the desired brightness
						}
						else
						{
							intensity = 1;  // meter is in overload: show the segment all the way bright
						}
					}
				}
			}
		}

		/// <summary>
		/// Display the desired fraction of the LEDs in test mode
		/// </summary>
		/// <param name="fractionLit">fractionLit = 0 to 1.0; it cannot be > 1.0</param>
		public override void DisplayTestModeFraction(double fractionLit)
		{
			if (fractionLit < 0 || fractionLit > 1.0)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "SegmentedMeterDriver.DisplayTestLeds() requested to display invalid fraction {0} of LEDs.", fractionLit);
				return;
			}

			// if we're going bottom up and we say fractionLit = 1.0, we want to go to the maximum bitfield, which equals 2^(SegmentLevels.Length) -1
			int numToDisplay = (int) Math.Round(fractionLit*SegmentLevels.Length);	// range = 0 - SegmentLevels.Length

			ushort levelBitfield = (ushort) ((1 << numToDisplay) - 1);
			SendLevelBitfield(levelBitfield);

			// Test mode shows full segments only, so any dimmed segment is brought back to full
			// brightness.
			if (_previousIntensitySegment != null)
			{
				RestoreSegmentBrightness(_previousIntensitySegment.Value);
			}
		}
	}
}
