/*
 * Reports which slot an input's output reads from. While connected it is FixedRoutes.IO_START_SLOT
 * plus the connected slot index, so index 3 gives IO_START_SLOT + 3; otherwise it falls back to
 * the silence route, which is also its default.
 */
using PRIRORA.AudioEngineLib;
using PRIRORA.DspIO;
using Sev = PRIRORA.Severity;

namespace AudioEngine
{
  internal sealed class IOCoreInput : CoreInput
  {
    internal IOCoreInput(int slotIndex): base(slotIndex)
    {
    }

    public override int OutputSlot
    {
      get
      {
        if (IsConnected)
          return FixedRoutes.IO_START_SLOT + ConnectedSlotIndex;
        else
          return DefaultOutputSlot;
      }
    }

    public override int DefaultOutputSlot
    {
      get
      {
        return FixedRoutes.SILENCE;
      }
    }
  }
}
