namespace ScreenConfigurationLib
{
    using System;
    using System.Diagnostics;
    using System.Text;
    using System.Runtime.InteropServices;
    using PRIRORA.ScreenConfigurationLib;

    /// <summary>
    /// Contains event data associated with a plugin triggered event.
    /// </summary>
    internal static class LineEditorPluginEventArgs
    {
        /// <summary>
        /// Logging object.
        /// </summary>
        static private readonly PRIRORA.Severity.SeverityTraceSource tracer =
            new PRIRORA.Severity.SeverityTraceSource("Win32Calls", System.Diagnostics.SourceLevels.Warning);

        /// <summary>
        /// Asks the display configuration API for the GDI source name of one source on the given
        /// adapter. On failure the struct is returned as it stands, so callers cannot tell success
        /// from failure by the return value alone.
        /// </summary>
        internal static Win32API.DisplayConfigSourceDeviceName DeleteImage(Win32API.LUID adapterId, UInt32 targetIdIn)
        {
            Win32API.DisplayConfigSourceDeviceName sourceDeviceName = new Win32API.DisplayConfigSourceDeviceName();
            sourceDeviceName.header.type = Win32API.DisplayConfigDeviceInfoType.SourceName;
            // The size must match the managed layout of the struct that follows the header. The
            // API uses it to check which request struct it was given.
            sourceDeviceName.header.size = (uint)Marshal.SizeOf(typeof(Win32API.DisplayConfigSourceDeviceName));
            sourceDeviceName.header.adapterId = adapterId;
            // The id is written into the header as given, so for a source-name query it must be a
            // source id.
            sourceDeviceName.header.id = targetIdIn;

            int status = Win32API.DisplayConfigGetSourceDeviceName(ref sourceDeviceName);
            if (Win32API.ERROR_SUCCESS != status)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in GetSourceDeviceName error code {0}", status);
                // Returns the struct even on error, so the caller gets whatever fields the call
                // left. Only the trace log records the failure.
                return sourceDeviceName;
            }

            tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetSourceDeviceName = {0}", sourceDeviceName.viewGdiDeviceName);

            return sourceDeviceName;
        }

        //---------------------------------------------------------------------
        internal static Win32API.DisplayConfigTargetDeviceName ResolveTreeNode(Win32API.LUID adapterId, UInt32 targetIdIn)
        {
            Win32API.DisplayConfigTargetDeviceName targetNameDevice = new Win32API.DisplayConfigTargetDeviceName();
            targetNameDevice.header.type = Win32API.DisplayConfigDeviceInfoType.TargetName;
            // The header size must be the size of the whole target-name struct, or the request is
            // rejected.
            targetNameDevice.header.size = (uint)Marshal.SizeOf(typeof(Win32API.DisplayConfigTargetDeviceName));
            targetNameDevice.header.adapterId = adapterId;
            targetNameDevice.header.id = targetIdIn;

            int status = Win32API.DisplayConfigGetTargetDeviceName(ref targetNameDevice);
            if (Win32API.ERROR_SUCCESS != status)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in GetTargetDeviceName error code {0}", status);
                return targetNameDevice;
            }

            tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetTargetDeviceName: {0}", targetNameDevice);

