/*
 * Treats byte arrays as NUL-terminated ASCII text in which only 0x20–0x7E count as printable.
 * Every scan stops at the first zero byte, so bytes after it are never checked, replaced or
 * decoded.
 */
using System.Text;

namespace PRIRORA.DawControl
{
    public static class AsciiStringUtils
    {
        /// <summary>
        /// Works in place. For example, {0x41, 0x0A, 0x00, 0x0A} becomes {0x41, r, 0x00, 0x0A} with
        /// foundNonChars true.
        /// </summary>
        public static void ReplaceNonChars(byte[] bytes, byte replacementChar, out bool foundNonChars)
        {
            foundNonChars = false;
            int n = bytes.Length;
            for (int i = 0; i < n; i++)
            {
                byte b = bytes[i];
                if (b == 0)
                {
                    break;
                }
                if (!IsChar(b))
                {
                    bytes[i] = replacementChar;
                    foundNonChars = true;
                }
            }
        }


        /// <summary>
        /// An empty array, or one starting with 0, counts as all characters.
        /// </summary>
        public static bool IsChars(byte[] bytes)
        {
            int n = bytes.Length;
            for (int i = 0; i < n; i++)
            {
                byte b = bytes[i];
                if (b == 0)
                {
                    return true;
                }
                if (!IsChar(b))
                {
                    return false;
                }
            }
            return true;
        }


        public static bool IsChar(byte b)
        {
            return b >= 0x20 && b <= 0x7E;
        }


        public static string ByteArrayToString(byte[] bytes)
        {
            int n = bytes.Length;
            int i;
            for (i = 0; i < n; i++)
            {
                if (bytes[i] == 0)
                {
                    break;
                }
            }
            // If no zero byte is found, i equals the length and the whole array is decoded.
            string str = Encoding.ASCII.GetString(bytes, 0, i);
            return str;
        }
    }
}
