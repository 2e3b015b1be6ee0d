/*
 * Wraps Windows display-configuration and monitor-control (DDC/CI VCP) calls behind static helpers
 * that log through one shared trace source. Four lookup methods fill a device-info header, pass
 * the struct by ref to a DisplayConfigGet* call, log the outcome and return the struct on both
 * paths. The monitor-control methods share one sequence. They resolve a GDI device name to an
 * HMONITOR by running EnumDisplayMonitors with ViewDockingPane as the callback, count its physical
 * monitors with DeployControl and range-check deviceIndex. They then fetch the physical monitor
 * handles, make a single VCP or capabilities call, and release the handles in a finally block.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using static PRIRORA.ScreenConfigurationLib.Win32API;

namespace ScreenConfigurationLib
{
    /// <summary>
    /// Class containing pinvokes for calling into the Win32API.
    /// </summary>
    internal static class Registry
    {
        /// <summary>
        /// Single trace source named "Win32Calls", created with SourceLevels.Warning and shared by
        /// every method here, including the enumeration callback.
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource log = new PRIRORA.Severity.SeverityTraceSource( "Win32Calls", SourceLevels.Warning );

        /// <summary>
        /// Call DisplayConfigGetSourceDeviceName to lookup a monitors name by id and Adapter id.
        /// </summary>
        /// <param name="adapterId">The identifier of the adapter</param>
        /// <param name="id">The identifier of the logical monitor</param>
        /// <returns>DisplayConfigSourceDeviceName</returns>
        internal static DisplayConfigSourceDeviceName DeployConnection( LUID adapterId, uint id )
        {
            DisplayConfigSourceDeviceName deviceName;

            // The header tells the native call which record to fill (SourceName) and how big the
            // buffer is; size is the marshaled size of the whole struct, so it must change if the
            // struct layout changes.
            deviceName            = new()
                                   {
                                       header =
                                       {
                                           type      = DisplayConfigDeviceInfoType.SourceName,
                                           size      = (uint)Marshal.SizeOf( typeof( DisplayConfigSourceDeviceName ) ),
                                           adapterId = adapterId,
                                           id        = id
                                       }
                                   };

            // The error code is only logged; deviceName is returned whether or not the call
            // succeeded, so callers get no success flag from this method.
            var errorCode = DisplayConfigGetSourceDeviceName( ref deviceName );
            if ( ERROR_SUCCESS != errorCode )
            {
                log.TraceEvent( TraceEventType.Error, 0, "Error in GetSourceDeviceName error code {0}", errorCode );
            }
            else
            {
                // Only the GDI device name is logged on success, for example a name that
                // ViewDockingPane can later match against MonitorInfoEx.szDevice.
                log.TraceEvent( TraceEventType.Verbose, 0, "GetSourceDeviceName = {0}", deviceName.viewGdiDeviceName );
            }

            return deviceName;
        }

        /// <summary>
        /// Call DisplayConfigGetTargetDeviceName to lookup TargetDeviceName by id and Adapter id.
        /// </summary>
        /// <param name="adapterId">The identifier of the adapter</param>
        /// <param name="id">The identifier of the logical monitor</param>
        /// <returns>DisplayConfigTargetDeviceName</returns>
        internal static DisplayConfigTargetDeviceName QuoteAction( LUID adapterId, uint id )
        {
            DisplayConfigTargetDeviceName deviceName;

            // Same pattern as DeployConnection, but the header type TargetName selects target
            // (monitor-side) information for the given adapter and id.
            deviceName            = new()
                                   {
                                       header =
                                       {
                                           type      = DisplayConfigDeviceInfoType.TargetName,
                                           size      = (uint)Marshal.SizeOf( typeof( DisplayConfigTargetDeviceName ) ),
                                           adapterId = adapterId,
                                           id        = id
                                       }
                                   };

            // The struct is returned on both paths; a failure shows only in the Error trace entry.
            var errorCode = DisplayConfigGetTargetDeviceName( ref deviceName );
            if ( ERROR_SUCCESS != errorCode )
            {
                log.TraceEvent( TraceEventType.Error, 0, "Error in GetTargetDeviceName error code {0}", errorCode );
            }
            else
            {
                log.TraceEvent( TraceEventType.Verbose, 0, "GetTargetDeviceName: {0}", deviceName );
            }

            return deviceName;
        }

        /// <summary>
        /// Call DisplayConfigGetAdapterName to lookup the AdapterDevicePath by id and Adapter id.
        /// </summary>
        /// <param name="adapterId">The identifier of the adapter</param>
        /// <param name="id">The identifier of the logical monitor</param>
        /// <returns>DisplayConfigAdapterName</returns>
        internal static DisplayConfigAdapterName AddOutline( LUID adapterId, uint id )
        {
            DisplayConfigAdapterName adapterName;

            // Header type AdapterName asks for the adapter's device path; id is still set in the
            // header alongside the adapter LUID.
            adapterName           = new()
                                   {
                                       header =
                                       {
                                           type      = DisplayConfigDeviceInfoType.AdapterName,
                                           size      = (uint)Marshal.SizeOf( typeof( DisplayConfigAdapterName ) ),
                                           adapterId = adapterId,
                                           id        = id
                                       }
                                   };

            // On failure the struct goes back to the caller with the error only written to the
            // log.
            var errorCode = DisplayConfigGetAdapterName( ref adapterName );
            if ( ERROR_SUCCESS != errorCode )
            {
                log.TraceEvent( TraceEventType.Error, 0, "Error in GetAdapterName error code {0}", errorCode );
            }
            else
            {
                log.TraceEvent( TraceEventType.Verbose, 0, "GetAdapterName: {0}", adapterName.adapterDevicePath );
            }

            return adapterName;
        }

        /// <summary>
        /// Call DisplayConfigGetTargetPreferredMode to lookup the TargetPrefferedMode by id and Adapter id.
        /// </summary>
        /// <param name="adapterId">The identifier of the adapter</param>
        /// <param name="id">The identifier of the logical monitor</param>
        /// <returns>DisplayConfigTargetPreferredMode</returns>
        internal static DisplayConfigTargetPreferredMode ToggleDeployment( LUID adapterId, uint id )
        {
            DisplayConfigTargetPreferredMode preferredMode;

            // The enum member is spelled TargetPrefferedMode, and the header type must use that
            // name as it stands.
            preferredMode         = new()
                                   {
                                       header =
                                       {
                                           type      = DisplayConfigDeviceInfoType.TargetPrefferedMode,
                                           size      = (uint)Marshal.SizeOf( typeof( DisplayConfigTargetPreferredMode ) ),
                                           adapterId = adapterId,
                                           id        = id
                                       }
                                   };

            // As with the other lookups, the error code is logged and the struct returned
            // regardless of the result.
            var errorCode = DisplayConfigGetTargetPreferredMode( ref preferredMode );
            if ( ERROR_SUCCESS != errorCode )
            {
                log.TraceEvent( TraceEventType.Error, 0, "Error in GetPreferredMode error code {0}", errorCode );
            }
            else
            {
                log.TraceEvent( TraceEventType.Verbose, 0, "GetPreferredMode: {0}", preferredMode );
            }

            return preferredMode;
        }

        /// <summary>
        /// This method matches monitors for settings.
        /// </summary>
        /// <param name="hMonitor">Handle to monitor</param>
        /// <param name="hdcMonitor">Always IntPtr.Zero</param> 
        /// <param name="monitorRect">Monitor rectangle, unused</param>
        /// <param name="findStruct">Pass a valid device name to match and it will assign a device handle (hMonitor) if the device is matched</param>
        /// <returns><b>true</b> if <b>MonitorFindStruct</b> is empty.
        /// <b>false</b> if match found</returns>
        internal static bool ViewDockingPane( IntPtr hMonitor, IntPtr hdcMonitor, ref RECT monitorRect
                                            , ref MonitorFindStruct findStruct )
        {
            // The size field must be set to the marshaled size before GetMonitorInfo, so the call
            // fills the extended layout that carries szDevice.
            MonitorInfoEx info = new();
            info.size = (uint)Marshal.SizeOf( info );

            // If search device has no device, just return true. I think it should return false, but leave as is, since other clients might depend on this.
            if ( string.IsNullOrEmpty( findStruct.deviceName ) )
            {
                // Returning true keeps EnumDisplayMonitors visiting monitors; with an empty name
                // nothing matches, so findStruct.hMonitor keeps the value the caller put in it.
                return true;
            }

            if ( GetMonitorInfo( hMonitor, ref info ) )
            {
                // string.Equals here is an ordinal, case-sensitive comparison, so the search name
                // must exactly match the szDevice text Windows reports.
                if ( findStruct.deviceName.Equals( info.szDevice ) )
                {
                    // Writing the handle back through the ref parameter is how the callers learn
                    // the result; they check hMonitor against IntPtr.Zero afterwards.
                    findStruct.hMonitor = hMonitor;
                    log.TraceEvent( TraceEventType.Verbose, 0, "MonitorEnumFindProc found monitor: {0}", findStruct.deviceName );
                    // Returning false stops the enumeration, so the first monitor whose device
                    // name matches wins.
                    return false;
                }
            }
            else
            {
                // A GetMonitorInfo failure is logged, and the enumeration then continues with the
                // next monitor rather than aborting.
                log.TraceEvent( TraceEventType.Error, 0, "MonitorEnumFindProc failed to find screen {0}: code {1}", findStruct.deviceName
                              , Marshal.GetLastWin32Error() );
            }

            return true;
        }

        /// <summary>
        /// Reads one VCP feature from a physical monitor. currentValue gets the current setting and
        /// version gets the feature's maximum value; both are 0 when the method returns false.
        /// </summary>
        internal static bool SearchBitmap( string deviceName, uint deviceIndex, int vcpCode, out uint currentValue
                                         , out uint version )
        {
            currentValue = 0;
            version = 0;
            bool          retVal  = false;
            // hMonitor starts at IntPtr.Zero, so it is still zero after enumeration only when no
            // monitor matched deviceName.
            MonitorFindStruct token   = new() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            EnumDisplayMonitors( IntPtr.Zero, IntPtr.Zero, ViewDockingPane, ref token );

            // An unmatched name falls through to return false without writing any log entry.
            if ( token.hMonitor != IntPtr.Zero )
            {
                uint  number_of_physical_monitors = DeployControl( token.hMonitor );

                // deviceIndex is zero-based. With 2 physical monitors, indexes 0 and 1 pass and 2
                // is rejected; a count of 0 rejects every index.
                if ( deviceIndex >= number_of_physical_monitors )
                {
                    log.TraceEvent( TraceEventType.Error, 0, "GetVCPParameter has invalid deviceIndex {0} {1}", deviceIndex, number_of_physical_monitors );
                    return false;
                }

                // The array is allocated before the try so that the finally block can pass the
                // same array and count to DestroyPhysicalMonitors.
                PhysicalMonitor[] pPhyMonitor = new PhysicalMonitor[number_of_physical_monitors];

                try
                {
                    if ( GetPhysicalMonitorsFromHMONITOR( token.hMonitor, number_of_physical_monitors, pPhyMonitor ) )
                    {
                        PhysicalMonitor physical_monitor   = pPhyMonitor[deviceIndex];
                        var             vcp_code_type = new VirtualControlPanelType();

                        // Only the low byte of vcpCode is sent, so a value above 255 is truncated;
                        // 0x110 would be sent as 0x10.
                        byte vcp_code = (byte)vcpCode;

                        if ( GetVCPFeatureAndVCPFeatureReply( physical_monitor.hPhysicalMonitor, vcp_code, out vcp_code_type, out uint current, out uint maximum ) )
                        {
                            currentValue = current;
                            // The reply's maximum value is what callers receive through the out
                            // parameter named version.
                            version      = maximum;
                            retVal = true;
                        }
                        else
                        {
                            {
                                log.TraceEvent( TraceEventType.Error, 0, "GetVCPFeatureAndVCPFeatureReply failed, error code: {0}", Marshal.GetLastWin32Error() );
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every path after allocation, including when
                    // GetPhysicalMonitorsFromHMONITOR failed, so the physical monitor handles are
                    // released before returning.
                    if ( !DestroyPhysicalMonitors( number_of_physical_monitors, pPhyMonitor ) )
                    {
                        log.TraceEvent( TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error() );
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the physical monitor count for an HMONITOR; the count is returned whether or not
        /// the query succeeded, and callers compare deviceIndex against it.
        /// </summary>
        private static uint DeployControl( IntPtr hMonitor )
        {
            uint number_of_physical_monitors;
            if ( GetNumberOfPhysicalMonitorsFromHMONITOR( hMonitor, out number_of_physical_monitors ) )
            {
                // Logged at Information level because the count is useful for diagnosing
                // deviceIndex range errors in the callers.
                log.TraceEvent( TraceEventType.Information, 0, "GetNumberOfPhysicalMonitors detected {0} physical monitors for handle {1}.", number_of_physical_monitors, hMonitor );
            }
            else
            {
                int error = Marshal.GetLastWin32Error();
                log.TraceEvent( TraceEventType.Error, 0, "GetNumberOfPhysicalMonitors failed: Unable to get number of physical monitors from handle for {0}. Error {1}", hMonitor, error );
            }

            return number_of_physical_monitors;
        }

        /// <summary>
        /// Writes value to VCP feature vcpCode on the physical monitor at deviceIndex under
        /// deviceName. It returns true only when SetVCPFeature succeeds, and logs each failure
        /// step.
        /// </summary>
        internal static bool ClosePane( string deviceName, uint deviceIndex, int vcpCode, uint value )
        {
            MonitorFindStruct token   = new() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            EnumDisplayMonitors( IntPtr.Zero, IntPtr.Zero, ViewDockingPane, ref token );
            // Unlike SearchBitmap, an unmatched device name is logged here before returning false.
            if ( token.hMonitor == IntPtr.Zero )
            {
                log.TraceEvent( TraceEventType.Error, 0, "SetVCPParameter failed: Unable to get handle to monitor for {0}", deviceName );
                return false;
            }

            uint  number_of_physical_monitors = DeployControl( token.hMonitor );
            log.TraceEvent( TraceEventType.Verbose, 0, "SetVCPParameter found {0} physical monitors for {1}. Targeting {2}", number_of_physical_monitors, deviceName, deviceIndex );

            // Same zero-based range check as SearchBitmap; it must come before the array index at
            // pPhyMonitor[deviceIndex].
            if ( deviceIndex >= number_of_physical_monitors )
            {
                log.TraceEvent( TraceEventType.Error, 0, "SetVCPParameter has invalid deviceIndex {0} {1}", deviceIndex, number_of_physical_monitors );
                return false;
            }

            PhysicalMonitor[] pPhyMonitor = new PhysicalMonitor[number_of_physical_monitors];

            try
            {
                // The early return inside try still runs the finally block, so handles are
                // released even when fetching them failed.
                if ( !GetPhysicalMonitorsFromHMONITOR( token.hMonitor, number_of_physical_monitors, pPhyMonitor ) )
                {
                    int error = Marshal.GetLastWin32Error();
                    log.TraceEvent( TraceEventType.Error, 0, "SetVCPParameter failed: Unable to get physical monitor from handle for {0}. Error {1}", deviceName, error );
                    return false;
                }

                // As in SearchBitmap, vcpCode is cast to byte, so only its low eight bits reach
                // the monitor.
                if ( !SetVCPFeature( pPhyMonitor[deviceIndex].hPhysicalMonitor, (byte)vcpCode, value ) )
                {
                    log.TraceEvent( TraceEventType.Error, 0, "SetVCPParameter failed: SetVCPFeature error code: {0}", Marshal.GetLastWin32Error() );
                    return false;
                }

                log.TraceEvent( TraceEventType.Verbose, 0, "SetVCPParameter success for device {0} index {1}", deviceName, deviceIndex );
            }
            finally
            {
                if ( !DestroyPhysicalMonitors( number_of_physical_monitors, pPhyMonitor ) )
                {
                    log.TraceEvent( TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error() );
                }
            }
            // Reached only after a successful set, because every failure path has already
            // returned; it runs after the handles have been released.
            log.TraceEvent( TraceEventType.Information, 0, "SetVCPParameter success: set param {0} to {1}", vcpCode, value );
            return true;
        }

        /// <summary>
        /// Gets the length of the monitor's capabilities string for the physical monitor at
        /// deviceIndex; length stays 0 on the early-return paths, and the reserved parameter is not
        /// read.
        /// </summary>
        internal static bool FindQueue( string deviceName, uint deviceIndex, string reserved, out uint length )
        {
            bool retVal = false;
            length = 0;

            MonitorFindStruct token = new() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            EnumDisplayMonitors( IntPtr.Zero, IntPtr.Zero, ViewDockingPane, ref token );

            if ( token.hMonitor == IntPtr.Zero )
            {
                log.TraceEvent( TraceEventType.Error, 0, "GetCapabilitiesStringLength has invalid monitor handle for {0}",
                                deviceName );
                return false;
            }

            uint number_of_physical_monitors = DeployControl( token.hMonitor );
            if ( deviceIndex >= number_of_physical_monitors )
            {
                log.TraceEvent( TraceEventType.Error, 0, "GetCapabilitiesStringLength has invalid deviceIndex {0} {1}", deviceIndex, number_of_physical_monitors );
                return false;
            }

            PhysicalMonitor[] pPhyMonitor = new PhysicalMonitor[number_of_physical_monitors];
            try
            {
                // The && short-circuits, so the length is requested only after the handles were
                // obtained; neither failure is logged here, only the return value shows it.
                if ( GetPhysicalMonitorsFromHMONITOR( token.hMonitor, number_of_physical_monitors, pPhyMonitor ) &&
                     GetCapabilitiesStringLength( pPhyMonitor[deviceIndex].hPhysicalMonitor, out length ) )
                {
                    retVal = true;
                }
            }
            finally
            {
                if ( !DestroyPhysicalMonitors( number_of_physical_monitors, pPhyMonitor ) )
                {
                    log.TraceEvent( TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error() );
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads the capabilities string of the physical monitor at deviceIndex into capabilities.
        /// The length argument gives the buffer size, such as the value FindQueue returns;
        /// capabilities is empty on the early-return paths.
        /// </summary>
        public static bool ChangeActivity( string deviceName, uint deviceIndex, uint length, out string capabilities )
        {
            MonitorFindStruct token = new() {deviceName = deviceName, hMonitor = IntPtr.Zero};
            EnumDisplayMonitors( IntPtr.Zero, IntPtr.Zero, ViewDockingPane, ref token );

            if ( token.hMonitor == IntPtr.Zero )
            {
                log.TraceEvent( TraceEventType.Error, 0, "CapabilitiesRequestAndCapabilitiesReply has invalid monitor handle for {0}", deviceName );
                capabilities = string.Empty;
                return false;
            }

            uint number_of_physical_monitors = DeployControl( token.hMonitor );
            if ( deviceIndex >= number_of_physical_monitors )
            {
                log.TraceEvent( TraceEventType.Error, 0, "CapabilitiesRequestAndCapabilitiesReply has invalid deviceIndex {0} {1}", deviceIndex,
                                number_of_physical_monitors );
                capabilities = string.Empty;
                return false;
            }

            bool          exitCode = false;
            PhysicalMonitor[] phum     = new PhysicalMonitor[number_of_physical_monitors];

            StringBuilder capabilitiesString = new();
            // Convert.ToInt32 throws OverflowException when length exceeds int.MaxValue; otherwise
            // the builder is pre-sized so the native call has room for the reply.
            _ = capabilitiesString.EnsureCapacity( Convert.ToInt32( length ) );

            try
            {
                if ( GetPhysicalMonitorsFromHMONITOR( token.hMonitor, number_of_physical_monitors, phum ) )
                {
                    // The builder is marshaled as the output buffer and length as its size, so
                    // length must cover the full capabilities reply.
                    if ( CapabilitiesRequestAndCapabilitiesReply( phum[deviceIndex].hPhysicalMonitor, capabilitiesString, length ) )
                    {
                        exitCode = true;
                    }
                    else
                    {
                        // This failure goes to the console rather than the trace source that the
                        // other failures use.
                        Console.WriteLine( "CapabilitiesRequestAndCapabilitiesReply Failed because {0}", Marshal.GetLastWin32Error() );
                    }
                }
            }
            finally
            {
                // Releases the handles on every path after allocation, including when the
                // capabilities call failed.
                if ( !DestroyPhysicalMonitors( number_of_physical_monitors, phum ) )
                {
                    log.TraceEvent( TraceEventType.Error, 0, "DestroyPhysicalMonitors failed : error code: {0}", Marshal.GetLastWin32Error() );
                }
            }

            // capabilities takes whatever the builder holds, so after a failed call it may be
            // empty even though the out parameter is always assigned.
            capabilities = capabilitiesString.ToString();
            return exitCode;
        }
    }
}
