/*
 * An LED meter that passes the first visible input's unconverted value to the shared LED logic and
 * maps it onto up to four lit LEDs.
 */
using PRIRORA.MeterSlotsLib;
// ReSharper disable IdentifierTypo

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for the BlitzerAttackModMeter.
    /// </summary>
    public class BlitzerAttackModMeter : BlitzerLedMeter
    {
        public BlitzerAttackModMeter() : base(new MeteredValue
        {
            NullValue = 0,
            ConversionMethod = MeteredValue.SlotValueConversionMethod.None,
            CombinationMethod = MeteredValue.MultiSlotCombinationMethod.FirstOfVisibleInputs
        })
        {
        }

        /// <summary>
        /// Thresholds are checked from the highest down, so the first match wins. A value of 15
        /// passes 14.51 and lights 3 LEDs; anything below 4.84 lights none.
        /// </summary>
        protected override int GetNumLedsToLight(double value)
        {
            if (value >= 19.34)
            {
                return 4;
            }
            if (value >= 14.51)
            {
                return 3;
            }
            if (value >= 9.67)
            {
                return 2;
            }
            if (value >= 4.84)
            {
                return 1;
            }
            return 0;
        }
    }
}
