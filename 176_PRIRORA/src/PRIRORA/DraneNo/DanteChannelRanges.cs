/*
 * Pairs a transmit and a receive RangeSpecifier; the first constructor argument becomes the
 * transmit range and the second becomes the receive range.
 */
namespace PRIRORA.DraneNo
{
    public class DanteChannelRanges
    {

        private readonly RangeSpecifier txChannels;
        private readonly RangeSpecifier rxChannels;
        public DanteChannelRanges(RangeSpecifier inputs, RangeSpecifier outputs)
        {
            txChannels = inputs;
            rxChannels = outputs;
        }
        /// <summary>
        /// Both ranges are RangeSpecifier.All, so every channel is selected.
        /// </summary>
        public static DanteChannelRanges All = new DanteChannelRanges(RangeSpecifier.All, RangeSpecifier.All);
        public RangeSpecifier TxChannels
        {
            get { return txChannels; }
        }

        public RangeSpecifier RxChannels
        {
            get { return rxChannels; }
        }
    }
}
