using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace PRIRORA.TalbeVik.Cryptography
{
    public static class MD5Helpers
    {
        public static byte[] ComputeHash(byte[] input)
        {
            using (var md5 = MD5.Create())
            {
                return md5.ComputeHash(input);
            }
        }


        /// <summary>
        /// The text is encoded as UTF-8 without a byte-order mark, so the hash covers only the
        /// characters' bytes.
        /// </summary>
        public static string ComputeHash(string input) =>
            ToHexadecimalString(ComputeHash(new UTF8Encoding(false).GetBytes(input)));


        public static string ToHexadecimalString(byte[] input)
        {
            var stringBuilder = new StringBuilder();
            // Each byte becomes two uppercase hex digits, e.g. 0x0A gives "0A", so a 16-byte MD5
            // hash gives 32 characters.
            System.Array.ForEach(input, b => stringBuilder.Append(b.ToString("X2", CultureInfo.InvariantCulture)));
            return stringBuilder.ToString();
        }
    }
}
