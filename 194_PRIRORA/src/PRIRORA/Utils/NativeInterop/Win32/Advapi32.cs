/*
 * Declares the advapi32 calls needed to enable a privilege on the current process's token. The
 * usual sequence is to open the token, look up the privilege's LUID by name, and then pass it in a
 * TOKEN_PRIVILEGES to AdjustTokenPrivileges.
 */
using System;
using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    public static class Advapi32
    {
        private const string LibraryName = "advapi32.dll";

        internal static class NativeMethods
        {
            /// <summary>
            /// SetLastError lets callers read the failure code with Marshal.GetLastWin32Error. The
            /// returned token handle belongs to the caller and must be closed.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "OpenProcessToken", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool OpenProcessToken(IntPtr processHandle,
                                                int desiredAccess,
                                                out IntPtr tokenHandle);
            /// <summary>
            /// With CharSet.Unicode and no ExactSpelling, the marshaler binds to the wide-character
            /// export. A null systemName looks the privilege up on the local machine.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "LookupPrivilegeValue", SetLastError = true, CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool LookupPrivilegeValue(string systemName,
                                                  string privilegeName,
                                                  ref ProgramPrivileges.LUID luid);
            /// <summary>
            /// A true result does not prove every privilege was granted, so callers still check the
            /// last error. previousState and returnLength are raw pointers so that IntPtr.Zero can
            /// be passed to skip returning the old state.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "AdjustTokenPrivileges", SetLastError = true, CharSet = CharSet.Unicode)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool AdjustTokenPrivileges(IntPtr tokenHandle,
                                                  [param: MarshalAs(UnmanagedType.Bool)]
                                                  bool disableAllPrivileges,
                                                  [param: MarshalAs(UnmanagedType.Struct)]
                                                  ref ProgramPrivileges.TOKEN_PRIVILEGES newState,
                                                  uint bufferLength,
                                                  IntPtr previousState,
                                                  IntPtr returnLength);
        }
    }
}
