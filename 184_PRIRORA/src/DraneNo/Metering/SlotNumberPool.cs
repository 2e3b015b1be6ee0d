using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DraneNo.Metering
{
    /// <summary>
    /// Keeps two tables in step: slot number to owning range, and range to its slot numbers. A
    /// number belongs to at most one range at a time.
    /// </summary>
    internal sealed class SlotNumberPool
    {
        // Provides concurrent access to slot number tables.
        private readonly ReaderWriterLockSlim tableLock = new ReaderWriterLockSlim();

        // Keeps track of slot numbers already handed out to slot ranges
        private readonly Dictionary<int, PRIRORA.DraneNo.Metering.SlotRange> slotOwners =
            new Dictionary<int, PRIRORA.DraneNo.Metering.SlotRange>();

        private readonly Dictionary<PRIRORA.DraneNo.Metering.SlotRange, int[]> rangeSlots =
            new Dictionary<PRIRORA.DraneNo.Metering.SlotRange, int[]>();

        /// <summary>
        /// Populate and associate a set of available meter slots with a slot range
        /// </summary>
        /// <param name="range">A range of meter slot IDs to populate</param>
        /// <returns></returns>
        public bool Reserve(PRIRORA.DraneNo.Metering.SlotRange range)
        {
            uint count = range.Count;

            // A Count above int.MaxValue wraps negative in this cast, and the array allocation
            // then throws.
            var numbers = new int[(int)count];

            // The start number is read before the lock is taken, and every range scans upward from
            // it.
            int slotNumber = SlotNumberExtensions.FirstValidSlot();

            this.tableLock.EnterWriteLock();
            try
            {
                for (int index = 0; index < count; index++)
                {
                    // Skips numbers already owned by any range, so reserved numbers are never
                    // handed out twice.
                    while (this.slotOwners.ContainsKey(slotNumber))
                    {
                        slotNumber++;

                        // When the next candidate number fails this check, the method returns
                        // false. Numbers claimed earlier in the loop are given back, while
                        // rangeSlots and range.Numbers are left unchanged.
                        if (!SlotNumberExtensions.IsValidSlot(slotNumber))
                        {
                            for (int claimed = 0; claimed < index; claimed++)
                            {
                                this.slotOwners.Remove(numbers[claimed]);
                            }
                            return false;
                        }
                    }

                    numbers[index] = slotNumber;
                    this.slotOwners[slotNumber] = range;
                }

                // Both tables are only written while the write lock is held, so readers never see
                // them half updated.
                this.rangeSlots[range] = numbers;
                range.Numbers = numbers;
            }
            finally
            {
                this.tableLock.ExitWriteLock();
            }

            return true;
        }

        /// <summary>
        /// Remove all slots in a slot range
        /// </summary>
        /// <param name="range">slot range to clear</param>
        /// <returns></returns>
        public bool Release(PRIRORA.DraneNo.Metering.SlotRange range)
        {
            this.tableLock.EnterWriteLock();
            try
            {
                // A range that was never reserved, was already released, or was cleared by Reset
                // returns false and leaves everything unchanged.
                if (!this.rangeSlots.TryGetValue(range, out var numbers))
                {
                    return false;
                }

                foreach (var number in numbers)
                {
                    this.slotOwners.Remove(number);
                }
                this.rangeSlots.Remove(range);

                // The range's setter pads the empty sequence with zeros up to Count, and zeros are
                // skipped when meters are updated.
                range.Numbers = Enumerable.Empty<int>();
            }
            finally
            {
                this.tableLock.ExitWriteLock();
            }

            return true;
        }

        /// <summary>
        /// Clear all slot reservations
        /// </summary>
        public void Reset()
        {
            tableLock.EnterWriteLock();
            try
            {
                slotOwners.Clear();
                rangeSlots.Clear();
            }
            finally
            {
                tableLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Gets the slot numbers contained within the range.
        /// </summary>
        /// <param name="range">slot range to which the slots belong</param>
        /// <returns></returns>
        public int[] GetSlotNumbers(PRIRORA.DraneNo.Metering.SlotRange range)
        {
            this.tableLock.EnterReadLock();
            try
            {
                // Returns the stored array itself, not a copy. An unknown range gives null.
                return rangeSlots.TryGetValue(range, out var numbers)
                     ? numbers
                      : null;
            }
            finally
            {
                this.tableLock.ExitReadLock();
            }
        }
    }


}
