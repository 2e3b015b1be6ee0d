/*
 * Wraps Win32 display-configuration and monitor-control calls in static helpers that log failures
 * instead of throwing. Four helpers fill a DisplayConfigGetDeviceInfo request header with the info
 * type, struct size, adapter LUID and a source or target id. They return the struct whether or not
 * the call succeeded. The other helpers share one path: EnumDisplayMonitors, with PublishDialog as
 * callback, turns a device name into an HMONITOR. FindNode then counts its physical monitors, the
 * physical handles are fetched into an array indexed by deviceIndex, and one VCP query or write
 * runs. DestroyPhysicalMonitors releases the handles in a finally block. UpdateGroup sizes its
 * buffer from a caller-supplied length, such as the one FindSolution reports.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using PRIRORA.ScreenConfigurationLib;

namespace ScreenConfigurationLib
{
    internal static class Win32Calls
    {
        /// <summary>
        /// Shared by every helper; failures are traced at Error level, successes at Verbose or
        /// Information.
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource log =
            new PRIRORA.Severity.SeverityTraceSource("Win32Calls", SourceLevels.Warning);

        /// <summary>
        /// Fetches the source (GDI view) device name for sourceId on adapterId through
        /// DisplayConfigGetDeviceInfo.
        /// </summary>
        internal static Win32API.DisplayConfigSourceDeviceName ReduceBitmap(Win32API.LUID adapterId,
            uint sourceId)
        {
            var targetNames = new Win32API.DisplayConfigSourceDeviceName();
            targetNames.header.infoType = Win32API.DisplayConfigDeviceInfoType.GetSourceName;
            // The API checks header.size against the requested info type, so it must be the full
            // marshalled size of this struct, not the size of the header alone.
            targetNames.header.size = (uint)Marshal.SizeOf(typeof(Win32API.DisplayConfigSourceDeviceName));
            targetNames.header.adapterId = adapterId;
            targetNames.header.id = sourceId;
            var returncode = Win32API.DisplayConfigGetDeviceInfo(ref targetNames);
            // On failure the struct is still returned as it stands after the call; the caller gets
            // no return code, only the trace entry.
            if (Win32API.ERROR_SUCCESS != returncode)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "Error in GetSourceDeviceName error code {0}",
                    returncode);
                return targetNames;
            }

            log.TraceEvent(TraceEventType.Verbose, 0, "GetSourceDeviceName = {0}",
                targetNames.viewGdiDeviceName);
            return targetNames;
        }

        /// <summary>
        /// Same request pattern as ReduceBitmap, but with GetTargetName and a target id, yielding
        /// the name data of that target.
        /// </summary>
        internal static Win32API.DisplayConfigTargetDeviceName ChangeAspect(Win32API.LUID adapterId, uint targetId)
        {
            var deviceName = new Win32API.DisplayConfigTargetDeviceName();
            deviceName.header.infoType = Win32API.DisplayConfigDeviceInfoType.GetTargetName;
            deviceName.header.size = (uint) Marshal.SizeOf(typeof (Win32API.DisplayConfigTargetDeviceName));
            deviceName.header.adapterId = adapterId;
            deviceName.header.id = targetId;
            var returncode = Win32API.DisplayConfigGetDeviceInfo(ref deviceName);
            if (Win32API.ERROR_SUCCESS != returncode)
            {
                log.TraceEvent(TraceEventType.Error, 0, "Error in GetTargetDeviceName error code {0}",
                    returncode);
                return deviceName;
            }
            log.TraceEvent(TraceEventType.Verbose, 0, "GetTargetDeviceName: {0}", deviceName);
            return deviceName;
        }

        /// <summary>
        /// Same request pattern with GetAdapterName, returning the adapter device path for
        /// adapterId.
        /// </summary>
        internal static Win32API.DisplayConfigAdapterName OpenTemplate(Win32API.LUID adapterId,
            uint id)
        {
            var adapterName = new Win32API.DisplayConfigAdapterName();
            adapterName.header.infoType = Win32API.DisplayConfigDeviceInfoType.GetAdapterName;
            adapterName.header.size = (uint)Marshal.SizeOf(typeof(Win32API.DisplayConfigAdapterName));
            adapterName.header.adapterId = adapterId;
            adapterName.header.id = id;
            var returncode = Win32API.DisplayConfigGetDeviceInfo(ref adapterName);
            if (Win32API.ERROR_SUCCESS != returncode)
            {
                log.TraceEvent(TraceEventType.Error, 0, "Error in GetAdapterName error code {0}", returncode);
                return adapterName;
            }

            log.TraceEvent(TraceEventType.Verbose, 0, "GetAdapterName: {0}", adapterName.adapterDevicePath);
            return adapterName;
        }

        /// <summary>
        /// Same request pattern with GetTargetPreferredMode, returning the preferred mode reported
        /// for targetId.
        /// </summary>
        internal static Win32API.DisplayConfigTargetPreferredMode GenerateClient(Win32API.LUID adapterId,
            uint targetId)
        {
            var preferredMode = new Win32API.DisplayConfigTargetPreferredMode();
            preferredMode.header.infoType = Win32API.DisplayConfigDeviceInfoType.GetTargetPreferredMode;
            preferredMode.header.size = (uint)Marshal.SizeOf(typeof(Win32API.DisplayConfigTargetPreferredMode));
            preferredMode.header.adapterId = adapterId;
            preferredMode.header.id = targetId;
            var returncode = Win32API.DisplayConfigGetDeviceInfo(ref preferredMode);
            if (Win32API.ERROR_SUCCESS != returncode)
            {
                log.TraceEvent(TraceEventType.Error, 0, "Error in GetPreferredMode error code {0}",
                    returncode);
                return preferredMode;
            }

            log.TraceEvent(TraceEventType.Verbose, 0, "GetPreferredMode: {0}", preferredMode);
            return preferredMode;
        }

        /// <summary>
        /// EnumDisplayMonitors callback: returning false stops the enumeration, true moves on to
        /// the next monitor. findStruct carries the wanted device name in and the matched HMONITOR
        /// out; when nothing matches, hMonitor keeps the value the caller set, IntPtr.Zero in every
        /// caller here.
        /// </summary>
        internal static bool PublishDialog(IntPtr hMonitor, IntPtr hdcMonitor,
            ref Win32API.RECT monitorRect, ref Win32API.MonitorFindStruct findStruct)
        {
            var monitorInfo = new Win32API.MonitorInfoEx();
            // GetMonitorInfo reads size before filling the struct, so it must be set to the
            // extended struct's size for szDevice to be filled.
            monitorInfo.size = (uint) Marshal.SizeOf(monitorInfo);
            // With no name to match, every monitor is skipped and hMonitor is never set, so the
            // caller sees IntPtr.Zero.
            if (string.IsNullOrEmpty(findStruct.deviceName)) return true;
            if (Win32API.GetMonitorInfo(hMonitor, ref monitorInfo))
            {
                // string.Equals is ordinal and case-sensitive, so the name must match szDevice
                // exactly.
                if (findStruct.deviceName.Equals(monitorInfo.szDevice))
                {
                    findStruct.hMonitor = hMonitor;
                    log.TraceEvent(TraceEventType.Verbose, 0, "MonitorEnumFindProc found monitor: {0}",
                        findStruct.deviceName);
                    return false;
                }
            }
            else
            {
                // A failed info lookup for one monitor is only logged; enumeration continues with
                // the next monitor.
                log.TraceEvent(TraceEventType.Error, 0,
                    "MonitorEnumFindProc failed to find screen {0}: code {1}", findStruct.deviceName,
                    Marshal.GetLastWin32Error());
            }
            return true;
        }

        /// <summary>
        /// Reads one VCP feature from the deviceIndex-th physical monitor behind the named display
        /// and returns its current and maximum values. Returns false with both outputs at 0 when
        /// the display is not found, the index is out of range, the handles cannot be fetched or
        /// the reply fails.
        /// </summary>
        internal static bool SaveLine(string deviceName, uint deviceIndex, uint vcpCode, out uint currentValue,
            out uint maximumValue)
        {
            currentValue = 0;
            maximumValue = 0;
            bool retVal = false;
            // hMonitor starts at IntPtr.Zero so that a miss in PublishDialog can be detected after
            // the enumeration.
            var monitorFindStruct = new Win32API.MonitorFindStruct() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                PublishDialog, ref monitorFindStruct);

            // When no monitor matched, retVal stays false and nothing is logged.
            if (monitorFindStruct.hMonitor != IntPtr.Zero)
            {
                uint physicalNum = FindNode(monitorFindStruct.hMonitor);

                // Valid indexes run from 0 to physicalNum - 1: with 2 physical monitors, index 1
                // is the last accepted and 2 is rejected; a count of 0 rejects every index.
                if (deviceIndex >= physicalNum)
                {
                    log.TraceEvent(TraceEventType.Error, 0, "GetVCPParameter has invalid deviceIndex {0} {1}",
                        deviceIndex, physicalNum);
                    return false;
                }

                // The array length must equal the count passed to both
                // GetPhysicalMonitorsFromHMONITOR and DestroyPhysicalMonitors.
                var physMon = new Win32API.PhysicalMonitor[physicalNum];
                try
                {
                    if (Win32API.GetPhysicalMonitorsFromHMONITOR(monitorFindStruct.hMonitor,
                        physicalNum, physMon))
                    {
                        Win32API.PhysicalMonitor physicalMarshal = physMon[deviceIndex];
                        Win32API.VirtualControlPanelType paramType;
                        uint current;
                        uint maximum;

                        // Only the low byte of vcpCode is sent: 0x110 becomes 0x10.
                        byte setParam = (byte) vcpCode;

                        if (Win32API.GetVCPFeatureAndVCPFeatureReply(physicalMarshal.hPhysicalMonitor,
                            setParam, out paramType, out current, out maximum))
                        {
                            currentValue = current;
                            maximumValue = maximum;
                            retVal = true;
                        }
                        else
                        {
                            log.TraceEvent(TraceEventType.Error, 0,
                                "GetVCPFeatureAndVCPFeatureReply failed, error code: {0}", Marshal.GetLastWin32Error());
                        }
                    }
                }
                finally
                {
                    // Runs on every path that reached the array allocation, releasing the physical
                    // monitor handles even if the query failed or threw.
                    if (!Win32API.DestroyPhysicalMonitors(physicalNum, physMon))
                    {
                        log.TraceEvent(TraceEventType.Error, 0,
                            "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the physical monitor count as written by
        /// GetNumberOfPhysicalMonitorsFromHMONITOR; a failed call is only logged, and the value is
        /// returned as it stands.
        /// </summary>
        private static uint FindNode(IntPtr monitorHandle)
        {
            uint numberOfPhysicalMonitors;
            if (Win32API.GetNumberOfPhysicalMonitorsFromHMONITOR(monitorHandle, out numberOfPhysicalMonitors))
            {
                log.TraceEvent(TraceEventType.Information, 0,
                    "GetNumberOfPhysicalMonitors detected {0} physical monitors for handle {1}.",
                    numberOfPhysicalMonitors, monitorHandle);
            }
            else
            {
                var error = Marshal.GetLastWin32Error();
                log.TraceEvent(TraceEventType.Error, 0,
                    "GetNumberOfPhysicalMonitors failed: Unable to get number of physical monitors from handle for {0}. Error {1}",
                    monitorHandle, error);
            }
            return numberOfPhysicalMonitors;
        }

        /// <summary>
        /// Writes newValue to one VCP feature of the deviceIndex-th physical monitor behind the
        /// named display. Returns true only after SetVCPFeature succeeds; each earlier failure is
        /// logged and returns false.
        /// </summary>
        internal static bool ReplaceOptions(string deviceName, uint deviceIndex, uint vcpCode, uint newValue)
        {
            var monitorFindStruct = new Win32API.MonitorFindStruct() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                PublishDialog, ref monitorFindStruct);

            if (monitorFindStruct.hMonitor == IntPtr.Zero)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "SetVCPParameter failed: Unable to get handle to monitor for {0}",
                    deviceName);
                return false;
            }
            uint physicalNum = FindNode(monitorFindStruct.hMonitor);
            log.TraceEvent(TraceEventType.Verbose, 0,
                "SetVCPParameter found {0} physical monitors for {1}. Targeting {2}", physicalNum,
                deviceName, deviceIndex);

            // Same bounds rule as SaveLine: the index must be below the physical monitor count.
            if (deviceIndex >= physicalNum)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "SetVCPParameter has invalid deviceIndex {0} {1}", deviceIndex, physicalNum);
                return false;
            }

            var physMon = new Win32API.PhysicalMonitor[physicalNum];
            try
            {
                if (!Win32API.GetPhysicalMonitorsFromHMONITOR(monitorFindStruct.hMonitor,
                    physicalNum, physMon))
                {
                    var error = Marshal.GetLastWin32Error();
                    log.TraceEvent(TraceEventType.Error, 0,
                        "SetVCPParameter failed: Unable to get physical monitor from handle for {0}. Error {1}",
                        deviceName, error);
                    // Returning from inside try still runs the finally block, so
                    // DestroyPhysicalMonitors runs on this path too.
                    return false;
                }

                // Truncated to the low byte as in SaveLine; newValue is passed at full width.
                var storeParam = (byte) vcpCode;
                if (!Win32API.SetVCPFeature(physMon[deviceIndex].hPhysicalMonitor, storeParam, newValue))
                {
                    log.TraceEvent(TraceEventType.Error, 0, "SetVCPParameter failed: SetVCPFeature error code: {0}",
                        Marshal.GetLastWin32Error());
                    return false;
                }
                log.TraceEvent(TraceEventType.Verbose, 0,
                    "SetVCPParameter success for device {0} index {1}", deviceName, deviceIndex);
            }
            finally
            {
                // Releases the handles after success and after each failure inside try alike.
                if (!Win32API.DestroyPhysicalMonitors(physicalNum, physMon))
                {
                    log.TraceEvent(TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}",
                        Marshal.GetLastWin32Error());
                }
            }
            // Reached only when the try block finished without returning, that is after
            // SetVCPFeature succeeded.
            log.TraceEvent(TraceEventType.Information, 0, "SetVCPParameter success: set param {0} to {1}",
                vcpCode, newValue);

            return true;
        }

        /// <summary>
        /// Reports the capabilities-string length of the deviceIndex-th physical monitor behind the
        /// named display, using the same lookup, bounds check and handle release as SaveLine.
        /// </summary>
        internal static bool FindSolution(string deviceName, uint deviceIndex, string capabilities,
            out uint length)
        {
            bool retVal = false;
            // Set to 0 before any lookup, so length is defined on the early returns.
            length = 0;
            var monitorFindStruct = new Win32API.MonitorFindStruct() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                PublishDialog, ref monitorFindStruct);

            if (monitorFindStruct.hMonitor == IntPtr.Zero)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "GetCapabilitiesStringLength has invalid monitor handle for {0}",
                    deviceName);
                return false;
            }

            uint physicalNum = FindNode(monitorFindStruct.hMonitor);

            if (deviceIndex >= physicalNum)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "GetCapabilitiesStringLength has invalid deviceIndex {0} {1}", deviceIndex, physicalNum);
                return false;
            }

            var physMon = new Win32API.PhysicalMonitor[physicalNum];
            try
            {
                // && short-circuits, so the length query runs only after the handle array was
                // filled; retVal is true only when both calls succeed, and neither failure is
                // logged here.
                if (Win32API.GetPhysicalMonitorsFromHMONITOR(monitorFindStruct.hMonitor, physicalNum, physMon) &&
                    Win32API.GetCapabilitiesStringLength(physMon[deviceIndex].hPhysicalMonitor, out length))
                {
                    retVal = true;
                }
            }
            finally
            {
                // Releases the fetched handles whether or not the length query succeeded.
                if (!Win32API.DestroyPhysicalMonitors(physicalNum, physMon))
                {
                    log.TraceEvent(TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}",
                        Marshal.GetLastWin32Error());
                }
            }
            return retVal;
        }

        /// <summary>
        /// Requests the capabilities string of the deviceIndex-th physical monitor behind the named
        /// display into a StringBuilder sized from capabilitiesLength.
        /// </summary>
        public static bool UpdateGroup(string deviceName, uint deviceIndex, uint capabilitiesLength,
            out string capabilities)
        {
            var monitorFindStruct = new Win32API.MonitorFindStruct() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            Win32API.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                PublishDialog, ref monitorFindStruct);
            if (monitorFindStruct.hMonitor == IntPtr.Zero)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "CapabilitiesRequestAndCapabilitiesReply has invalid monitor handle for {0}",
                    deviceName);
                // The out parameter must be assigned before each early return; lookup failures
                // yield an empty string.
                capabilities = String.Empty;
                return false;
            }

            uint physicalNum = FindNode(monitorFindStruct.hMonitor);
            // Same bounds rule as the other helpers: with 3 physical monitors, indexes 0 to 2 are
            // accepted.
            if (deviceIndex >= physicalNum)
            {
                log.TraceEvent(TraceEventType.Error, 0,
                    "CapabilitiesRequestAndCapabilitiesReply has invalid deviceIndex {0} {1}", deviceIndex,
                    physicalNum);
                capabilities = String.Empty;
                return false;
            }

            var retVal = false;
            var physMon = new Win32API.PhysicalMonitor[physicalNum];
            var sb = new StringBuilder();
            // Convert.ToInt32 throws OverflowException for lengths above int.MaxValue; the
            // builder's capacity sets the size of the buffer marshalled to the native call.
            sb.EnsureCapacity(Convert.ToInt32(capabilitiesLength));
            try
            {
                if (Win32API.GetPhysicalMonitorsFromHMONITOR(monitorFindStruct.hMonitor, physicalNum, physMon))
                {
                    // capabilitiesLength is passed as the buffer length, so it should match the
                    // capacity reserved above.
                    if (Win32API.CapabilitiesRequestAndCapabilitiesReply(physMon[deviceIndex].hPhysicalMonitor, sb,
                        capabilitiesLength))
                    {
                        retVal = true;
                    }
                    else
                    {
                        // Reported on the console, not through log.
                        Console.WriteLine("CapabilitiesRequestAndCapabilitiesReply Failed because {0}",
                            Marshal.GetLastWin32Error());
                    }
                }
            }
            finally
            {
                // Releases the handles on every path past the allocation, whether the capabilities
                // reply succeeded or not.
                if (!Win32API.DestroyPhysicalMonitors(physicalNum, physMon))
                {
                    log.TraceEvent(TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}",
                        Marshal.GetLastWin32Error());
                }
            }
            // Assigned on every path past the bounds check, so after a failed reply capabilities
            // holds whatever text the builder contains.
            capabilities = sb.ToString();
            return retVal;
        }
    }
}
