/*
 * Packs one display's tally states, brightness and control-data flag into the two-byte display
 * control word that MessageWriter.BuildDisplayMessage places between a display's index and its
 * text length.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PRIRORA.TslUmd
{
    internal struct DisplayControlFlags
    {
        private readonly TallyState m_rhTallyLampState;
        private readonly TallyState m_textTallyState;
        private readonly TallyState m_lhTallyLampState;
        private readonly byte m_brightness;
        private readonly bool m_usingControlData;

        internal DisplayControlFlags(TallyState rhTallyLampState, TallyState textTallyState, TallyState lhTallyLampState, byte brightness, bool usingControlData)
        {
            m_rhTallyLampState = rhTallyLampState;
            m_textTallyState = textTallyState;
            m_lhTallyLampState = lhTallyLampState;
            m_brightness = brightness;
            m_usingControlData = usingControlData;
        }

        /// <summary>
        /// Each value is spread into its own BitArray, and only the two lowest bits of each tally
        /// state and of the brightness are copied across. Bits 8 to 14 are cleared, and bit 15
        /// carries the control-data flag. CopyTo puts bits 0 to 7 into result[0] and bits 8 to 15
        /// into result[1], so the word comes out low byte first. For example, a right-hand state of
        /// value 1, brightness 3 and the flag set give result[0] = 0xC1 and result[1] = 0x80.
        /// </summary>
        internal byte[] ToBytes()
        {
            var rhStateArr = new BitArray(new[] { (byte)m_rhTallyLampState });
            var textStateArr = new BitArray(new[] { (byte)m_textTallyState });
            var lhStateArr = new BitArray(new[] { (byte)m_lhTallyLampState });
            var brightnessArr = new BitArray(new[] { m_brightness });
            // A one-element bool array, so bit 0 of this BitArray is the flag itself.
            var usingControlDataArr = new BitArray(new[] { m_usingControlData });

            var bitArr = new BitArray(16)
            {
                [0] = rhStateArr[0],
                [1] = rhStateArr[1],
                [2] = textStateArr[0],
                [3] = textStateArr[1],
                [4] = lhStateArr[0],
                [5] = lhStateArr[1],
                [6] = brightnessArr[0],
                [7] = brightnessArr[1],
                [8] = false,
                [9] = false,
                [10] = false,
                [11] = false,
                [12] = false,
                [13] = false,
                [14] = false,
                [15] = usingControlDataArr[0]
            };

            var result = new byte[2];
            bitArr.CopyTo(result, 0);

            return result;
        }
    }
}
