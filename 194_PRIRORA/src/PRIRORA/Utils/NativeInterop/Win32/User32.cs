using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    public static class User32
    {
        private const string LibraryName = "user32.dll";

        public enum SystemMetrics
        {
            SM_SHUTTINGDOWN = 0x2000
        }

        public enum ShowWindowCommand
        {
            Hide = 0,
            Show = 5,
            Restore = 9
        }

        [DllImport(LibraryName)]
        public static extern uint GetDoubleClickTime();

        [DllImport(LibraryName)]
        public static extern int GetSystemMetrics(SystemMetrics index);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr windowHandle);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr windowHandle);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr windowHandle);

        /// <returns>Zero when it fails.</returns>
        [DllImport(LibraryName)]
        public static extern int SetWindowRgn(IntPtr windowHandle, IntPtr regionHandle, [MarshalAs(UnmanagedType.Bool)] bool redraw);

        [DllImport(LibraryName)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr windowHandle, ShowWindowCommand command);
    }
}
