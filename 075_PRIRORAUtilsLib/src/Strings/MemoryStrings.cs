// 075_PRIRORAUtilsLib/src/Strings/MemoryStrings.cs
using System;
using System.Globalization;

namespace PRIRORA.UtilsLib.Strings
{
    /// <summary>Memory sizes as text for traces and console output.</summary>
    public static class MemoryStrings
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>A byte count in the largest 1024-based unit that keeps it at or above 1, e.g. "1.5 MB".</summary>
        public static string GetSizeReadable(long bytes)
        {
            double value = bytes;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < Units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString(unit == 0 ? "0" : "0.##", CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}