            return targetNameDevice;
        }

        //--_-------------------------------------------------------------------
        internal static Win32API.DisplayConfigAdapterName PublishQueue(Win32API.LUID adapterId, UInt32 targetIdIn)
        {
            Win32API.DisplayConfigAdapterName objAdapterName = new Win32API.DisplayConfigAdapterName();
            objAdapterName.header.type = Win32API.DisplayConfigDeviceInfoType.AdapterName;
            objAdapterName.header.size = (uint)Marshal.SizeOf(typeof(Win32API.DisplayConfigAdapterName));
            objAdapterName.header.adapterId = adapterId;
            objAdapterName.header.id = targetIdIn;

            int status = Win32API.DisplayConfigGetAdapterName(ref objAdapterName);
            if (Win32API.ERROR_SUCCESS != status)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in GetAdapterName error code {0}", status);
                return objAdapterName;
            }

            tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetAdapterName: {0}", objAdapterName.adapterDevicePath);

            return objAdapterName;
        }

        //---------------------------------------------------------------------
        internal static Win32API.DisplayConfigTargetPreferredMode FormatPciture(Win32API.LUID adapterId, UInt32 targetIdIn)
        {
            Win32API.DisplayConfigTargetPreferredMode preferredMode = new Win32API.DisplayConfigTargetPreferredMode();
            preferredMode.header.type = Win32API.DisplayConfigDeviceInfoType.TargetPrefferedMode;
            preferredMode.header.size = (uint)Marshal.SizeOf(typeof(Win32API.DisplayConfigTargetPreferredMode));
            preferredMode.header.adapterId = adapterId;
            preferredMode.header.id = targetIdIn;

            int status = Win32API.DisplayConfigGetTargetPreferredMode(ref preferredMode);
            if (Win32API.ERROR_SUCCESS != status)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Error in GetPreferredMode error code {0}", status);
                return preferredMode;
            }

            tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetPreferredMode: {0}", preferredMode);

            return preferredMode;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// aka MonitorEnumFindProc
        /// </summary>
        /// <param name="hMonitor">Handle to the/a monitor</param>
        /// <param name="hdcMonitor">Handle to display device context of the monitor</param>
        /// <param name="lprcMonitor">Pointer to a rectangle in the display coordinates</param>
        /// <param name="data">MonitorFindStruct containing the monitor we're looking for</param>
        /// <returns>false=match found, stop enumerating; true=keep going enumerating</returns>
        internal static bool CopyActivity(IntPtr hMonitor, IntPtr hdcMonitor, ref Win32API.RECT lprcMonitor, ref Win32API.MonitorFindStruct data)
        {
            Win32API.MonitorInfoEx monInfo = new Win32API.MonitorInfoEx();
            // The size has to be set before GetMonitorInfo so the call fills the extended struct,
            // which is the one that has szDevice.
            monInfo.size = (uint)Marshal.SizeOf<Win32API.MonitorInfoEx>(monInfo);

            // If no name was given, nothing can match. The callback keeps going, so hMonitor stays
            // IntPtr.Zero and the callers treat that as "not found".
            if (string.IsNullOrEmpty(data.deviceName))
            {
                return true;                
            }

            if (Win32API.GetMonitorInfo(hMonitor, ref monInfo))
            {
                if (data.deviceName.Equals(monInfo.szDevice)) // This is the one we're looking for
                {
                    data.hMonitor = hMonitor;
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "MonitorEnumFindProc found monitor: {0}", data.deviceName);
                    return false;
                }
            }
            else
            {
                // A failed GetMonitorInfo for one monitor is only logged. Enumeration goes on so
                // the remaining monitors are still checked.
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "MonitorEnumFindProc failed to find screen {0}: code {1}", data.deviceName, Marshal.GetLastWin32Error());
            }
            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Get one Monitor Control Group
        /// </summary>
        /// <param name="deviceName">The dependent device name</param>
        /// <param name="deviceIndex">The index of the first MCCS sub-device. For non-MCCS monitors deviceIndex == 0</param>
        /// <param name="VCPControlGroup">The group whose controls we want to get</param>
        /// <param name="currentValue">The current value of the control</param>
        /// <param name="maxValue">The max value of the control</param>
        /// <returns>Success?</returns>
        internal static bool DeployAddin(string deviceName, uint deviceIndex, int VCPControlGroup,
            out uint currentValue, out uint maxValue)
        {
            // Out parameters must be set on every path, so the caller gets 0/0 whenever false is
            // returned.
            currentValue = 0;
            maxValue = 0;
            bool anayltical = false;

            // Initialize the struct - MonitorEnumFindProc will fill it out
            Win32API.MonitorFindStruct monitorIdentity = new Win32API.MonitorFindStruct();
            monitorIdentity.deviceName = deviceName;
            monitorIdentity.hMonitor = IntPtr.Zero;

            Win32API.EnumDisplayMonitors(
                IntPtr.Zero,
                IntPtr.Zero,
                CopyActivity,
                ref monitorIdentity);

            // When no monitor matches, the method returns false without writing a log entry,
            // unlike the set and capabilities methods.
            if (monitorIdentity.hMonitor != IntPtr.Zero) // Our monitor was found
            {
                uint numberOfPhysicalMonitors = SaveConfig(monitorIdentity.hMonitor);

                // deviceIndex is zero-based. With 2 physical monitors only 0 and 1 pass, and an
                // index equal to the count is rejected. This check comes before the array is
                // indexed.
                if (deviceIndex >= numberOfPhysicalMonitors)
                {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetVCPParameter has invalid deviceIndex {0} {1}", deviceIndex, numberOfPhysicalMonitors);
                    return false;
                }

                // The array is sized from the count so the API can fill one handle per physical
                // monitor. The same count is passed again to DestroyPhysicalMonitors.
                Win32API.PhysicalMonitor[] physicalMonitorArray = new Win32API.PhysicalMonitor[numberOfPhysicalMonitors];
                try
                {
                    if (Win32API.GetPhysicalMonitorsFromHMONITOR(
                        monitorIdentity.hMonitor,           // handle to a monitor
                        numberOfPhysicalMonitors,   // Size of the array
                        physicalMonitorArray))           // the array of physical monitor structs
                    {
                        Win32API.PhysicalMonitor physicalMonitor = physicalMonitorArray[deviceIndex]; // The one we're looking for
                        Win32API.VirtualControlPanelType vcpType;
                        uint pmc, pmm;
                        // VCP codes are one byte. A larger int keeps only its low 8 bits, so 0x110
                        // becomes 0x10.
                        byte bVCPControlGroup = (byte)VCPControlGroup;

                        if (Win32API.GetVCPFeatureAndVCPFeatureReply(
                            physicalMonitor.hPhysicalMonitor, // Handle to the physical monitor
                            bVCPControlGroup, // Control group we want values for
                            out vcpType,      // will get set - we ignore it
                            out pmc,          // will get set - the current value
                            out pmm))         // will get set - the maximum value
                        {
                            // The results are copied only when the call succeeds. Otherwise the
                            // zeroes set above remain.
                            currentValue = pmc;
                            maxValue = pmm;
                            anayltical = true;
                        }
                        else
                        {
                            tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetVCPFeatureAndVCPFeatureReply failed, error code: {0}", Marshal.GetLastWin32Error());
                        }
                    }
                }
                finally
                {
                    // Close the physical monitor now that we're done with it
                    if (!Win32API.DestroyPhysicalMonitors(numberOfPhysicalMonitors, physicalMonitorArray))
                    {
                        tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                    }
                }
            }
            // True only when the feature read succeeded. A failed GetPhysicalMonitorsFromHMONITOR
            // is not logged here.
            return anayltical;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Get the physical monitors related to a monitor handle.
        /// </summary>
        /// <param name="handle">Handle to the monitor we want physical monitors for</param>
        /// <returns>The number of physical monitors detected</returns>
        private static UInt32 SaveConfig(IntPtr handle)
        {
            //
            // Get the number of physical monitors in this device.
            //
            uint numberOfPhysicalMonitors;
            if (Win32API.GetNumberOfPhysicalMonitorsFromHMONITOR(handle, out numberOfPhysicalMonitors))
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "GetNumberOfPhysicalMonitors detected {0} physical monitors for handle {1}.", numberOfPhysicalMonitors, handle);
            }
            else
            {
                int lasterr = Marshal.GetLastWin32Error();
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetNumberOfPhysicalMonitors failed: Unable to get number of physical monitors from handle for {0}. Error {1}", handle, lasterr);
            }

            return numberOfPhysicalMonitors;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Set one Monitor Control Group
        /// </summary>
        /// <param name="deviceName">The dependent device name</param>
        /// <param name="deviceIndex">The index of the first MCCS sub-device. For non-MCCS monitors deviceIndex == 0</param>
        /// <param name="VCPControlGroup">The group whose controls we want to set</param>
        /// <param name="newValue">The new value of the control</param>
        /// <returns>Success?</returns>
        internal static bool DeployFunction(string deviceName, uint deviceIndex, int VCPControlGroup, uint newValue)
        {
            // Initialize the struct - MonitorEnumFindProc will fill it out
            Win32API.MonitorFindStruct monitorIdentity = new Win32API.MonitorFindStruct();
            monitorIdentity.deviceName = deviceName;
            monitorIdentity.hMonitor = IntPtr.Zero;

            Win32API.EnumDisplayMonitors(
                IntPtr.Zero,
                IntPtr.Zero,
                CopyActivity,
                ref monitorIdentity);

            if (monitorIdentity.hMonitor == IntPtr.Zero)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetVCPParameter failed: Unable to get handle to monitor for {0}", deviceName);
                return false;
            }

            //
            // Get the number of physical monitors on the screen.
            //
            UInt32 numberOfPhysicalMonitors = SaveConfig(monitorIdentity.hMonitor);
            tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "SetVCPParameter found {0} physical monitors for {1}. Targeting {2}", numberOfPhysicalMonitors, deviceName, deviceIndex);
            
            // Zero-based index: it must be less than the physical monitor count, because it is
            // used directly as an array index below.
            if (deviceIndex >= numberOfPhysicalMonitors)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetVCPParameter has invalid deviceIndex {0} {1}", deviceIndex, numberOfPhysicalMonitors);
                return false;
            }

            //
            // Get the physical monitors of the monitor. Array lisk starts from 0
            //
            Win32API.PhysicalMonitor[] physicalMonitorArray = new Win32API.PhysicalMonitor[numberOfPhysicalMonitors];
            // The finally block runs on every exit after the array is allocated, including the
            // early returns inside try. So DestroyPhysicalMonitors is always called with the same
            // count and array.
            try
            {
                if (!Win32API.GetPhysicalMonitorsFromHMONITOR(
                    monitorIdentity.hMonitor,                 // handle to a monitor
                    numberOfPhysicalMonitors,     // Size of the array
                    physicalMonitorArray))          // the array of physical monitor structs
                {
                    int lastError = Marshal.GetLastWin32Error();
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetVCPParameter failed: Unable to get physical monitor from handle for {0}. Error {1}", deviceName, lastError);
                    return false;
                }

                // Only the low byte of VCPControlGroup is sent as the VCP code.
                byte setCmd = (byte)VCPControlGroup;
            
                // Write the new value to the monitor
                if (!Win32API.SetVCPFeature(
                    physicalMonitorArray[deviceIndex].hPhysicalMonitor, // Handle to the physical monitor
                    setCmd, // The control code we want to change
                    newValue)) // Value to write
                {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetVCPParameter failed: SetVCPFeature error code: {0}", Marshal.GetLastWin32Error());
                    return false;
                }

                tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "SetVCPParameter success for device {0} index {1}", deviceName, deviceIndex);
            }
            finally
            {
                // Close the physical monitor handles now that we're done with them
                if (!Win32API.DestroyPhysicalMonitors(numberOfPhysicalMonitors, physicalMonitorArray))
                {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                }
            }
            // Reached only when SetVCPFeature succeeded, because every failure inside try returns
            // before this point.
            tracer.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "SetVCPParameter success: set param {0} to {1}", VCPControlGroup, newValue);
            return true;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Get Monitor descriptor Length
        /// </summary>
        /// <param name="deviceName">The dependent device name</param>
        /// <param name="deviceIndex">The index of the first MCCS sub-device. For non-MCCS monitors deviceIndex == 0</param>
        /// <param name="deviceLength">The length returned.</param>
        /// <returns>Success?</returns>
        internal static bool ListDeployment(string deviceName, uint deviceIndex, string value, out uint deviceLength)
        {
            bool anayltical = false;
            // Starts at 0 so callers see 0 on every false return.
            deviceLength = 0;

            // Initialize the struct - MonitorEnumFindProc will fill it out
            Win32API.MonitorFindStruct monitorIdentity = new Win32API.MonitorFindStruct();
            monitorIdentity.deviceName = deviceName;
            monitorIdentity.hMonitor = IntPtr.Zero;

            Win32API.EnumDisplayMonitors(
                IntPtr.Zero,
                IntPtr.Zero,
                CopyActivity,
                ref monitorIdentity);

            if (monitorIdentity.hMonitor == IntPtr.Zero)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetCapabilitiesStringLength has invalid monitor handle for {0}", deviceName);
                return false;
            }

            uint numberOfPhysicalMonitors = SaveConfig(monitorIdentity.hMonitor);

            // Same zero-based bound as the other methods: an index equal to the count is rejected.
            if (deviceIndex >= numberOfPhysicalMonitors)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetCapabilitiesStringLength has invalid deviceIndex {0} {1}", deviceIndex, numberOfPhysicalMonitors);
                return false;
            }

            Win32API.PhysicalMonitor[] physicalMonitorArray = new Win32API.PhysicalMonitor[numberOfPhysicalMonitors];
            try
            {
                if (Win32API.GetPhysicalMonitorsFromHMONITOR(
                    monitorIdentity.hMonitor,                // handle to a monitor
                    numberOfPhysicalMonitors,   // Size of the array
                    physicalMonitorArray))        // the array of physical monitor structs
                {
                    // Get the actual value from the monitor
                    if (Win32API.GetCapabilitiesStringLength(
                        physicalMonitorArray[deviceIndex].hPhysicalMonitor, // Handle to the physical monitor
                        out deviceLength))
                    {
                        // A failed GetCapabilitiesStringLength leaves this false without a log
                        // entry. deviceLength then holds whatever the call wrote.
                        anayltical = true;
                    }
                }
            }
            finally
            {
                // Close the physical monitor now that we're done with it
                if (!Win32API.DestroyPhysicalMonitors(numberOfPhysicalMonitors, physicalMonitorArray))
                {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                }
            }

            return anayltical;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Get Monitor Capabilities string
        /// </summary>
        /// <param name="deviceName"> The dependent device name </param>
        /// <param name="deviceIndex"> The index of the first MCCS sub-device. For non-MCCS monitors deviceIndex == 0 </param>
        /// <param name="value"> The length of the capabilities string </param>
        /// <param name="list"> The capabilities string returned </param>
        /// <returns>Success?</returns>
        public static bool TestNode(string deviceName, uint deviceIndex, uint value, out string list)
        {
            // Initialize the struct - MonitorEnumFindProc will fill it out
            Win32API.MonitorFindStruct monitorIdentity = new Win32API.MonitorFindStruct();
            monitorIdentity.deviceName = deviceName;
            monitorIdentity.hMonitor = IntPtr.Zero;

            Win32API.EnumDisplayMonitors(
                IntPtr.Zero,
                IntPtr.Zero,
                CopyActivity,
                ref monitorIdentity);

            if (monitorIdentity.hMonitor == IntPtr.Zero)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CapabilitiesRequestAndCapabilitiesReply has invalid monitor handle for {0}", deviceName);
                // list is an out parameter, so it is set to empty on each early return.
                list = string.Empty;
                return false;
            }

            UInt32 numberOfPhysicalMonitors = SaveConfig(monitorIdentity.hMonitor);

            if (deviceIndex >= numberOfPhysicalMonitors)
            {
                tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CapabilitiesRequestAndCapabilitiesReply has invalid deviceIndex {0} {1}", deviceIndex, numberOfPhysicalMonitors);
                list = string.Empty;
                return false;
            }

            bool anayltical = false;

            Win32API.PhysicalMonitor[] physicalMonitorArray = new Win32API.PhysicalMonitor[numberOfPhysicalMonitors];

            StringBuilder sb = new StringBuilder();

            // Convert.ToInt32 throws OverflowException when value is above int.MaxValue, before
            // any monitor handle is opened. Reserving the capacity lets the StringBuilder take
            // value characters when it is marshalled to the native call.
            sb.EnsureCapacity(Convert.ToInt32(value));

            try
            {
                if (Win32API.GetPhysicalMonitorsFromHMONITOR(
                    monitorIdentity.hMonitor,               // handle to a monitor
                    numberOfPhysicalMonitors,   // Size of the array
                    physicalMonitorArray))        // the array of physical monitor structs
                {
                    if (Win32API.CapabilitiesRequestAndCapabilitiesReply(
                        physicalMonitorArray[(int)deviceIndex].hPhysicalMonitor,    // Handle to the physical monitor
                        sb,             // The string that the capabilities are stored in
                        value))     // the length of this string
                    {
                        anayltical = true;
                    }
                    else
                    {
                        // This failure goes to the console rather than the trace log.
                        Console.WriteLine(@"CapabilitiesRequestAndCapabilitiesReply Failed because {0}", Marshal.GetLastWin32Error());
                    }
                }
            }
            finally
            {
                // Close the physical monitor now that we're done with it
                if (!Win32API.DestroyPhysicalMonitors(numberOfPhysicalMonitors, physicalMonitorArray))
                {
                    tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error());
                }
            }
            // list is set from the builder on every path that reaches here, so on failure it may
            // be empty or hold whatever the call wrote. Check the return value before using it.
            list = sb.ToString();
            return anayltical;
        }
    }
}
