using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    /// <summary>
    /// The counters of kernel32. The performance counter calls return 0 on success, else the
    /// Win32 error code.
    /// </summary>
    public static class Kernel32
    {
        private const string LibraryName = "kernel32.dll";

        /// <summary>Milliseconds since the system started; wraps after about 49.7 days.</summary>
        [DllImport(LibraryName, EntryPoint = "GetTickCount")]
        public static extern uint GetTickCount();

        public static int QueryPerformanceCounter(out long count)
        {
            return NativeMethods.QueryPerformanceCounter(out count) ? 0 : Marshal.GetLastWin32Error();
        }

        public static int QueryPerformanceFrequency(out long frequency)
        {
            return NativeMethods.QueryPerformanceFrequency(out frequency) ? 0 : Marshal.GetLastWin32Error();
        }

        /// <summary>
        /// Sets the machine's clock to a local time (the front panel's time synchroniser, 088, and the audio server's
        /// system time manager, 207). 0 on success, else the Win32 error code (1314 when the process lacks the right to
        /// change the system time).
        /// </summary>
        public static int SetLocalTime(ref SYSTEMTIME localTime)
        {
            return NativeMethods.SetLocalTime(ref localTime) ? 0 : Marshal.GetLastWin32Error();
        }

        internal static class NativeMethods
        {
            [DllImport(LibraryName, EntryPoint = "QueryPerformanceCounter", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool QueryPerformanceCounter(out long count);

            [DllImport(LibraryName, EntryPoint = "QueryPerformanceFrequency", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool QueryPerformanceFrequency(out long frequency);

            [DllImport(LibraryName, EntryPoint = "SetLocalTime", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool SetLocalTime([In] ref SYSTEMTIME localTime);
        }
    }
}
