/*
 * Looks up a monitor's EDID through SetupAPI and the registry and returns it parsed as an Edid.
 * GetEdidFromDeviceInstance enumerates present monitor interfaces and matches each interface
 * device path against the requested one. For a match it opens that device's registry key and hands
 * it to FindNode, which scans the key's values for one named EDID. The finally block releases the
 * device list and registry key on every return path. Null means the list could not be created, no
 * present monitor matched, or no EDID value was found.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PRIRORA.ScreenConfigurationLib
{
    public static class EdidFromDeviceID
    {
        #region Win32 API Constants
        /// <summary>
        /// Name and data buffers hold 128 units, the size of a base EDID block.
        /// </summary>
        const int MAX_KEY_LENGTH = 128;
        const int MAX_VALUE_LENGTH = 128;
        const int ERROR_NO_MORE_ITEMS = 259;
        const int ERROR_MORE_DATA = 234;
        const int ERROR_INSUFFICIENT_BUFFER = 122;
        const int ERROR_INVALID_USER_BUFFER = 1784;
        /// <summary>
        /// Device interface class for monitors, passed by ref as the SetupAPI calls require.
        /// </summary>
        private static Guid GUID_DEVINTERFACE_MONITOR = new Guid("E6F07B5F-EE97-4a90-B076-33F57BF4EAA7");
        private readonly static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        #endregion

        /// <summary>
        /// Returns the first 128 bytes of the value named EDID, or null when enumeration ends; a
        /// longer value is read whole and cut to 128 bytes.
        /// </summary>
        private static byte[] FindNode(IntPtr hDevRegKey)
        {
            int keyLength = MAX_KEY_LENGTH;
            StringBuilder regKey = new StringBuilder(keyLength);
            int maxValueLen = MAX_VALUE_LENGTH;
            uint type = 0;
            byte[] value = new byte[MAX_VALUE_LENGTH];

            uint index = 0;

            // The variable type holds the RegEnumValue return code, not a registry value type;
            // enumeration stops on ERROR_NO_MORE_ITEMS, and any other error moves on to the next
            // index.
            while (type != ERROR_NO_MORE_ITEMS)
            {
                // Both lengths are in-out parameters that each call overwrites, so they are reset
                // to the buffer sizes before every call.
                keyLength = MAX_KEY_LENGTH;
                maxValueLen = MAX_VALUE_LENGTH;
                type = Win32API.RegEnumValue(hDevRegKey, index, regKey, ref keyLength, IntPtr.Zero, IntPtr.Zero, value, ref maxValueLen);
                if (type == ERROR_MORE_DATA)
                {
                    // ERROR_MORE_DATA reports the required size in maxValueLen, so the same index
                    // is read again into a buffer of that size and only the first 128 bytes are
                    // kept.
                    byte[] fullValue = new byte[maxValueLen];
                    keyLength = MAX_KEY_LENGTH;
                    type = Win32API.RegEnumValue(hDevRegKey, index, regKey, ref keyLength, IntPtr.Zero, IntPtr.Zero, fullValue, ref maxValueLen);
                    if (type == 0)
                        Array.Copy(fullValue, value, Math.Min(fullValue.Length, MAX_VALUE_LENGTH));
                }
                if (type == 0 && string.CompareOrdinal(regKey.ToString(), "EDID") == 0)
                {
                    return value;
                }
                ++index;
            }

            return null;
        }
        /// <summary>
        /// Uses the the setup functions for device information discovery to retrieve the EDID of the attached monitor with the given device path.
        /// </summary>
        /// <param name="deviceInstanceId">The device path of the monitor.</param>
        /// <returns>The EDID of the monitor, or null when it is not found.</returns>
        public static Edid GetEdidFromDeviceInstance(string deviceInstanceId)
        {


            IntPtr hDevRegKey = IntPtr.Zero;
            IntPtr hDevInfo = IntPtr.Zero;
            try
            {
                // Lists only monitor interfaces that are currently present.
                hDevInfo = Win32API.SetupDiGetClassDevs(ref GUID_DEVINTERFACE_MONITOR, (string)null, IntPtr.Zero, Win32API.DeviceInterfaceGetClassDevFlags.DeviceInterface | Win32API.DeviceInterfaceGetClassDevFlags.Present);
                if ((hDevInfo == IntPtr.Zero) || (hDevInfo == INVALID_HANDLE_VALUE))
                {
                    return null;
                }
                uint devInfo = 0;
                Win32API.SP_DEVICE_INTERFACE_DATA info = new Win32API.SP_DEVICE_INTERFACE_DATA() { cbSize = Marshal.SizeOf(typeof(Win32API.SP_DEVICE_INTERFACE_DATA)) };
                // devInfo is the enumeration index; the loop ends when SetupDiEnumDeviceInterfaces
                // returns false past the last interface.
                for (; Win32API.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero, ref GUID_DEVINTERFACE_MONITOR, devInfo, ref info); devInfo++)
                {
                    Win32API.SP_DEVINFO_DATA devData = new Win32API.SP_DEVINFO_DATA() { cbSize = Marshal.SizeOf(typeof(Win32API.SP_DEVINFO_DATA)) };
                    // cbSize must give the fixed part of the detail structure for the process
                    // bitness: 8 in a 64-bit process, 6 in a 32-bit one.
                    Win32API.SP_DEVICE_INTERFACE_DETAIL_DATA detail = new Win32API.SP_DEVICE_INTERFACE_DETAIL_DATA() { cbSize = Environment.Is64BitProcess ? 8 : 6 };
                    uint defaultSize = 0;
                    const uint MAX_DEVICE_ID_LEN = 256;
                    if (Win32API.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref info, ref detail, MAX_DEVICE_ID_LEN, out defaultSize, ref devData))
                    {
                        if (!string.Equals(detail.DevicePath, deviceInstanceId, StringComparison.InvariantCultureIgnoreCase))
                            continue;

                        Win32API.SP_DEVINFO_DATA nodedata = new Win32API.SP_DEVINFO_DATA() { cbSize = Marshal.SizeOf(typeof(Win32API.SP_DEVINFO_DATA)) };
                        // The interface index is reused as the device info index to fetch the
                        // SP_DEVINFO_DATA needed for the registry key.
                        if (!Win32API.SetupDiEnumDeviceInfo(hDevInfo, devInfo, ref nodedata))
                            continue;

                        // Opens the device's hardware (DIREG_DEV) key for reading; FindNode looks
                        // for the EDID value there.
                        hDevRegKey = Win32API.SetupDiOpenDevRegKey(hDevInfo, ref nodedata, Win32API.DeviceInterfaceConfigurationScopeFlags.Global, 0, Win32API.DIREGFlags.DIREG_DEV, Win32API.RegSAM.Read);

                        if ((hDevRegKey == IntPtr.Zero) || (hDevRegKey == INVALID_HANDLE_VALUE))
                            continue;

                        var retValue = FindNode(hDevRegKey);
                        if (retValue == null)
                            continue;

                        // The Edid constructor does not throw on a bad header or checksum; it
                        // returns an instance with empty fields.
                        return new Edid(retValue);
                    }
                    else
                    {
                        int code = Marshal.GetLastWin32Error();

                        // Logs the last Win32 error and whether it was ERROR_INSUFFICIENT_BUFFER
                        // or ERROR_INVALID_USER_BUFFER, then moves on to the next interface.
                        Console.WriteLine("Buffer:{1} UserBufer:{2} code:{0}", code, ERROR_INSUFFICIENT_BUFFER == code, ERROR_INVALID_USER_BUFFER == code);
                    }
                }
            }
            finally
            {
                Win32API.RegCloseKey(hDevRegKey);
                Win32API.SetupDiDestroyDeviceInfoList(hDevInfo);
            }

            return null;
        }
    }
}
