/*
 * Declares the two gdi32 calls used to build rectangular window regions. CreateRectRgn returns a
 * region handle, or IntPtr.Zero on failure, and DeleteObject frees a GDI handle.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    public static class Gdi32
    {
        private const string LibraryName = "gdi32.dll";

        internal static class NativeMethods
        {
            [DllImport(LibraryName, EntryPoint = "CreateRectRgn", ExactSpelling = true)]
            public static extern IntPtr CreateRectRgn(int left,
                                                       int top,
                                                       int right,
                                                       int bottom);
            /// <summary>
            /// Call this only on a region that no window has taken ownership of.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "DeleteObject", ExactSpelling = true)]
            public static extern bool DeleteObject([In] IntPtr objectHandle);
        }
    }
}
