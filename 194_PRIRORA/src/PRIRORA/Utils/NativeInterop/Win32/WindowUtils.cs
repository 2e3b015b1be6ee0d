/*
 * Clips a window to a rectangle by creating a GDI region and handing it to SetWindowRgn, returning
 * false if either step fails.
 */
using System;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    public static class WindowUtils
    {
        public static bool SetWindowRegion(IntPtr windowHandle, int left, int top, int right, int bottom)
        {
            IntPtr regionHandle = Gdi32.NativeMethods.CreateRectRgn(left, top, right, bottom);
            if (regionHandle == IntPtr.Zero)
            {
                return false;
            }
            // The region is deleted only when this returns 0. On success the window keeps the
            // region, so it must not be freed here.
            if (User32.SetWindowRgn(windowHandle, regionHandle, true) == 0)
            {
                Gdi32.NativeMethods.DeleteObject(regionHandle);
                return false;
            }
            return true;
        }
    }
}
