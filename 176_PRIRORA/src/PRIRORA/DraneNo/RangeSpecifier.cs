using System.Collections.Generic;
using System.Linq;
namespace PRIRORA.DraneNo
{
    public class RangeSpecifier
    {
        /// <summary>
        /// The number of channels in the range, or null if all remaining channels are to be included.
        /// </summary>
        private readonly uint? count;


        /// <summary>
        /// The offset in the list of channels where the range begins.
        /// </summary>
        private readonly uint startingOffset;
        /// <summary>
        /// Leaves count null and offset zero, which selects every element. Only All uses it.
        /// </summary>
        private RangeSpecifier()
        {

        }
        public RangeSpecifier(uint count, uint startingOffset = 0)
        {
            this.count = count;
            this.startingOffset = startingOffset;
        }
        public static RangeSpecifier All = new RangeSpecifier();

        /// <summary>
        /// The number of channels in the range, or null if all remaining channels.
        /// </summary>
        public uint? Count { get { return count; } }

        /// <summary>
        /// The offset in the list of channels where the range begins.
        /// </summary>
        public uint StartingOffset { get { return startingOffset; } }

        /// <summary>
        /// Selects the range of channels from the specified elements.
        /// </summary>
        /// <typeparam name="T">The type of the elements being selected.</typeparam>
        /// <param name="elements">The elements from which to select the range.</param>
        /// <returns>The elements from the specified range.</returns>
        public IEnumerable<T> SelectRange<T>(IEnumerable<T> elements)
        {
            // Execution is deferred, so nothing is read until the result is enumerated. Offset 2
            // with count 4 over ten elements yields elements 2 to 5, and an offset past the end
            // yields nothing. In an unchecked context, values above int.MaxValue wrap to negative
            // numbers. Skip treats a negative count as zero, and Take returns nothing.
            var result = elements.Skip((int)StartingOffset);
            if (Count.HasValue)
            {
                result = result.Take((int)Count.Value);
            }
            return result;
        }
    }
}
