namespace PRIRORA.AudioEngineLib
{
    using System.Diagnostics;
    using System.IO;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Common utility class for accessing update file.
    /// </summary>
    public static class UpdateFileAccess 
    {
        /// <summary>
        /// Builds a full file path from its parts
        /// </summary>
        /// <param name="filePathSuffix">File path relative to executable directory that includes the file extension</param>
        /// <returns>The full file path</returns>
        public static string BuildFilePath(string filePathSuffix)
        {
            // The suffix is appended directly, so it must start with a directory separator.
            PriroraAssert.Assert(filePathSuffix != null, "filePathSuffix is null");

            return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + filePathSuffix;
        }

        /// <summary>
        /// Converts a specified ASCII hex character to its binary value. Letters are expected in lower case.
        /// </summary>
        /// <param name="hex">One hex character</param>
        /// <returns>Binary value</returns>
        private static int GetHexBinaryValue(byte hex)
        {
            //hex is in ASCII
            if (hex >= 'a')
            {
                //lower case letters
                return 10 + (hex - 'a');
            }

            return hex - '0';
        }

        /// <summary>
        /// Converts an array of ASCII hex bytes to an array of the actual binary values the hex represents.
        /// </summary>
        /// <param name="hexBytes">The hex bytes to convert.</param>
        /// <returns>A new array of the converted bytes.</returns>
        private static byte[] ConvertFromHex(byte[] hexBytes)
        {
            PriroraAssert.Assert(hexBytes != null, "hexBytes is null");

            int numHexBytes = hexBytes.Length - 2;
            byte[] convertedBytes = new byte[numHexBytes / 2];
            int convertedBytesIndex = 0;

            //Strip out last 2 characters
            for (int hexBytesIndex = 0; hexBytesIndex <= numHexBytes - 2; )
            {
                byte upperHalf = hexBytes[hexBytesIndex++];
                byte lowerHalf = hexBytes[hexBytesIndex++];
                convertedBytes[convertedBytesIndex++] = (byte)((GetHexBinaryValue(upperHalf) << 4) + GetHexBinaryValue(lowerHalf));
            }

            return convertedBytes;
        }

        /// <summary>
        /// Reads the update file into memory
        /// </summary>
        /// <param name="filePathSuffix">File path relative to executable directory that includes the file extension</param>
        /// <returns>An array containing the update file</returns>
        public static byte[] ReadFileIntoMemory(string filePathSuffix)
        {
            PriroraAssert.Assert(filePathSuffix != null, "filePathSuffix is null");

            return ConvertFromHex(File.ReadAllBytes(BuildFilePath(filePathSuffix)));
        }
    }
}
