using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    /// <summary>
    ///     The Win32 SYSTEMTIME structure: a date and time as eight 16-bit fields, in this order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SYSTEMTIME
    {
        public ushort wYear;
        public ushort wMonth;
        public ushort wDayOfWeek;
        public ushort wDay;
        public ushort wHour;
        public ushort wMinute;
        public ushort wSecond;
        public ushort wMilliseconds;
    }
}
