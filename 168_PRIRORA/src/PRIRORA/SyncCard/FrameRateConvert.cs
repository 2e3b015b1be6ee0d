/*
 * Maps the frame-rate code in the upper nibble of a Status-3 byte to a CFrameRate with a
 * drop-frame flag; OncePerFrameDataEventArgs uses it before converting timecode.
 */
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.SyncCard
{
    public static class FrameRateConvert
    {
        /// <summary>
        /// Each test compares the whole upper nibble with one code (see Status3Bits.IsBitSet), so
        /// at most one branch matches and the order does not change the result. Example: status
        /// byte 0x46 has upper nibble 0x40, matching FrameRate30Df, which gives 30 with drop frame;
        /// 0x06 gives 25 without drop frame. Nibbles 0x60 and above match no code and yield
        /// CFrameRate.DefaultFrameRate.
        /// </summary>
        public static CFrameRate FrameRateFromStatusBits(Status3Bits bits)
        {
            int frameRate;
            bool dropFrame;
            if (bits.IsBitSet(Status3Bits.EStatus3Bits.FrameRate25Ndf))
            {
                frameRate = 25;
                dropFrame = false;
            }
            else if (bits.IsBitSet(Status3Bits.EStatus3Bits.FrameRate30Ndf))
            {
                frameRate = 30;
                dropFrame = false;
            }
            else if (bits.IsBitSet(Status3Bits.EStatus3Bits.FrameRate24Ndf))
            {
                frameRate = 24;
                dropFrame = false;
            }
            else if (bits.IsBitSet(Status3Bits.EStatus3Bits.FrameRate25Df))
            {
                frameRate = 25;
                dropFrame = true;
            }
            else if (bits.IsBitSet(Status3Bits.EStatus3Bits.FrameRate30Df))
            {
                frameRate = 30;
                dropFrame = true;
            }
            else if (bits.IsBitSet(Status3Bits.EStatus3Bits.FrameRate24Df))
            {
                frameRate = 24;
                dropFrame = true;
            }
            else
            {
                return CFrameRate.DefaultFrameRate;
            }
            return new CFrameRate(frameRate, dropFrame);
        }
    }
}
