using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik.IO
{
    public static class AesAudioHelpers
    {
        /// <summary>
        /// An enumeration delineating between left and right channels
        /// in an aes pair.
        /// </summary>
        public enum AesChannel
        {
            None = 0,
            Left = 1,
            Right = 2
        }

        /// <summary>
        /// Representation of the two ports within an AES Pair.
        /// 
        /// Typically 1 for the "left" port, 2 for the "right" port.
        /// </summary>
        public static IEnumerable<ushort> NumbersInPair => Enumerable.Range(1, 2).Select(p => (ushort)p);

        /// <summary>
        /// Given an input domain index and a nubmer in pair, compute
        /// the appropriate one based mono channels for those inputs.
        /// </summary>
        /// <param name="ioDomainIndex"></param>
        /// <param name="componentIndex"></param>
        /// <returns></returns>
        public static ushort GetMonoChannelNumber(ushort ioDomainIndex, ushort componentIndex)
        {
            // Pair n, one-based, holds mono channels 2n-1 and 2n. Example: pair 3, component 2
            // gives channel 6. A pair index of 0 wraps in the ushort cast.
            return (ushort)(((ioDomainIndex - 1) * 2) + componentIndex);
        }

        /// <summary>
        /// Given a one based aes pair number, convert it to an X/X+1 name
        /// representation.
        /// </summary>
        /// <param name="pairNumber"></param>
        /// <returns></returns>
        public static string ConvertPairNumberToName(uint pairNumber)
        {
            PriroraAssert.Assert(pairNumber != 0);

            // Pair 1 gives "1/2" and pair 3 gives "5/6".
            uint zeroBasedChannel = (pairNumber - 1)*2;
            return $"{zeroBasedChannel + 1}/{zeroBasedChannel + 2}";
        }

        /// <summary>
        /// Given a number in pair, convert it to "Left", "Right"
        /// </summary>
        /// <param name="numberInPair"></param>
        /// <returns></returns>
        public static string ConvertNumberInPairToName(ushort numberInPair)
        {
            switch (numberInPair)
            {
                case 1:
                    return "L";
                case 2:
                    return "R";
            }
            throw new System.ArgumentOutOfRangeException(nameof(numberInPair));
        }

        /// <summary>
        /// Given 1 based channel number, computes if it is the left or
        /// Right channel in an AES Pair.
        /// </summary>
        /// <param name="channelNumber"></param>
        /// <returns></returns>
        public static AesChannel GetAesChannelByParity(int channelNumber)
        {
            // In C#, the remainder takes the sign of the dividend. Negative odd numbers give -1
            // and fall to None.
            int remainder = channelNumber % 2;
            switch (remainder)
            {
                case 0:
                    return AesChannel.Right;
                case 1:
                    return AesChannel.Left;
            }
            return AesChannel.None;
        }


        public static string GetAesChannelLabel(AesChannel aesChannel)
        {
            PriroraAssert.Assert(aesChannel != AesChannel.None);
            switch (aesChannel)
            {
                case AesChannel.Left:
                    return "Left";
                case AesChannel.Right:
                    return "Right";
            }
            return string.Empty;
        }

        public static string GetAesChannelShortLabel(AesChannel aesChannel)
        {
            PriroraAssert.Assert(aesChannel != AesChannel.None);
            switch (aesChannel)
            {
                case AesChannel.Left:
                    return "L";
                case AesChannel.Right:
                    return "R";
            }
            return string.Empty;
        }
    }
}
