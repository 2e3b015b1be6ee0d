/*
 * Builds a text meter that applies the PowerToLoudness conversion to slot values, takes the
 * maximum across slots and uses -999.0 as its null value.
 */
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
	public class LoudnessTextMeter : TextMeter
	{
		public LoudnessTextMeter()
			: base(new MeteredValue
			{
				NullValue = -999.0,
				ConversionMethod = MeteredValue.SlotValueConversionMethod.PowerToLoudness,
				CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Max
			})
		{
		}
	}
}
