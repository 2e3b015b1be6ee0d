/*
 * Real-valued generic function bounded by min and max. It exposes itself as a rotary-encoder knob
 * with the given legends, keeps its value in console storage and belongs to no group.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;

namespace PRIRORA.GUICommon
{
    public class PressHoldDurationRealGenericFunction : RealGenericFunction
    {
		public PressHoldDurationRealGenericFunction(string name, int regular, AssignerRegularity regularity, int index, double initVal, double min, double max, string[] legends) :
			base(new RealValueEventArgs(initVal), min, max)
        {
            // Rotary Encoder function
            SetFunctions(new KnobGenericAssignerFunction(name, regularity, regular, index,
											  DisplayAs.EncoderSlot,
											  legends,
											  this),
											  new ConsoleStorageGenericStorage(this),
											  new NoGenericGrouping(this));
        }

		/// <summary>
		/// Left empty, so a value change drives no hardware.
		/// </summary>
		protected override void UpdateHardware()
		{
            // Software control
        }
    }
}
