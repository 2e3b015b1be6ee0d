/*
 * Converts between Timecode values and the SyncCard's four-byte packed-decimal form, two decimal
 * digits per byte.
 */
namespace PRIRORA.SyncCard
{
    using System.Globalization;
    using NetworkTypes.TimecodeLib;
    using UtilsLib;

    /// <summary>
    /// Convert between different Timecode representations.
    /// </summary>
    public static class TimecodeConvert
    {
        public static Timecode SyncCardDataToTimecode(CFrameRate frameRate, byte[] data)
        {
            PriroraAssert.Assert(frameRate != null);
            PriroraAssert.Assert(data.Length >= 4);
            return new Timecode( frameRate,
                                 FromBcd(data[0]),
                                 FromBcd(data[1]),
                                 FromBcd(data[2]),
                                 FromBcd(data[3]) );
        }

        private static byte FromBcd(byte value)
        {
            // Formats the byte as hex and parses those digits as decimal, so 0x59 gives "59" and
            // then 59; a nibble above 9, such as 0x5A, cannot parse and throws.
            return System.Convert.ToByte(value.ToString("X", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public static byte[] TimecodeToSyncCardData(TimeFromTimecode time)
        {
            PriroraAssert.Assert(time != null);
            // Bytes go out in hours, minutes, seconds, frames order.
            return
                new []
                {
                    ToBcd( time.Hours ),
                    ToBcd( time.Minutes ),
                    ToBcd( time.Seconds ),
                    ToBcd( time.Frames )
                };
        }
        private static byte ToBcd(byte value)
        {
            // The reverse step reads decimal digits as hex, so 59 becomes 0x59; values above 99
            // overflow a byte and throw.
            return System.Convert.ToByte(value.ToString(CultureInfo.InvariantCulture), 16);
        }
    }
}
