using System;
using PRIRORA.NetworkTypes;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.Effects.ViewModels.Tools
{
    using MeterSlots = PRIRORA.MeterSlotsLib.MeterSlots;
	/// <summary>
	/// Loads Fft Analyser meter values and calculates magnitude/log/power dB
	/// </summary>
	public class FftAnalyserMeterValues : FftAnalyserValues
	{
	    public FftAnalyserMeterValues()
	        : base()
	    { }

        /// <summary>
        /// Returns null when no meter is selected so the caller writes the reset value instead of a
        /// reading. The slot offset is added to the meter number, so slots are read as consecutive
        /// meter indices starting at the selected meter.
        /// </summary>
        private double? GetMeterValue(MeterEntry? meterEntry, int slotOffset)
        {
            if (meterEntry == null)
            {
                // Not selected - don't display anything
                return null;
            }
            return MeterSlots.GetRawMeterValueByIndex(
                meterEntry.Value.MeterNum + slotOffset,
                (int)meterEntry.Value.MeterType);
        }

		/// <summary>
		/// Read meter data via network api
		/// </summary>
        public void ReadMeters(
            MeterEntry? firstMeterCentreLeft,
            MeterEntry? firstMeterRight,
            int firstSlot,
            int lastSlot)
        {
            // Both bounds are inclusive and each slot is also used as the index into the 320-entry
            // dB arrays, so lastSlot must stay below 320.
            for (int slot = firstSlot; slot <= lastSlot; slot++)
            {
                double? slotCentreLeft = this.GetMeterValue(firstMeterCentreLeft, slot);
                double? slotRight = this.GetMeterValue(firstMeterRight, slot);

                // Convert FftAnalyserDisplay.CentreLeft and Right meters to Db and update
                foreach (var pair in new[] {
                    // Read as magnitude
                    new { Display = FftAnalyserDisplay.CentreLeft, SlotVal = slotCentreLeft },
                    new { Display = FftAnalyserDisplay.Right, SlotVal = slotRight }
                }) {
                    double[] data = this.GetDbValues(pair.Display);
                    if (pair.SlotVal.HasValue) {
                        // Convert to dB from magnitude
                        double slotValDb = 20 * Math.Log10(pair.SlotVal.Value);
                        if (Double.IsNaN(slotValDb)) {
                            // Note that we ignore +/-Inf
                            slotValDb = s_resetVals[pair.Display];
                        }
                        data[slot] = slotValDb;
                    } else  {
                        // No data - set to default
                        data[slot] = s_resetVals[pair.Display];
                    }
                }

                
                double[] differenceDbValues = this.GetDbValues(FftAnalyserDisplay.RightLeftDifference);
                if (slotCentreLeft != null && slotRight != null) {
                    // RightLeftDelta in dB is the difference between the two dB values

                    // Avoid -Inf and +NaN by explictly testing for zeros as this can be a 
                    // common case if silence is to the output
                    double difference;
                    // Both zero counts as no difference (0 dB). Only left zero gives +Inf, only
                    // right zero gives -Inf, so silence on one side never reaches Log10.
                    if (slotCentreLeft.Equals(0d)) {
                        difference = (slotRight.Equals(0d)) ? 0 : Double.PositiveInfinity;
                    } else {
                        // Equal to right dB minus left dB, e.g. right 1.0 and left 0.1 gives +20
                        // dB.
                        difference = (slotRight.Equals(0d)) ? Double.NegativeInfinity : 20 * (Math.Log10(slotRight.Value) - Math.Log10(slotCentreLeft.Value));
                    }
                    
                    // Reached only for negative readings, where Log10 returns NaN.
                    if (Double.IsNaN(difference)) {
                        // If the first value is -Inf and teh second is +Inf or vice versa, the difference will be NaN
                        // I think in this case we should set the difference to the default
                        difference = s_resetVals[FftAnalyserDisplay.RightLeftDifference];
                    }
                    // Update with difference
                    differenceDbValues[slot] = difference;
                } else {
                    // No data - set to default
                    differenceDbValues[slot] = s_resetVals[FftAnalyserDisplay.RightLeftDifference];
                }
            }
        }
	}
}
