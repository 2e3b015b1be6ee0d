using System;

namespace PRIRORA.DawControl
{
    public class HuiTimecodeStringGenerator
    {
        #region Fields
        private const byte SysExPayloadOffset = 6;
        private readonly byte[] timecodeData;
        #endregion

        #region Instance Management and Settings
        public HuiTimecodeStringGenerator()
        {
            timecodeData = new byte[NUM_TIMECODE_CHARS];
        }
        #endregion

        #region Public properties

        public Boolean IsBarBeatsMode { get { return barBeatsMode; } }
        #endregion

        #region Private fields
        private const int NUM_TIMECODE_CHARS = 10;
        private const int DATA_BUFFER_SIZE = 10;
        private Boolean barBeatsMode;
        #endregion

        #region Public methods

        public void SetBarBeatsMode(bool isBarBeats) { barBeatsMode = isBarBeats; }

        /// <summary>
        /// Returns the bytes from offset 6 onward. Input of 6 bytes or fewer gives an empty array.
        /// </summary>
        public static byte[] GetHuiSysExDataPayload(byte[] data)
        {
            if (data.Length >= SysExPayloadOffset)
            {
                byte[] result = new byte[data.Length - SysExPayloadOffset];
                Array.Copy(data, SysExPayloadOffset, result, 0, result.Length);
                return result;
            }
            return Array.Empty<byte>();
        }

        public void UpdateTimecodeStringFromSysExData(byte[] sysExData)
        {
            // Payload bytes are stored in reverse order, with the first one landing in
            // timecodeData[9]. Bytes past ten are dropped. On a shorter message, the lower entries
            // keep their earlier values.
            int dataIndex = DATA_BUFFER_SIZE - 1;
            for (int sysExIndex = SysExPayloadOffset; sysExIndex < sysExData.Length; sysExIndex++)
            {
                if (dataIndex >= 0) { timecodeData[dataIndex--] = sysExData[sysExIndex]; }
            }
        }

        public string GetCurrentTimecodeString() { return MakeTimecodeStringFromData(timecodeData, barBeatsMode); }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds the display string right to left from the stored timecode bytes.
        /// Bit 0x10 of a digit byte puts a separator to its right.
        /// </summary>
        private static string MakeTimecodeStringFromData(byte[] data, Boolean isBarBeats)
        {
            char separator = isBarBeats ? '|' : ':';
            char[] timecodeChars = new char[NUM_TIMECODE_CHARS];
            for (int charIndex = 0; charIndex < NUM_TIMECODE_CHARS; charIndex++) { timecodeChars[charIndex] = ' '; }

            int writeIndex = NUM_TIMECODE_CHARS - 1;
            for (int dataIndex = DATA_BUFFER_SIZE - 1; dataIndex >= 0 && writeIndex >= 0; dataIndex--)
            {
                byte value = data[dataIndex];
                // A '0' byte takes two positions, a separator and then a space, so fewer than ten
                // data bytes may be shown.
                if (value == (byte)'0')
                {
                    timecodeChars[writeIndex--] = separator;
                    if (writeIndex >= 0) { timecodeChars[writeIndex--] = ' '; }
                }
                else if (AsciiStringUtils.IsChar(value))
                {
                    timecodeChars[writeIndex--] = Convert.ToChar(value);
                }
                else
                {
                    // For a byte not handled above, bit 0x10 writes a separator first and the
                    // digit to its left. For example, 0x15 gives "5:" in timecode mode.
                    if ((value & 0x10) != 0)
                    {
                        timecodeChars[writeIndex--] = separator;
                        // If the separator took the last slot, the digit is skipped so no write
                        // happens at index -1.
                        if (writeIndex < 0) { break; }
                    }
                    timecodeChars[writeIndex--] = Convert.ToChar((value & 0x0F) + '0');
                }
            }
            return new string(timecodeChars);
        }
        #endregion
    }
}
