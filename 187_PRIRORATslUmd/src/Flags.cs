using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.TslUmd
{
    /// <summary>
    /// The one-byte packet flags word, held as eight bits with bit 0 as the least significant bit
    /// of the byte.
    /// </summary>
    internal class Flags
    {
        private readonly BitArray m_bits = new BitArray(8);

        internal Flags(bool usingUtf16, bool afterScreenIsScreenControlData, bool[] reserved)
        {
            // The caller must pass exactly six reserved bits, because indices 2 to 7 are filled
            // from them.
            PriroraAssert.Assert(reserved.Length == 6); //constructed by code so ensure always right!
            // FROM NAB Specification
            // Bit 8, Reserved
            // Bit 7, Reserved
            // Bit 6, Reserved
            // Bit 5, Reserved
            // Bit 4, Reserved
            // Bit 3, Reserved
            // Bit 2, Screen Control data present after Screen if set else display message data present
            // Bit 1, UTF-16 string encoding if set, else ASCII
            m_bits[0] = usingUtf16;
            m_bits[1] = afterScreenIsScreenControlData;
            m_bits[2] = reserved[0];
            m_bits[3] = reserved[1];
            m_bits[4] = reserved[2];
            m_bits[5] = reserved[3];
            m_bits[6] = reserved[4];
            m_bits[7] = reserved[5];
        }

        internal bool UsingUtf16 => m_bits[0];

        internal bool AfterScreenIsScreenControlData => m_bits[1];

        internal bool GetReservedBit(UInt16 index)
        {
            PriroraAssert.Assert(index < 6);

            // Reserved bit n is stored at position n + 2, after the UTF-16 and screen control
            // bits.
            return m_bits[index + 2];
        }

        internal byte ToByte()
        {
            var bytes = new byte[1];

            // One byte holds all eight bits, so the whole flags word fits in bytes[0].
            m_bits.CopyTo(bytes, 0);

            return bytes[0];
        }

        public override string ToString()
        {
            var sb = new StringBuilder("--- FLAGS ---\n");

            sb.AppendLine(string.Format("UsingUtf16: {0}", UsingUtf16));
            sb.AppendLine(string.Format("AfterScreenIsScreenControlData: {0}", AfterScreenIsScreenControlData));

            for (UInt16 i = 0; i < 6; ++i)
            {
                string txt = GetReservedBit(i) ? "true" : "false";
                // Printed one-based, so reserved bit 0 is shown as "Reserved bit 1".
                sb.AppendLine(string.Format("Reserved bit {0}: {1}", i + 1, txt));
            }

            return sb.ToString();
        }
    }
}
