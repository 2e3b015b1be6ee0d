using System.Collections.Generic;

namespace PRIRORA.DspIO
{
    /// <summary>
    /// Convenience container for a range of DSP I/O found on a device.
    /// </summary>
    public class IndexedIORange
    {
        #region Member Variables

        /// <summary>
        /// Length is stored as requested and is not taken from the arrays the source returns.
        /// </summary>
        private readonly int _length;
        private readonly CoreInput[] _inputs;
        private readonly CoreOutput[] _outputs;

        #endregion

        #region Constructors

        /// <summary>
        /// Ctor.
        /// </summary>
        public IndexedIORange(IHasIndexedIO ioSource, int ioOffset, int length)
        {
            // Inputs and outputs are fetched with the same offset and length, so the element at
            // position i of each array comes from the same index on the device.
            _length = length;
            _inputs = ioSource.GetIndexedInputs(ioOffset, length);
            _outputs = ioSource.GetIndexedOutputs(ioOffset, length);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The total number of I/O indexed by this collection.
        /// </summary>
        public int Length { get { return _length; } }

        /// <summary>
        /// Gets the inputs.
        /// </summary>
        public IEnumerable<CoreInput> Inputs { get { return _inputs; } }

        /// <summary>
        /// Gets the outputs.
        /// </summary>
        public IEnumerable<CoreOutput> Outputs { get { return _outputs; } }

        #endregion

    }
}
