// http://www.codeproject.com/Articles/36747/Quick-and-Dirty-HexDump-of-a-Byte-Array
using System;
using System.Text;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Provides extensions to create Hxadecimal dump strings.
    /// </summary>
    public static class HexDump
    {
        /// <summary>
        ///     Creates a hexadecimal dump from an array of bytes.
        /// </summary>
        /// <param name="bytes">Source byte array.</param>
        /// <param name="bytesPerLine">How many bytes per line to display. [1-n] but usually 16.</param>
        /// <param name="dumpLenth">How much of the byte array to dump [1-n] optional.</param>
        /// <returns>The hexadecimal dump.</returns>
        public static string Dump(byte[] bytes, int bytesPerLine = 16, int? dumpLenth = null)
        {
            if (bytes == null) return "<null>";
            int bytesLength = bytes.Length;

            // A requested length beyond the array is clamped; zero or a negative length gives an
            // empty string.
            if (dumpLenth != null)
            {
                bytesLength = (int) dumpLenth;
                if (bytesLength > bytes.Length) bytesLength = bytes.Length;
            }

            char[] hexChars = "0123456789ABCDEF".ToCharArray();

            int firstHexColumn =
                11; // 8 characters for the address + 3 extra spaces and a pipe to separate the address from the values

            // With 16 bytes per line: 11 + 48 + 1 + 2 = 62, the column where the character block
            // starts.
            int firstCharColumn = firstHexColumn +
                                  bytesPerLine * 3 + // - 2 digit for the hexadecimal value and 1 space
                                  (bytesPerLine - 1) / 8 + // - 1 extra space every 8 characters from the 9th
                                  2; // - 2 extra in-betweenfor the char block

            // With 16 bytes per line and a two-character newline: 62 + 16 + 2 = 80 characters per
            // row.
            int lineLength = firstCharColumn
                             + bytesPerLine // - characters to show the ascii value
                             + Environment.NewLine.Length; // Carriage return and line feed (should normally be 2)

            // One line buffer is reused for every row; each row rewrites all its cells, and a
            // short last row blanks its unused ones.
            char[] line =
                (new string(' ', lineLength - 2) + Environment.NewLine)
                    .ToCharArray(); // - Make line and set extra characters for line feed

            // Capacity is the row count rounded up times the row length, e.g. 20 bytes at 16 per
            // line is 2 rows.
            var result = new StringBuilder((bytesLength + bytesPerLine - 1) / bytesPerLine * lineLength);

            for (int dumpLineOffset = 0; dumpLineOffset < bytesLength; dumpLineOffset += bytesPerLine)
            {
                // fill hexadecimal address value
                line[0] = hexChars[(dumpLineOffset >> 28) & 0xF];
                line[1] = hexChars[(dumpLineOffset >> 24) & 0xF];
                line[2] = hexChars[(dumpLineOffset >> 20) & 0xF];
                line[3] = hexChars[(dumpLineOffset >> 16) & 0xF];
                line[4] = hexChars[(dumpLineOffset >> 12) & 0xF];
                line[5] = hexChars[(dumpLineOffset >> 8) & 0xF];
                line[6] = hexChars[(dumpLineOffset >> 4) & 0xF];
                line[7] = hexChars[(dumpLineOffset >> 0) & 0xF];

                int hexColumn = firstHexColumn;
                int charColumn = firstCharColumn;

                for (int dumpIndex = 0; dumpIndex < bytesPerLine; dumpIndex++)
                {
                    // An extra space after every 8 bytes splits the hex block into groups of 8.
                    if (dumpIndex > 0 && (dumpIndex & 7) == 0) hexColumn++;

                    if (dumpLineOffset + dumpIndex >= bytesLength)
                    {
                        line[hexColumn] = ' ';
                        line[hexColumn + 1] = ' ';
                        line[charColumn] = ' ';
                    }
                    else
                    {
                        byte b = bytes[dumpLineOffset + dumpIndex];
                        line[hexColumn] = hexChars[(b >> 4) & 0xF];
                        line[hexColumn + 1] = hexChars[b & 0xF];
                        // Control bytes below 32 are shown as a placeholder character; other bytes
                        // appear as the char with the same code.
                        line[charColumn] = (char) (b < 32 ? 183 : b);
                    }

                    hexColumn += 3;
                    charColumn++;
                }

                result.Append(line);
            }

            return result.ToString();
        }

        /// <summary>
        /// Each uint contributes 4 bytes in the machine's byte order; bytesPerLine and dumpLenth
        /// count bytes, not uints.
        /// </summary>
        public static string Dump(uint[] ints, int bytesPerLine = 16, int? dumpLenth = null)
        {
            var bytes = new byte[ints.Length * 4];
            Buffer.BlockCopy(ints, 0, bytes, 0, bytes.Length);
            return Dump(bytes, bytesPerLine, dumpLenth);
        }

        /// <summary>
        ///     Returns if an array contains all zeros.
        /// </summary>
        /// <param name="ints">Array to check for emptiness.</param>
        /// <returns>Array full of zeros.</returns>
        public static bool IsEmpty(uint[] ints)
        {
            // An empty array counts as all zeros.
            foreach (uint i in ints)
                if (i != 0)
                    return false;

            return true;
        }
    }
}
