/*
 * Text meter preset whose MeteredValue treats -99999 as no reading and uses Sum conversion with
 * Average combination; otherwise it behaves like TextMeter.
 */
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class TfAnalyserDelayTextMeter : TextMeter
    {
        public TfAnalyserDelayTextMeter() : base(new MeterSlotsLib.MeteredValue
            {
                NullValue = -99999,
                ConversionMethod = MeterSlotsLib.MeteredValue.SlotValueConversionMethod.Sum,
                CombinationMethod = MeterSlotsLib.MeteredValue.MultiSlotCombinationMethod.Average
            })
        { }

    }
}
