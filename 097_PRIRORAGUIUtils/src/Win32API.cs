/*
 * Changes the system time zone through the kernel32 SetDynamicTimeZoneInformation call. Callers
 * first fill RegistryTimeZoneInformation from a 44-byte block of biases and transition dates.
 * Next, DynamicTimeZoneInformation.SetTimeZoneInfo copies those values into the marshalled struct,
 * together with the names. Finally, UpdateSystemTimeZone passes that struct by reference and turns
 * any Win32 error code into a message.
 */
using System;
using System.Runtime.InteropServices;
using PRIRORA.Utils.NativeInterop.Win32;

namespace PRIRORA.GUIUtils
{
    public class Win32API
    {
        public static bool UpdateSystemTimeZone(ref DynamicTimeZoneInformation lpTimeZoneInformation, out string errorMessage)
        {
            // The message stays empty when the call succeeds.
            errorMessage = string.Empty;

            if (false == SetDynamicTimeZoneInformation(ref lpTimeZoneInformation))
            {
                // Read the error immediately after the native call, because later interop calls
                // can overwrite the stored code.
                int error = Marshal.GetLastWin32Error();
                // For example, error 5 yields "Unable to update the time zone. 5".
                errorMessage = string.Format("Unable to update the time zone. {0}", error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// SetLastError = true is what lets Marshal.GetLastWin32Error return the code set by this
        /// call.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDynamicTimeZoneInformation([In] ref DynamicTimeZoneInformation lpTimeZoneInformation);

        /// <summary>
        /// Each ByValTStr field marshals as an inline fixed-length character buffer of 32, 32 or
        /// 128 characters, including the terminator. Longer strings are truncated when marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DynamicTimeZoneInformation
        {
            public int Bias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string StandardName;
            public SYSTEMTIME StandardDate;
            public int StandardBias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DaylightName;
            public SYSTEMTIME DaylightDate;
            public int DaylightBias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string TimeZoneKeyName;
            /// <summary>
            /// Marshalled as one byte rather than as a four-byte BOOL.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool DynamicDaylightTimeDisabled;

            /// <summary>
            /// Biases and dates come from the parsed block, and names come from the caller. Dynamic
            /// daylight time is always left enabled.
            /// </summary>
            public void SetTimeZoneInfo(String daylightName, String standardName, String tzKeyName, RegistryTimeZoneInformation registryTimeZone)
            {
                this.Bias = registryTimeZone.Bias;
                this.DaylightBias = registryTimeZone.DaylightBias;
                this.StandardBias = registryTimeZone.StandardBias;
                this.DaylightDate = registryTimeZone.DaylightDate;
                this.StandardDate = registryTimeZone.StandardDate;
                this.DaylightName = daylightName;
                this.StandardName = standardName;
                this.TimeZoneKeyName = tzKeyName;
                this.DynamicDaylightTimeDisabled = false;
            }
        }

        public struct RegistryTimeZoneInformation
        {
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Bias;
            [MarshalAs(UnmanagedType.I4)]
            public Int32 StandardBias;
            [MarshalAs(UnmanagedType.I4)]
            public Int32 DaylightBias;
            public SYSTEMTIME StandardDate;
            public SYSTEMTIME DaylightDate;

            /// <summary>
            /// Returns false and leaves every field unchanged for null input or any length other
            /// than 44. Three Int32 values (offsets 0–11) are followed by two SYSTEMTIMEs of eight
            /// UInt16 values each, at offsets 12 and 28. That gives 12 + 16 + 16 = 44 bytes, read
            /// in platform byte order.
            /// </summary>
            public bool SetTimeZoneInfo(byte[] registryBytes)
            {
                if (null == registryBytes || registryBytes.Length != 44)
                {
                    return false;
                }

                Bias = BitConverter.ToInt32(registryBytes, 0);
                StandardBias = BitConverter.ToInt32(registryBytes, 4);
                DaylightBias = BitConverter.ToInt32(registryBytes, 8);
                StandardDate.wYear = BitConverter.ToUInt16(registryBytes, 12);
                StandardDate.wMonth = BitConverter.ToUInt16(registryBytes, 14);
                StandardDate.wDayOfWeek = BitConverter.ToUInt16(registryBytes, 16);
                StandardDate.wDay = BitConverter.ToUInt16(registryBytes, 18);
                StandardDate.wHour = BitConverter.ToUInt16(registryBytes, 20);
                StandardDate.wMinute = BitConverter.ToUInt16(registryBytes, 22);
                StandardDate.wSecond = BitConverter.ToUInt16(registryBytes, 24);
                StandardDate.wMilliseconds = BitConverter.ToUInt16(registryBytes, 26);
                // The second SYSTEMTIME starts at offset 28, which is 12 + 16.
                DaylightDate.wYear = BitConverter.ToUInt16(registryBytes, 28);
                DaylightDate.wMonth = BitConverter.ToUInt16(registryBytes, 30);
                DaylightDate.wDayOfWeek = BitConverter.ToUInt16(registryBytes, 32);
                DaylightDate.wDay = BitConverter.ToUInt16(registryBytes, 34);
                DaylightDate.wHour = BitConverter.ToUInt16(registryBytes, 36);
                DaylightDate.wMinute = BitConverter.ToUInt16(registryBytes, 38);
                DaylightDate.wSecond = BitConverter.ToUInt16(registryBytes, 40);
                DaylightDate.wMilliseconds = BitConverter.ToUInt16(registryBytes, 42);

                return true;
            }
        }
    }
}
