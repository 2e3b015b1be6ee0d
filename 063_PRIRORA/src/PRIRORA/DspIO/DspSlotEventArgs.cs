using System;

namespace PRIRORA.DspIO
{
    /// <summary>
    /// Arguments passed in the OutputSlotChanged event of DspSource.
    /// </summary>
    public sealed class DspSlotEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are readonly, so a handler receives the slot values as they stood when the
        /// event was raised, even if the input changes again afterwards.
        /// </summary>
        private readonly int _leg;
        private readonly int _slotNumber;

        /// <summary>
        /// Constructs the new instance.
        /// </summary>
        public DspSlotEventArgs(int leg, int slotNumber)
        {
            _leg = leg;
            _slotNumber = slotNumber;
        }

        /// <summary>
        /// The leg that changed.  Default will denote changes which take
        /// place when the conn is disconnected and the default slot is
        /// exposed instead.
        /// </summary>
        public int Leg { get { return _leg; } }

        /// <summary>
        /// The new slot number.
        /// </summary>
        public int SlotNumber { get { return _slotNumber; } }
    }
}
