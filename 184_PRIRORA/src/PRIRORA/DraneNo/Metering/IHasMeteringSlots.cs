using System.Collections.Generic;

namespace PRIRORA.DraneNo.Metering
{
    /// <summary>
    /// Objects implementing this interface can associate themselves with meter slots for signal overload detection.
    /// </summary>
    public interface IHasMeteringSlots
    {
        /// <summary>
        /// The number of meter slots to be associated with the implementing object.
        /// </summary>
        uint SlotCount { get; }

        /// <summary>
        /// The meter slot numbers associated with the implementing object.
        /// </summary>
        IEnumerable<uint> Slots { get; }
    }
}
