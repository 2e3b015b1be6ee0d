/*
 * Provides a software-only, real-valued brightness control shown as a percentage knob, with no
 * storage and no grouping. The base call fixes the second and third range arguments at 0 and 100,
 * while the scaled range comes from the caller and defaults to 0–100.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Brightness
{
    public class BrightnessFunction : RealGenericFunction
    {
        public BrightnessFunction(string name, AssignerRegularity regularity, int regular, int index,
            RealValueEventArgs initValue, string[] legends = null, double minScaledValue = 0, double maxScaledValue = 100)
                : base(initValue, 0, 100, minScaledValue, maxScaledValue, false)
        {
            // A null legends argument falls back to the single "Brt" legend, so callers can omit
            // legends entirely.
            SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index,
                            DisplayAs.DisplayBrightness,
                            legends ?? s_defaultLegends, this, false,
                            ScaleType.LowerBounded, double.NaN, double.NaN, 1.0, DisplayUnits.Percentage, KnobGenericAssignerFunction.LinkBehaviour.UpdateWhileDragging, false, false),
                    new NoGenericStorage(this),
                    new NoGenericGrouping(this));
        }

        private static readonly string[] s_defaultLegends = { "Brt" };

        protected override void UpdateHardware()
        {
            // this is a software-only function, there is no hardware to keep updated
        }
    }
}
