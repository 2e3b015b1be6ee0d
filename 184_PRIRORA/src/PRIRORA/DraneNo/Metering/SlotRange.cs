using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIRORA.DraneNo.Metering
{
    /// <summary>
    /// Represents a range of meter slot reservations.
    /// </summary>
    public sealed class SlotRange
    {
        /// <summary>
        /// Fixed at construction, and the upper bound on how many numbers Numbers may hold.
        /// </summary>
        private readonly uint count;

        private IEnumerable<int> numbers;

        private EventHandler numbersChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="SlotRange"/> class with the given count.
        /// </summary>
        /// <param name="count">number of slots to reserve</param>
        public SlotRange(uint count)
        {
            this.count = count;
            // Starts as Count zeros. Zero marks a slot with no number.
            Numbers = Enumerable.Repeat(0, (int)this.count);
        }

        /// <summary>
        /// Gets the number of meter slots contained within the range.
        /// </summary>
        public uint Count => count;

        /// <summary>
        /// Gets and sets the meter slot slot numbers reserved for this instance.
        /// </summary>
        /// <exception cref="ArgumentException">If the number of slots exceed the requested Count.</exception>
        public IEnumerable<int> Numbers
        {
            get => numbers;

            internal set
            {
                var values = value.ToArray();
                // Fewer values than Count are allowed, and more values throw.
                if (values.Length > Count)
                {
                    throw new ArgumentException(
                        "Too many meter slot numbers provided");
                }

                // Pads with zeros so Numbers always yields exactly Count items. For example, Count
                // 4 and values {7, 8} give {7, 8, 0, 0}.
                this.numbers = values.Length == Count
                    ? values
                    : values.Concat(Enumerable.Repeat(0, (int)(Count - values.Length)));
                // Raised on every set, even when the values are unchanged.
                OnNumbersChanged();
            }
        }

        /// <summary>
        /// Indicates the <see cref="Numbers"/> of this instance has been changed.
        /// </summary>
        public event EventHandler NumbersChanged
        {
            add
            {
                // This is a lock-free add. It retries the combine until no other thread has
                // changed the field between the read and the swap.
                EventHandler current = this.numbersChanged;
                EventHandler previous;

                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)System.Delegate.Combine((Delegate)previous, value);
                    current = System.Threading.Interlocked.CompareExchange(
                        ref this.numbersChanged,
                        combined,
                        previous);
                }

                while (current != previous);
            }

            remove
            {
                // Uses the same compare-and-swap retry as add, so a handler being added at the
                // same moment is never lost.
                var current = this.numbersChanged;
                EventHandler previous;

                do
                {
                    previous = current;
                    var remaining = (EventHandler)Delegate.Remove((Delegate)previous, value);
                    current = Interlocked.CompareExchange(
                        ref numbersChanged,
                        remaining,
                        previous);
                }

                while (current != previous);
            }
        }

        private void OnNumbersChanged()
        {
            // Copies the field to a local so that a handler removed on another thread cannot cause
            // a null reference between the check and the call.
            var handler = this.numbersChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
