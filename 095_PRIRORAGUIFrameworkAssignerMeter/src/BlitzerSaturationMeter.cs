/*
 * An LED meter that takes the first visible input's unconverted value and maps it to between zero
 * and four LEDs through its own thresholds.
 */
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class BlitzerSaturationMeter : BlitzerLedMeter
    {
        public BlitzerSaturationMeter() : base(new MeteredValue
        {
            NullValue = 0,
            ConversionMethod = MeteredValue.SlotValueConversionMethod.None,
            CombinationMethod = MeteredValue.MultiSlotCombinationMethod.FirstOfVisibleInputs
        })
        {
        }

        /// <summary>
        /// Checked from the highest threshold down, so a value of 0.3 passes the third check and
        /// lights 2 LEDs. Values under the lowest threshold light none.
        /// </summary>
        protected override int GetNumLedsToLight(double value)
        {
            if (value >= 0.5997910762555095)
            {
                return 4;
            }
            if (value >= 0.4518559443749224)
            {
                return 3;
            }
            if (value >= 0.2792543841237338)
            {
                return 2;
            }
            if (value >= 0.1140249787561168)
            {
                return 1;
            }
            return 0;
        }
    }
}
