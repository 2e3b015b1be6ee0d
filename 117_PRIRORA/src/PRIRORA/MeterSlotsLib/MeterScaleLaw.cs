/*
 * Maps a control's travel between MinControlPos and MaxControlPos onto a meter type's dB scale.
 * ControlToFunction and FunctionToControl are inverses built on MeterTableScale.GetDb and
 * GetMeterFill. UseMe lets this law claim only real-valued controls whose travel matches the
 * meter's first and last label.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;
namespace PRIRORA.MeterSlotsLib
{
    public class MeterScaleLaw : ILaw
    {
        private readonly MeterDisplayType MeterDisplayType;
        private readonly double MinControlPos;
        private readonly double MaxControlPos;

        public MeterScaleLaw(MeterDisplayType meterDisplayType, double minControlPos, double maxControlPos)
        {
            MeterDisplayType = meterDisplayType;
            MinControlPos = minControlPos;
            MaxControlPos = maxControlPos;
        }

        public double ControlToFunction(double controlPosition)
        {
            // Offsets by MinControlPos and divides by the span, so the two directions agree.
            var r = (controlPosition - MinControlPos) / (MaxControlPos - MinControlPos);
            // For SignalSmall with positions 0 to 100, position 50 gives r = 0.5, and GetDb
            // returns -15 dB, halfway between the -18 and -12 labels.
            return MeterTableScale.GetDb(r, MeterDisplayType);
        }

        public double FunctionToControl(double functionValue)
        {
            var controlFraction = MeterTableScale.GetMeterFill(functionValue, MeterDisplayType);
            return MinControlPos + controlFraction * (MaxControlPos - MinControlPos);
        }

        public bool UseMe(PrepareEventArgs prepareEventArgs)
        {
            // Uses exact double equality, so the travel limits must equal the label values
            // exactly.
            if (prepareEventArgs is RealPrepareEventArgs re)
                return
                    re.TravelMin.Equals(MeterTableScale.MinScaleVal(MeterDisplayType))
                    && re.TravelMax.Equals(MeterTableScale.MaxScaleVal(MeterDisplayType));
            return false;
        }
    }
}
