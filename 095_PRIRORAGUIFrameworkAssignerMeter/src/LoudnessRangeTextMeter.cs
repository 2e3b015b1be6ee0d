/*
 * Builds a text meter that reads slot values with no conversion, takes the maximum across slots
 * and uses -1.0 as its null value.
 */
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public class LoudnessRangeTextMeter : TextMeter
	{
		public LoudnessRangeTextMeter()
			: base(new MeteredValue
			{
				NullValue = -1.0,
				ConversionMethod = MeteredValue.SlotValueConversionMethod.None,
				CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Max
			})
		{
		}
	}
}
