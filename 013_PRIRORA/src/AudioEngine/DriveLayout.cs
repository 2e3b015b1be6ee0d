/*
 * Resolves which output slot this input feeds: connected inputs map into the fixed I/O slot range,
 * and unconnected ones fall back to the silence route.
 */
using PRIRORA.AudioEngineLib;
using PRIRORA.DspIO;
using PRIRORA.Severity;

namespace AudioEngine
{
    sealed class DriveLayout : CoreInput
    {
        internal DriveLayout(int instanceId) : base(instanceId) { }

        public override int OutputSlot
        {
            get
            { 
                if (base.IsConnected)
                {
                    // Slot index 0 lands on IO_START_SLOT itself, and index 1 on the next slot.
                    return FixedRoutes.IO_START_SLOT + base.ConnectedSlotIndex;
                }
                else
                {
                    return DefaultOutputSlot;
                }
            }
        }
        public override int DefaultOutputSlot => FixedRoutes.SILENCE;
    }
}
