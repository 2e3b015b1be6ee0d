/*
 * Wraps Windows display-configuration queries and DDC/CI monitor control. The four device-info
 * methods each fill a request header, call one DisplayConfigGet function by ref, and return the
 * struct whether the call succeeded or failed, logging the result. The monitor methods share one
 * sequence: EnumDisplayMonitors with OpenSolution as the callback maps a GDI device name to an
 * HMONITOR, the physical monitors behind it are counted and deviceIndex is checked against that
 * count, the handles are fetched, one VCP or capabilities call is made, and the handles are
 * destroyed in a finally block. RegisterAddin reports the capabilities-string length that
 * ViewMemory takes as its buffer size.
 */
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace ScreenConfigurationLib
{
    internal static class NodeInfoPaneEditor
    {
        /// <summary>
        /// Shared by every method here; it is created with SourceLevels.Warning, and all failures
        /// are logged to it at Error.
        /// </summary>
        private static readonly SeverityTraceSource Log = new SeverityTraceSource("Win32Calls", SourceLevels.Warning);

        /// <summary>
        /// Fetches the source (GDI view) name for an adapter LUID and source id. On failure the
        /// struct is still returned and only the error is logged, so the return value alone does
        /// not show whether viewGdiDeviceName was filled.
        /// </summary>
        internal static Win32API.DisplayConfigSourceDeviceName SplitFunction(Win32API.LUID adapterId, uint id)
        {
            // The header tells the API which query this is; size must be the marshalled size of
            // the whole struct, not just of the header, or the call rejects the request.
            Win32API.DisplayConfigSourceDeviceName configInfoIn = new Win32API.DisplayConfigSourceDeviceName
            {
                header =
                {
                    type = Win32API.DisplayConfigDeviceInfoType.SourceName,
                    size = (uint) Marshal.SizeOf(typeof (Win32API.DisplayConfigSourceDeviceName)),
                    adapterId = adapterId,
                    id = id,
                }
            };

            // The call writes its answer into configInfoIn, which is why it is passed by ref.
            int resultCode = Win32API.DisplayConfigGetSourceDeviceName(ref configInfoIn);
            if (Win32API.ERROR_SUCCESS != resultCode)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "Error in GetSourceDeviceName error code {0}", resultCode);
                return configInfoIn;
            }

            Log.TraceEvent(TraceEventType.Verbose, 0,
                "GetSourceDeviceName = {0}", configInfoIn.viewGdiDeviceName);
            return configInfoIn;
        }

        /// <summary>
        /// Same pattern as SplitFunction, but asks for the target (monitor) name of the given
        /// target id; a failed call also returns the struct unchanged apart from what the API
        /// wrote.
        /// </summary>
        internal static Win32API.DisplayConfigTargetDeviceName ConnectDevice(Win32API.LUID adapterId, uint id)
        {
            Win32API.DisplayConfigTargetDeviceName configInfoIn = new Win32API.DisplayConfigTargetDeviceName
            {
                header =
                {
                    type = Win32API.DisplayConfigDeviceInfoType.TargetName,
                    size = (uint) Marshal.SizeOf(typeof (Win32API.DisplayConfigTargetDeviceName)),
                    adapterId = adapterId,
                    id = id
                }
            };

            int resultCode = Win32API.DisplayConfigGetTargetDeviceName(ref configInfoIn);
            if (Win32API.ERROR_SUCCESS != resultCode)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "Error in GetTargetDeviceName error code {0}", resultCode);
                return configInfoIn;
            }

            Log.TraceEvent(TraceEventType.Verbose, 0, "GetTargetDeviceName: {0}", configInfoIn);
            return configInfoIn;
        }

        /// <summary>
        /// Same pattern, asking for the adapter's device path; here id is sent in the header along
        /// with the adapter LUID.
        /// </summary>
        internal static Win32API.DisplayConfigAdapterName ExtractDrive(Win32API.LUID adapterId, uint id)
        {
            Win32API.DisplayConfigAdapterName configInfoIn = new Win32API.DisplayConfigAdapterName
            {
                header =
                {
                    type = Win32API.DisplayConfigDeviceInfoType.AdapterName,
                    size = (uint) Marshal.SizeOf(typeof (Win32API.DisplayConfigAdapterName)),
                    adapterId = adapterId,
                    id = id
                }
            };

            int resultCode = Win32API.DisplayConfigGetAdapterName(ref configInfoIn);
            if (Win32API.ERROR_SUCCESS != resultCode)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "Error in GetAdapterName error code {0}", resultCode);
                return configInfoIn;
            }

            Log.TraceEvent(TraceEventType.Verbose, 0,
                "GetAdapterName: {0}", configInfoIn.adapterDevicePath);
            return configInfoIn;
        }

        /// <summary>
        /// Same pattern, asking for the target's preferred mode; the request type is taken from the
        /// enum member as it is spelled.
        /// </summary>
        internal static Win32API.DisplayConfigTargetPreferredMode DeployDeployment(Win32API.LUID adapterId, uint id)
        {
            Win32API.DisplayConfigTargetPreferredMode configInfoIn = new Win32API.DisplayConfigTargetPreferredMode
            {
                header =
                {
                    type = Win32API.DisplayConfigDeviceInfoType.TargetPrefferedMode,
                    size = (uint) Marshal.SizeOf(typeof (Win32API.DisplayConfigTargetPreferredMode)),
                    adapterId = adapterId,
                    id = id
                }
            };

            int resultCode = Win32API.DisplayConfigGetTargetPreferredMode(ref configInfoIn);
            if (Win32API.ERROR_SUCCESS != resultCode)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "Error in GetPreferredMode error code {0}", resultCode);
                return configInfoIn;
            }

            Log.TraceEvent(TraceEventType.Verbose, 0,
                "GetPreferredMode: {0}", configInfoIn);
            return configInfoIn;
        }

        /// <summary>
        /// Callback for EnumDisplayMonitors: returning true continues the enumeration and false
        /// stops it. findStruct carries the wanted device name in and the matching HMONITOR out; if
        /// nothing matches, hMonitor keeps the IntPtr.Zero the caller set.
        /// </summary>
        internal static bool OpenSolution(IntPtr hMonitor, IntPtr hdcMonitor, ref Win32API.RECT monitorRect,
            ref Win32API.MonitorFindStruct findStruct)
        {
            Win32API.MonitorInfoEx monitorInfoEx = new Win32API.MonitorInfoEx();
            // The size must be set before GetMonitorInfo so the call fills the extended structure,
            // which is the one that carries szDevice.
            monitorInfoEx.size = (uint) Marshal.SizeOf(monitorInfoEx);

            // With no name to match, every monitor is skipped without a query and the enumeration
            // runs to its end, leaving hMonitor at zero.
            if (String.IsNullOrEmpty(findStruct.deviceName))
            {
                return true;
            }

            if (Win32API.GetMonitorInfo(hMonitor, ref monitorInfoEx))
            {
                // Exact, case-sensitive comparison against the GDI device name of this monitor.
                if (findStruct.deviceName.Equals(monitorInfoEx.szDevice))
                {
                    findStruct.hMonitor = hMonitor;
                    Log.TraceEvent(TraceEventType.Verbose, 0,
                        "MonitorEnumFindProc found monitor: {0}", findStruct.deviceName);
                    // Stopping here keeps the first match; later monitors are not examined.
                    return false;
                }
            }
            else
            {
                // A failed lookup for one monitor is logged, but the enumeration goes on to the
                // next.
                Log.TraceEvent(TraceEventType.Error, 0,
                    "MonitorEnumFindProc failed to find screen {0}: code {1}", findStruct.deviceName, Marshal.GetLastWin32Error());
            }

            return true;
        }

        /// <summary>
        /// Reads one VCP feature of one physical monitor behind the named display, returning its
        /// current and maximum values. Both outputs are zero and the result is false unless every
        /// step succeeds; a display name that matches no monitor returns false without logging.
        /// </summary>
        internal static bool ConnectNetwork(string deviceName, uint deviceIndex, int parameter,
            out uint value, out uint maximum)
        {
            value = 0;
            maximum = 0;

            var ret = false;

            Win32API.MonitorFindStruct findStruct = new Win32API.MonitorFindStruct
            {
                deviceName = deviceName,
                hMonitor = IntPtr.Zero
            };

            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, OpenSolution, ref findStruct);
            if (findStruct.hMonitor != IntPtr.Zero)
            {
                uint numPhysicalMonitors = GetPhysicalMonitorCount(findStruct.hMonitor);
                // Physical indexes are zero-based: with 1 physical monitor only index 0 passes,
                // and index 1 is rejected since 1 >= 1. A count of 0 rejects every index, so the
                // array below is never empty.
                if (deviceIndex >= numPhysicalMonitors)
                {
                    Log.TraceEvent(TraceEventType.Error, 0,
                        "GetVCPParameter has invalid deviceIndex {0} {1}", deviceIndex, numPhysicalMonitors);
                    return false;
                }

                var physicalMonitorArray = new Win32API.PhysicalMonitor[numPhysicalMonitors];

                try
                {
                    // Get the physical monitors for this device and interrogate it
                    if (Win32API.GetPhysicalMonitorsFromHMONITOR(findStruct.hMonitor, numPhysicalMonitors,
                        physicalMonitorArray))
                    {
                        Win32API.PhysicalMonitor physicalMonitor = physicalMonitorArray[deviceIndex];
                        Win32API.VirtualControlPanelType vcpType;
                        uint currentValue, maximumValue;

                        // Only the low byte is sent, so 0x110 would be sent as 0x10.
                        byte vcpCode = (byte) parameter;
                        // The reported VCP type is read but not used; only the two values are
                        // passed back.
                        if (Win32API.GetVCPFeatureAndVCPFeatureReply(physicalMonitor.hPhysicalMonitor, vcpCode,
                            out vcpType, out currentValue, out maximumValue))
                        {
                            value = currentValue;
                            maximum = maximumValue;
                            ret = true;
                        }
                        else
                        {
                            Log.TraceEvent(TraceEventType.Error, 0,
                                "GetVCPFeatureAndVCPFeatureReply failed, error code: {0}", Marshal.GetLastWin32Error());
                        }
                    }
                }
                finally
                {
                    // Runs on every path after the array is allocated, including when fetching the
                    // handles failed, so each exit releases the physical monitor handles.
                    if (!Win32API.DestroyPhysicalMonitors(numPhysicalMonitors, physicalMonitorArray))
                    {
                        Log.TraceEvent(TraceEventType.Error, 0,
                            "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the number of physical monitors behind an HMONITOR. On failure the error is
        /// logged and whatever the out value holds is still returned, so callers rely on their
        /// deviceIndex check rather than on a failure flag.
        /// </summary>
        private static uint GetPhysicalMonitorCount(IntPtr monitor)
        {
            uint numPhysicalMonitors;
            if (Win32API.GetNumberOfPhysicalMonitorsFromHMONITOR(monitor, out numPhysicalMonitors))
            {
                Log.TraceEvent(TraceEventType.Information, 0,
                    "GetNumberOfPhysicalMonitors detected {0} physical monitors for handle {1}.", numPhysicalMonitors, monitor);
            }
            else
            {
                int error = Marshal.GetLastWin32Error();
                Log.TraceEvent(TraceEventType.Error, 0,
                    "GetNumberOfPhysicalMonitors failed: Unable to get number of physical monitors from handle for {0}. Error {1}", monitor, error);
            }

            return numPhysicalMonitors;
        }

        /// <summary>
        /// Writes one VCP feature value to one physical monitor behind the named display. Each
        /// failing step logs and returns false: no matching monitor, index out of range, handles
        /// not fetched, or SetVCPFeature refused.
        /// </summary>
        internal static bool ResolveDevice(string deviceName, uint deviceIndex, int parameter, uint value)
        {
            Win32API.MonitorFindStruct findStruct = new Win32API.MonitorFindStruct
            {
                deviceName = deviceName,
                hMonitor = IntPtr.Zero
            };

            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, OpenSolution, ref findStruct);

            if (findStruct.hMonitor == IntPtr.Zero)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "SetVCPParameter failed: Unable to get handle to monitor for {0}", deviceName);
                return false;
            }

            uint numPhysicalMonitors = GetPhysicalMonitorCount(findStruct.hMonitor);
            Log.TraceEvent(TraceEventType.Verbose, 0,
                "SetVCPParameter found {0} physical monitors for {1}. Targeting {2}", numPhysicalMonitors, deviceName, deviceIndex);

            if (deviceIndex >= numPhysicalMonitors)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "SetVCPParameter has invalid deviceIndex {0} {1}", deviceIndex, numPhysicalMonitors);
                return false;
            }

            var physicalMonitorArray = new Win32API.PhysicalMonitor[numPhysicalMonitors];

            // The early returns inside this try still pass through the finally, so the handles are
            // destroyed on failure too.
            try
            {
                if (
                    !Win32API.GetPhysicalMonitorsFromHMONITOR(findStruct.hMonitor, numPhysicalMonitors,
                        physicalMonitorArray))
                {
                    int error = Marshal.GetLastWin32Error();
                    Log.TraceEvent(TraceEventType.Error, 0,
                        "SetVCPParameter failed: Unable to get physical monitor from handle for {0}. Error {1}", deviceName, error);
                    return false;
                }

                // As in ConnectNetwork, the VCP code is the low byte of parameter, and value is
                // sent as given.
                if (!Win32API.SetVCPFeature(physicalMonitorArray[deviceIndex].hPhysicalMonitor, (byte) parameter,
                    value))
                {
                    Log.TraceEvent(TraceEventType.Error, 0,
                        "SetVCPParameter failed: SetVCPFeature error code: {0}", Marshal.GetLastWin32Error());
                    return false;
                }

                Log.TraceEvent(TraceEventType.Verbose, 0,
                    "SetVCPParameter success for device {0} index {1}", deviceName, deviceIndex);
            }
            finally
            {
                if (!Win32API.DestroyPhysicalMonitors(numPhysicalMonitors, physicalMonitorArray))
                {
                    Log.TraceEvent(TraceEventType.Error, 0,
                        "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                }
            }

            // Reached only when the write succeeded; success is logged twice, first at Verbose and
            // then here at Information.
            Log.TraceEvent(TraceEventType.Information, 0,
                "SetVCPParameter success: set param {0} to {1}", parameter, value);
            return true;
        }

        /// <summary>
        /// Gets the length of the monitor's capabilities string for one physical monitor; that
        /// length is meant as the buffer size passed to ViewMemory. length stays 0 and the result
        /// is false if any step fails.
        /// </summary>
        internal static bool RegisterAddin(string deviceName, uint deviceIndex, string capabilities,
            out uint length)
        {
            var success = false;
            length = 0;

            Win32API.MonitorFindStruct findStruct = new Win32API.MonitorFindStruct
            {
                deviceName = deviceName,
                hMonitor = IntPtr.Zero
            };

            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, OpenSolution, ref findStruct);

            if (findStruct.hMonitor == IntPtr.Zero)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "GetCapabilitiesStringLength has invalid monitor handle for {0}", deviceName);
                return false;
            }

            uint numPhysicalMonitors = GetPhysicalMonitorCount(findStruct.hMonitor);
            if (deviceIndex >= numPhysicalMonitors)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "GetCapabilitiesStringLength has invalid deviceIndex {0} {1}", deviceIndex, numPhysicalMonitors);
                return false;
            }

            var physicalMonitorArray = new Win32API.PhysicalMonitor[numPhysicalMonitors];

            try
            {
                // The && short-circuits: the length is only asked for once the handles were
                // fetched. Neither failure is logged here.
                if (Win32API.GetPhysicalMonitorsFromHMONITOR(findStruct.hMonitor, numPhysicalMonitors,
                        physicalMonitorArray) &&
                    Win32API.GetCapabilitiesStringLength(physicalMonitorArray[deviceIndex].hPhysicalMonitor,
                        out length))
                {
                    success = true;
                }
            }
            finally
            {
                if (!Win32API.DestroyPhysicalMonitors(numPhysicalMonitors, physicalMonitorArray))
                {
                    Log.TraceEvent(TraceEventType.Error, 0,
                        "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                }
            }

            return success;
        }


        /// <summary>
        /// Requests the capabilities string from one physical monitor, using length as the buffer
        /// size, and hands back whatever the buffer holds. The lookup steps match those in the
        /// other methods; on early failure capabilities is set to the empty string.
        /// </summary>
        public static bool ViewMemory(string deviceName, uint deviceIndex, uint length,
            out string capabilities)
        {
            Win32API.MonitorFindStruct findStruct = new Win32API.MonitorFindStruct
            {
                deviceName = deviceName,
                hMonitor = IntPtr.Zero,
            };

            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, OpenSolution, ref findStruct);

            if (findStruct.hMonitor == IntPtr.Zero)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "CapabilitiesRequestAndCapabilitiesReply has invalid monitor handle for {0}", deviceName);
                capabilities = string.Empty;
                return false;
            }

            uint numPhysicalMonitors = GetPhysicalMonitorCount(findStruct.hMonitor);
            if (deviceIndex >= numPhysicalMonitors)
            {
                Log.TraceEvent(TraceEventType.Error, 0,
                    "CapabilitiesRequestAndCapabilitiesReply has invalid deviceIndex {0} {1}", deviceIndex, numPhysicalMonitors);
                capabilities = string.Empty;
                return false;
            }

            var ret = false;

            var physicalMonitorArray = new Win32API.PhysicalMonitor[numPhysicalMonitors];
            var capabilitiesStringBuilder = new StringBuilder();
            // Convert.ToInt32 throws OverflowException for a length above int.MaxValue; that
            // happens before any handles are fetched, so nothing needs freeing.
            capabilitiesStringBuilder.EnsureCapacity(Convert.ToInt32(length));

            try
            {
                if (Win32API.GetPhysicalMonitorsFromHMONITOR(findStruct.hMonitor, numPhysicalMonitors,
                    physicalMonitorArray))
                {
                    if (Win32API.CapabilitiesRequestAndCapabilitiesReply(
                        physicalMonitorArray[deviceIndex].hPhysicalMonitor,
                        capabilitiesStringBuilder,
                        length))
                    {
                        ret = true;
                    }
                    else
                    {
                        // This failure goes to the console, not to Log, so it does not show up in
                        // the trace output.
                        Console.WriteLine("CapabilitiesRequestAndCapabilitiesReply Failed because {0}",
                            Marshal.GetLastWin32Error());
                    }
                }
            }
            finally
            {
                if (!Win32API.DestroyPhysicalMonitors(numPhysicalMonitors, physicalMonitorArray))
                {
                    Log.TraceEvent(TraceEventType.Error, 0,
                        "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                }
            }

            // Set after the finally on every path that gets this far, so a failed request still
            // returns the builder's content, which may be empty, with ret false.
            capabilities = capabilitiesStringBuilder.ToString();
            return ret;
        }
    }
}
