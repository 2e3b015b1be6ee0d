/*
 * Wraps one real-valued meter setting as a generic function with a knob assigner shown as a
 * generic meter, console storage and no grouping, using the given initial value, range and
 * legends.
 */
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public class MeterSettingRealGenericFunction : RealGenericFunction
    {
        public MeterSettingRealGenericFunction(string name, int regular, AssignerRegularity regularity, int index, double initVal,
            double min, double max, string[] legends) : base(new RealValueEventArgs(initVal), min,
            max)
        {
            SetFunctions(
                new KnobGenericAssignerFunction(name, regularity, regular, index,
                    DisplayAs.GenericMeter, legends, this, false),
                new ConsoleStorageGenericStorage(this),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// Left empty, so a value change pushes nothing to hardware.
        /// </summary>
        protected override void UpdateHardware()
        {
        }
    }
}
