using System.Runtime.InteropServices;

namespace PRIRORA.Utils.NativeInterop.Win32
{
    /// <summary>
    ///     The Win32 structures that Advapi32's privilege calls take.
    /// </summary>
    public static class ProgramPrivileges
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TOKEN_PRIVILEGES
        {
            public uint PrivilegeCount;
            public LUID Luid;
            public uint Attributes;
        }
    }
}
