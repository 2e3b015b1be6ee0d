using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading;
using PRIRORA.TalbeVik;

// ReSharper disable InconsistentNaming
namespace PRIRORA.Communication.Ftdi
{
    // NOTE:    Wrapper for FTDI driver on Windows and Driver D2XX on other operating systems.
    //          Wraps only driver methods that are in use by other products
    //          and is therefore a stripped down version of the actual driver implementation.
    //          If required -> extend with missing methods. Use provided helper method to
    //          convert "unmanaged to managed" method signatures.

    /// <summary>Provides a library interop for FTDI D2XX Windows FTDI_Driver typically FTD2XX.dll  OR
    /// D2XX driver install for MacOS, Linux and other Operating Systems
    /// <para> Documentation for the driver can be found here:</para> 
    /// For Windows: http://www.ftdichip.com/FTDrivers.htm  --> "Programmers Guide" 
    /// For other OS: http://www.ftdichip.com/Drivers/link_files/Linux_Mac_Driver_Installation_Guide.pdf
    /// </summary>
    public static class FtdiDriver
    {
        /// <summary>
        /// Only Warning and Error events are emitted at this level. Lower-level traces would need a
        /// different SourceLevels value.
        /// </summary>
        private static readonly Severity.SeverityTraceSource traceSource;
        /// <summary>
        /// Raised with a null sender and EventArgs.Empty on the thread whose driver call failed.
        /// Handlers should not assume any particular thread.
        /// </summary>
        public static EventHandler AccessViolationExceptionCaught;

        /// <summary>
        /// The name carries no extension, so DllImport resolves the platform's own file name.
        /// LibraryIsPresent appends .dll or .dylib itself.
        /// </summary>
        private const string LibraryName = "FTD2XX";

        private static readonly object syncLock;

        /// <summary>
        /// Runs once, before the first use of any member. On non-Windows systems this registers the
        /// vid/pid pairs before any enumeration or open call reaches the driver.
        /// </summary>
        static FtdiDriver()
        {
            traceSource = new Severity.SeverityTraceSource("Communication.FtdiDriver", SourceLevels.Warning);
            syncLock = new object();

            if (!ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                // the Windows library does not support registering vid/pid combinations
                const uint vid = 12777;

                // Each pair is registered independently. A failed pair is only logged, and the
                // loop goes on with the next one.
                foreach (uint pid in new uint[] { 33, 35, 36 })
                { 
                    // If the native library cannot be loaded, SetVidPid catches the exception and
                    // returns FT_OTHER_ERROR, so the static constructor itself does not throw for
                    // that case.
                    FT_STATUS status = SetVidPid(vid, pid);
                    if (status != FT_STATUS.FT_OK)
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0,
                            string.Format("Ftdi failed to register vid 0x{0:x4} and pid 0x{1:x4}", 
                            vid, pid));
                    }
                }
            }
        }

        /// <summary>Checks existence of Ftdi Driver</summary>
        /// <returns>True if driver library is found</returns>
        public static bool LibraryIsPresent()
        {
            // Every platform other than Windows and macOS returns false.
            bool exists = false;
            // filePath stays empty on an unknown platform, so only the platform warning is logged
            // there, not the "unable to find" warning.
            string filePath = string.Empty;

            if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
            {
                string libraryName = LibraryName + ".dll";
                // On Windows the driver is expected in the system folder, not next to the
                // application.
                filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), libraryName);
                exists = File.Exists(filePath);
            }
            else if (ProcessUtil.SoftwarePlatform.IsMacOS())
            {
                string libraryName = LibraryName + ".dylib";
                // On macOS the library is looked up in the application's base directory.
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, libraryName);
                exists = File.Exists(filePath);
            }
            else
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Ftdi Driver is unable to determine the os platform");
            }

            if (!exists && !string.IsNullOrEmpty(filePath))
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Ftdi unable to find library in '" + filePath + "'");
            }

            return exists;
        }

        /// <summary>Setting VID and PID for non-windows ftdi_sio driver</summary>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS SetVidPid(uint vid, uint pid)
        {
            // HandleProcessCorruptedStateExceptions lets this catch block see an
            // AccessViolationException raised in native code. Without it the runtime would end the
            // process instead. Every wrapper below follows the same pattern and returns
            // FT_OTHER_ERROR instead of throwing.
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Windows Ftdi library does not support setting vid and pid.");
                    // On Windows the driver is never called, and FT_NOT_SUPPORTED tells it apart
                    // from a real driver failure.
                    return FT_STATUS.FT_NOT_SUPPORTED;
                }

                return NativeMethods.FT_SetVIDPID(vid, pid);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("FT_SetVIDPID failed with {0}", e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Returns the driver version number of Ftdi driver.</summary>
        /// <param name="deviceHandle">The open device handle</param>
        /// <param name="driverVersion">The version number of the driver.</param>
        /// <returns>Status for operation.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS GetDriverVersion(IntPtr deviceHandle, ref UInt32 driverVersion)
        {
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    // Only Windows reaches the driver. Other platforms return FT_NOT_SUPPORTED and
                    // leave driverVersion unchanged.
                    return NativeMethods.FT_GetDriverVersion(deviceHandle, ref driverVersion);
                }
                traceSource.TraceEvent(TraceEventType.Warning, 0, "GetDriverVersion is only supported on Windows.");
                return FT_STATUS.FT_NOT_SUPPORTED;
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("FT_GetDriverVersion failed with {0}", e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Returns the version number of the library.</summary>
        /// <param name="libraryVersion">The library version number.</param>
        /// <returns>Status for operation.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS GetLibraryVersion(ref UInt32 libraryVersion)
        {
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    // Only Windows reaches the driver. Other platforms return FT_NOT_SUPPORTED and
                    // leave libraryVersion unchanged.
                    return NativeMethods.FT_GetLibraryVersion(ref libraryVersion);
                }
                traceSource.TraceEvent(TraceEventType.Warning, 0, "GetLibraryVersion is only supported on Windows.");
                return FT_STATUS.FT_NOT_SUPPORTED;
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("GetLibraryVersion failed with {0}", e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Returns information about devices attached to the system.
        /// </summary>
        /// <param name="deviceInfos">List of devices on the port</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS GetDeviceList(List<FT_DEVICE_LIST_INFO_NODE> deviceInfos)
        {
            try
            {
                // The list is cleared before the lock and before any driver call, so callers get
                // an empty list on every failure path, including exceptions.
                deviceInfos.Clear();

                // Building the driver's info list and reading entries by index share one lock with
                // open and close. Another thread could otherwise rebuild the list between the
                // count and the detail calls, or change an entry's opened state, so the indices
                // would no longer match.
                lock (syncLock)
                {
                    // First call: get amount of attached devices
                    UInt32 deviceCount = 0;
                    FT_STATUS status = NativeMethods.FT_CreateDeviceInfoList(ref deviceCount);
                    if (status != FT_STATUS.FT_OK)
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0,
                            string.Format("Failed to get create device info list with {0}", status));
                        return status;
                    }

                    if (deviceCount > 0)
                    {
                        // create buffer for device serial and description strings
                        byte[] serialNumberBuffer = new byte[FT_DEVICE_LIST_INFO_NODE.SerialNumberLengthMax];
                        byte[] descriptionBuffer = new byte[FT_DEVICE_LIST_INFO_NODE.DescriptionLengthMax];

                        // get info about devices
                        for (UInt32 i = 0; i < deviceCount; i++)
                        {
                            FT_DEVICE_LIST_INFO_NODE listInfoNode = new FT_DEVICE_LIST_INFO_NODE();
                            FT_STATUS infoStatus = NativeMethods.FT_GetDeviceInfoDetail(i, ref listInfoNode.Flags, ref listInfoNode.Type,
                                ref listInfoNode.ID, ref listInfoNode.LocId,
                                serialNumberBuffer, descriptionBuffer, ref listInfoNode.DeviceHandle);
                            if (infoStatus != FT_STATUS.FT_OK)
                            {
                                traceSource.TraceEvent(TraceEventType.Warning, 0,
                                    string.Format("Failed to get device info with {0}", infoStatus));
                                // FTDI is unreliable, try to ignore.
                                continue;
                            }

                            listInfoNode.SerialNumber = BytesToString(serialNumberBuffer);
                            // BytesToString returns null on a conversion failure, and
                            // IsNullOrEmpty treats that the same as an empty serial.
                            if (string.IsNullOrEmpty(listInfoNode.SerialNumber))
                            {
                                traceSource.TraceEvent(TraceEventType.Warning, 0,
                                    "Failed to get valid device serial number");
                                // FTDI is unreliable, try to ignore.
                                continue;
                            }
                            
                            listInfoNode.Description = BytesToString(descriptionBuffer);

                            deviceInfos.Add(listInfoNode);
                        }
                    }

                    // Returns the status of the list creation, so FT_OK is reported even when some
                    // or all entries were skipped.
                    return status;
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("GetDeviceList failed with {0}", e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Opens the device with the passed serial number.</summary>
        /// <param name="serialNumber">The serial of the device to open</param>
        /// <param name="deviceHandle">Resulting device handle of the opened device</param>
        /// <returns>Status for operation.</returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS OpenBySerialNumber(string serialNumber, ref IntPtr deviceHandle)
        {
            try
            {
                // Opening shares the lock with enumeration and Close, so a device cannot be opened
                // while the info list is being built.
                lock (syncLock)
                {
                    // The handle is written only by the driver. On failure the caller should treat
                    // it as not opened and check the status before using it.
                    return NativeMethods.FT_OpenEx(serialNumber, FT_OPEN_FLAGS.FT_OPEN_BY_SERIAL_NUMBER, ref deviceHandle);
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("OpenBySerialNumber on device with serial {0} failed with {1}",
                    serialNumber, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Sets the baud rate for the device.</summary>
        /// <param name="deviceHandle">Handle of the device.</param>
        /// <param name="ddc">DeviceDataCharacteristics for this device.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS SetDataCharacteristics(IntPtr deviceHandle, DeviceDataCharacteristics ddc)
        {
            try
            {
                // The enum's underlying byte values go to the driver unchanged, for example
                // FT_BITS_8 becomes 8 and FT_PARITY_EVEN becomes 2.
                return NativeMethods.FT_SetDataCharacteristics(deviceHandle, (byte) ddc.WordLength, (byte) ddc.StopBits, (byte) ddc.Parity);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetDataCharacteristics on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Sets the flow control for the device</summary>
        /// <param name="deviceHandle">Device handle.</param>
        /// <param name="deviceFlowControl">DeviceFlowControl containing data.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS SetFlowControl(IntPtr deviceHandle, DeviceFlowControl deviceFlowControl)
        {
            try
            {
                // The flow control enum is passed as its 16-bit value, for example FT_FLOW_RTS_CTS
                // becomes 0x0100.
                return NativeMethods.FT_SetFlowControl(deviceHandle, (UInt16) deviceFlowControl.FlowControl,
                    deviceFlowControl.Xon,
                    deviceFlowControl.Xoff);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetFlowControl on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Sets the baud rate for the device.</summary>
        /// <param name="deviceHandle">Handle of the device.</param>
        /// <param name="baudRate">Baud rate to set.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS SetBaudRate(IntPtr deviceHandle, FT_BAUD_RATE baudRate)
        {
            try
            {
                // Each enum value is the rate itself, so FT_BAUD_9600 passes 9600.
                return NativeMethods.FT_SetBaudRate(deviceHandle, (uint) baudRate);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetBaudRate on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Sets the read and write timeouts for the device.</summary>
        /// <param name="deviceHandle">Handle of the device.</param>
        /// <param name="readTimeoutMs"> Read timeout in milliseconds.</param>
        /// <param name="writeTimeoutMs"> Write timeout in milliseconds.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS SetTimeouts(IntPtr deviceHandle, UInt32 readTimeoutMs, UInt32 writeTimeoutMs)
        {
            try
            {
                return NativeMethods.FT_SetTimeouts(deviceHandle, readTimeoutMs, writeTimeoutMs);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetTimeouts on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Set the FTDI latency timer.</summary>
        /// <param name="deviceHandle">Handle of the device.</param>
        /// <param name="latencyMs">Latency time in milliseconds.</param>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS SetLatencyTimer(IntPtr deviceHandle, byte latencyMs)
        {
            try
            {
                return NativeMethods.FT_SetLatencyTimer(deviceHandle, latencyMs);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetLatencyTimer on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Get the current FTDI latency timer settings.</summary>
        /// <param name="deviceHandle">Handle of the device.</param>
        /// <param name="latencyMs">Latency time in milliseconds.</param>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS GetLatencyTimer(IntPtr deviceHandle, ref byte latencyMs)
        {
            try
            {
                return NativeMethods.FT_GetLatencyTimer(deviceHandle, ref latencyMs);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("GetLatencyTimer on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Set the event notification flags for the driver.</summary>
        /// <param name="deviceHandle">Handle of the device</param>
        /// <param name="eventFlags">Events to signal</param>
        /// <param name="eventHandle">Event handle to trigger</param>
        /// <returns></returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS SetEventNotification(IntPtr deviceHandle, FT_EVENT_FLAGS eventFlags,
            EventWaitHandle eventHandle)
        {
            try
            {
                // Passing the SafeWaitHandle keeps the event handle alive for the length of the
                // call. A null eventHandle throws NullReferenceException here, which is caught and
                // reported as FT_OTHER_ERROR.
                return NativeMethods.FT_SetEventNotification(deviceHandle, eventFlags, eventHandle.SafeWaitHandle);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetEventNotification on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Sets the break condition for the device.</summary>
        /// <param name="deviceHandle">Handle of the device.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS SetBreakOn(IntPtr deviceHandle)
        {
            try
            {
                return NativeMethods.FT_SetBreakOn(deviceHandle);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetBreakOn on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                    return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Resets the break condition for the device.</summary>
        /// <param name="deviceHandle">Handle of the device.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS SetBreakOff(IntPtr deviceHandle)
        {
            try
            {
                return NativeMethods.FT_SetBreakOff(deviceHandle);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SetBreakOff on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Halts a driver thread. //e.g. to stop the driver thread and send a cancel io vendor command </summary>
        /// <param name="deviceHandle">Device .</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS StopInTask(IntPtr deviceHandle)
        {
            try
            {
                return NativeMethods.FT_StopInTask(deviceHandle);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("StopInTask on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Restarts the thread that has been stopped.</summary>
        /// <param name="deviceHandle">Device .</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS RestartInTask(IntPtr deviceHandle)
        {
            try
            {
                return NativeMethods.FT_RestartInTask(deviceHandle);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("RestartInTask on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Purges buffers in RX or TX queues.</summary>
        /// <param name="deviceHandle">Device handle.</param>
        /// <param name="purgeFlags">Flags to indicate whether to purge RX and/or TX queues.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS Purge(IntPtr deviceHandle, FT_PURGE_FLAGS purgeFlags = FT_PURGE_FLAGS.FT_PURGE_RX | FT_PURGE_FLAGS.FT_PURGE_TX)
        {
            try
            {
                // With the default flags, both receive and transmit queues are purged.
                return NativeMethods.FT_Purge(deviceHandle, purgeFlags);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("Purge on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Closes an open device.</summary>
        /// <param name="deviceHandle">Handle of device to close.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS Close(IntPtr deviceHandle)
        {
            try
            {
                // Closing shares the lock with open and enumeration, so a handle is not released
                // while the info list is being built.
                lock (syncLock)
                {
                    return NativeMethods.FT_Close(deviceHandle);
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("Close on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Reads a buffer of data from a device.</summary>
        /// <param name="deviceHandle">Device where to receive from.</param>
        /// <param name="dataBuffer">The buffer to receive the data</param>
        /// <param name="numBytesToRead">The number of bytes to be received in one request.</param>
        /// <param name="numBytesRead">The number of bytes actually received in a request.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS Read(IntPtr deviceHandle, byte[] dataBuffer, UInt32 numBytesToRead,
            ref UInt32 numBytesRead)
        {
            try
            {
                // dataBuffer must hold at least numBytesToRead bytes. The array is pinned only for
                // the duration of the call.
                return NativeMethods.FT_Read(deviceHandle, dataBuffer, numBytesToRead, ref numBytesRead);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("Read on device with handle {0} failed with {1}", deviceHandle, e));

                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }


        /// <summary>Writes a buffer of data to a device.</summary>
        /// <param name="deviceHandle">Device where to transmit to.</param>
        /// <param name="dataBuffer">The buffer containing the data</param>
        /// <param name="numBytesToWrite">The number of bytes to be sent in one write request.</param>
        /// <param name="numBytesWritten">The number of bytes actually written.</param>
        /// <returns>FT_STATUS.FT_OK if successful, else error code.</returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS Write(IntPtr deviceHandle, byte[] dataBuffer, UInt32 numBytesToWrite,
            ref UInt32 numBytesWritten)
        {
            try
            {
                // dataBuffer must hold at least numBytesToWrite bytes. numBytesWritten can be less
                // than requested, so callers must check it.
                return NativeMethods.FT_Write(deviceHandle, dataBuffer, numBytesToWrite, ref numBytesWritten);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("Write on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Gets the number of available bytes in the RX buffer.</summary>
        /// <param name="deviceHandle">Device.</param>
        /// <param name="numBytesAvailable">The number of bytes available to be read.</param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS GetRxBytesAvailable(IntPtr deviceHandle, ref uint numBytesAvailable)
        {
            try
            {
                // This calls the same native function as GetQueueStatus and only reports the
                // receive queue count.
                return NativeMethods.FT_GetQueueStatus(deviceHandle, ref numBytesAvailable);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("GetRxBytesAvailable on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Gets the device status including number of characters in the receive queue,
        /// number of characters in the transmit queue, and the current event status.
        /// These numbers do not always match between this method and GetQueueStatus 
        /// when called on the same port over a small duration.</summary>
        /// <param name="deviceHandle">Device.</param>
        /// <param name="amountInRxQueue">The number of characters in the receive queue.</param>
        /// <param name="amountInTxQueue">The number of characters in the transmit queue.</param>
        /// <param name="eventStatus">The current state of the event status.</param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS GetStatus(IntPtr deviceHandle, ref uint amountInRxQueue, ref uint amountInTxQueue,
            ref FT_EVENT_FLAGS eventStatus)
        {
            try
            {
                // The counts can differ from GetQueueStatus read a moment apart, so values from
                // the two calls should not be combined.
                return NativeMethods.FT_GetStatus(deviceHandle, ref amountInRxQueue, ref amountInTxQueue, ref eventStatus);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("GetStatus on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Get the number of bytes in the receive queue.</summary>
        /// <param name="deviceHandle">Device.</param>
        /// <param name="amountInRxQueue">The number of characters waiting to be read in the receive buffer.</param>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS GetQueueStatus(IntPtr deviceHandle, ref uint amountInRxQueue)
        {
            try
            {
                return NativeMethods.FT_GetQueueStatus(deviceHandle, ref amountInRxQueue);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("GetQueueStatus on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Reset the device port.</summary>
        /// <param name="deviceHandle">Device to be reset.</param>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static FT_STATUS ResetDevice(IntPtr deviceHandle)
        {
            try
            {
                return NativeMethods.FT_ResetDevice(deviceHandle);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("ResetDevice on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        /// <summary>Resets the device for the port. </summary>
        /// <param name="deviceHandle">Device on port to be reset.</param>
        /// <returns>Status for the operation.</returns>
        [SecurityCritical, HandleProcessCorruptedStateExceptions]
        public static FT_STATUS ResetPort(IntPtr deviceHandle)
        {
            try
            {
                if (ProcessUtil.SoftwarePlatform.IsWindowsVariant())
                {
                    // Only Windows reaches the driver. Other platforms get FT_NOT_SUPPORTED
                    // without a device call.
                    return NativeMethods.FT_ResetPort(deviceHandle);
                }
                traceSource.TraceEvent(TraceEventType.Warning, 0, "ResetPort is only supported on Windows.");
                return FT_STATUS.FT_NOT_SUPPORTED;
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("ResetPort on device with handle {0} failed with {1}", deviceHandle, e));
                if (e is AccessViolationException)
                {
                    AccessViolationExceptionCaught?.Invoke(null, EventArgs.Empty);
                }
                return FT_STATUS.FT_OTHER_ERROR;
            }
        }

        // ----------------------------------------------------------------------
        // private helper methods
        private static string BytesToString(byte[] bytes)
        {
            try
            {
                // ASCII decoding maps bytes above 127 to '?'. The string is cut at the first NUL,
                // so bytes 'A','B',0,'C' give "AB". Without a NUL the whole buffer is used, for
                // example 16 characters for a serial.
                string result = Encoding.ASCII.GetString(bytes);
                int index = result.IndexOf("\0", StringComparison.Ordinal);
                if (index != -1)
                {
                    result = result.Substring(0, index);
                }
                return result;
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Warning, 0,
                    string.Format("Could not convert bytes to string with {0}", e));
                // Returns null instead of throwing, so one unreadable entry cannot abort the
                // device loop.
                return null;
            }
        }

        // ----------------------------------------------------------------------
        // public data structures
        public class FT_DEVICE_LIST_INFO_NODE
        {
            /// <summary>
            /// These are the sizes of the serial and description buffers handed to
            /// FT_GetDeviceInfoDetail.
            /// </summary>
            public const uint SerialNumberLengthMax = 16;
            public const uint DescriptionLengthMax = 64;

            /// <summary>Device status flags. </summary>
            public FT_DEVICE_INFO_FLAGS Flags; 

            /// <summary>Device type</summary>
            public FT_DEVICE Type;

            /// <summary>Vendor Id and Product Id</summary>
            public UInt32 ID;

            /// <summary>
            /// Shown in hex by ToString. For example LocId 0x1234 prints as 0x00001234.
            /// </summary>
            public UInt32 LocId;

            /// <summary>Device serial number</summary>
            public string SerialNumber;

            /// <summary>Device description</summary>
            public string Description;

            /// <summary>Handle from device driver</summary>
            public IntPtr DeviceHandle;

            public override string ToString()
            {
                // LocId and ID are padded to eight hex digits, and Description and SerialNumber
                // can be null in entries not built by GetDeviceList.
                return string.Format("[{0}] \"{1}\", Serial:{2}, LocId:0x{3:x8}, Id:0x{4:x8}, Flags:{5} Handle[{6}]",
                    Type, Description, SerialNumber, LocId, ID, Flags, DeviceHandle);
            }
        }

        /// <summary> The different characteristics settings for the device. </summary>
        public class DeviceDataCharacteristics
        {
            private FT_DATA_BITS wordLength;
            private FT_STOP_BITS stopBits;
            private FT_PARITY parity;

            public FT_DATA_BITS WordLength { get { return wordLength; } set { wordLength = value; } }
            public FT_STOP_BITS StopBits { get { return stopBits; } set { stopBits = value; } }
            public FT_PARITY Parity { get { return parity; } set { parity = value; } }
        }

        /// <summary>Stores flow control data used in driver calls.</summary>
        public class DeviceFlowControl
        {
            private FT_FLOW_CONTROL flowControl;
            private byte xon;
            private byte xoff;

            public FT_FLOW_CONTROL FlowControl { get { return flowControl; } set { flowControl = value; } }
            public byte Xon { get { return xon; } set { xon = value; } }
            public byte Xoff { get { return xoff; } set { xoff = value; } }

            public override string ToString()
            {
                // Xon and Xoff print in hex, so a value of 17 appears as 11.
                return string.Format("FlowControl: {0} Xon {1:X} Xoff {2:X}", FlowControl, Xon, Xoff);
            }
        }

        // ----------------------------------------------------------------------
        // public enums
        public enum FT_BAUD_RATE : uint
        {
            FT_BAUD_300 = 300,
            FT_BAUD_600 = 600,
            FT_BAUD_1200 = 1200,
            FT_BAUD_2400 = 2400,
            FT_BAUD_4800 = 4800,
            FT_BAUD_9600 = 9600,
            FT_BAUD_14400 = 14400,
            FT_BAUD_19200 = 19200,
            FT_BAUD_38400 = 38400,
            FT_BAUD_57600 = 57600,
            FT_BAUD_115200 = 115200,
            FT_BAUD_230400 = 230400,
            FT_BAUD_460800 = 460800,
            FT_BAUD_921600 = 921600,
        }

        public enum FT_DATA_BITS : byte
        {
            FT_BITS_8 = 8,
            FT_BITS_7 = 7,
        }

        public enum FT_DEVICE : uint
        {
            FT_DEVICE_BM = 0,
            FT_DEVICE_AM = 1,
            FT_DEVICE_100AX = 2,
            FT_DEVICE_UNKNOWN = 3,
            FT_DEVICE_2232C = 4,
            FT_DEVICE_232R = 5,
            FT_DEVICE_2232H = 6,
            FT_DEVICE_4232H = 7,
            FT_DEVICE_232H = 8,
            FT_DEVICE_X_SERIES = 9,
            FT_DEVICE_4222H_0 = 10, // FT4222 mode 0 : 4 * UART
            FT_DEVICE_4222H_1_2 = 11, // FT4222 mode 1 and 2 : 2 * UART and 1 * FIFO
            FT_DEVICE_4222H_3 = 12, // FT4222 mode 3 : 4 * FIFO
            FT_DEVICE_4222_PROG = 13, // FT4222 DEVICE in non-default mode, need to run program to initialize the chip to work as an USB device in default mode.
            FT_DEVICE_900 = 14,
            FT_DEVICE_930 = 15,
            FT_DEVICE_UMFTPD3A = 16,
        }

        /// <summary>
        /// Combinable bits. An entry can be both opened and high speed.
        /// </summary>
        [Flags]
        public enum FT_DEVICE_INFO_FLAGS : uint
        {
            FT_DI_FLAGS_OPENED = 0x00000001 ,
            FT_DI_FLAGS_HISPEED = 0x00000002, 
        }

        [Flags]
        public enum FT_EVENT_FLAGS : uint
        {
            FT_EVENT_RXCHAR = 0x0001,
            FT_EVENT_MODEM_STATUS = 0x0002,
            FT_EVENT_LINE_STATUS = 0x0004,
        }

        /// <summary>
        /// Not marked as flags. Each value is sent to the driver as one setting.
        /// </summary>
        public enum FT_FLOW_CONTROL : ushort
        {
            FT_FLOW_NONE = 0x0000,
            FT_FLOW_RTS_CTS = 0x0100,
            FT_FLOW_DTR_DSR = 0x0200,
            FT_FLOW_XON_XOFF = 0x0400,
        }

        public enum FT_PARITY : byte
        {
            FT_PARITY_NONE = 0,
            FT_PARITY_ODD = 1,
            FT_PARITY_EVEN = 2,
            FT_PARITY_MARK = 3,
            FT_PARITY_SPACE = 4,
        }

        /// <summary>
        /// Combinable bits. The Purge default uses both.
        /// </summary>
        [Flags]
        public enum FT_PURGE_FLAGS : uint
        {
            FT_PURGE_RX = 0x01,
            FT_PURGE_TX = 0x02,
        }

        /// <summary>
        /// FT_OTHER_ERROR is also what every wrapper returns when it catches an exception, so that
        /// value does not always come from the driver.
        /// </summary>
        public enum FT_STATUS : uint
        {
            FT_OK = 0,
            FT_INVALID_HANDLE = 1,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_IO_ERROR = 4,
            FT_INSUFFICIENT_RESOURCES = 5,
            FT_INVALID_PARAMETER = 6,
            FT_INVALID_BAUD_RATE = 7,
            FT_DEVICE_NOT_OPENED_FOR_ERASE = 8,
            FT_DEVICE_NOT_OPENED_FOR_WRITE = 9,
            FT_FAILED_TO_WRITE_DEVICE = 10,
            FT_EEPROM_READ_FAILED = 11,
            FT_EEPROM_WRITE_FAILED = 12,
            FT_EEPROM_ERASE_FAILED = 13,
            FT_EEPROM_NOT_PRESENT = 14,
            FT_EEPROM_NOT_PROGRAMMED = 15,
            FT_INVALID_ARGS = 16,
            FT_NOT_SUPPORTED = 17,
            FT_OTHER_ERROR = 18,
            FT_DEVICE_LIST_NOT_READY = 19,
        }

        public enum FT_STOP_BITS : byte
        {
            FT_STOP_BITS_1 = 0,
            FT_STOP_BITS_2 = 2,
        }

        // ----------------------------------------------------------------------
        // private class NativeMethods (DLL signatures)
        private static class NativeMethods
        {
            [DllImport(LibraryName, EntryPoint = "FT_SetVIDPID")]
            internal static extern FT_STATUS FT_SetVIDPID(uint vid, uint pid);

            [DllImport(LibraryName, EntryPoint = "FT_GetDriverVersion")]
            internal static extern FT_STATUS FT_GetDriverVersion(IntPtr deviceHandle, ref uint driverVersion);

            [DllImport(LibraryName, EntryPoint = "FT_GetLibraryVersion")]
            internal static extern FT_STATUS FT_GetLibraryVersion(ref uint libraryVersion);

            [DllImport(LibraryName, EntryPoint = "FT_CreateDeviceInfoList")]
            internal static extern FT_STATUS FT_CreateDeviceInfoList(ref uint deviceCount);

            [DllImport(LibraryName, EntryPoint = "FT_GetDeviceInfoDetail")]
            internal static extern FT_STATUS FT_GetDeviceInfoDetail(uint index, 
                ref FT_DEVICE_INFO_FLAGS flags, 
                ref FT_DEVICE type, 
                ref uint id, 
                ref uint locId, 
                byte[] serialNumber, 
                byte[] description, 
                ref IntPtr deviceHandle);

            /// <summary>
            /// The serial is marshalled as an 8-bit ANSI string, matching the ASCII decoding used
            /// when listing devices.
            /// </summary>
            [DllImport(LibraryName, EntryPoint = "FT_OpenEx", CharSet = CharSet.Ansi)]
            internal static extern FT_STATUS FT_OpenEx(string serialNumber, 
                FT_OPEN_FLAGS flags, 
                ref IntPtr deviceHandle);

            [DllImport(LibraryName, EntryPoint = "FT_Close")]
            internal static extern FT_STATUS FT_Close(IntPtr deviceHandle);

            [DllImport(LibraryName, EntryPoint = "FT_Read")]
            internal static extern FT_STATUS FT_Read(IntPtr deviceHandle, 
                byte[] dataBuffer,
                uint numBytesToRead, 
                ref uint numBytesRead);

            [DllImport(LibraryName, EntryPoint = "FT_Write")]
            internal static extern FT_STATUS FT_Write(IntPtr deviceHandle, 
                byte[] dataBuffer, 
                uint numBytesToWrite,
                ref uint numBytesWritten);

            [DllImport(LibraryName, EntryPoint = "FT_SetBaudRate")]
            internal static extern FT_STATUS FT_SetBaudRate(IntPtr deviceHandle, uint baudRate);

            [DllImport(LibraryName, EntryPoint = "FT_SetDataCharacteristics")]
            internal static extern FT_STATUS FT_SetDataCharacteristics(IntPtr deviceHandle, 
                byte wordLength, 
                byte stopBits,
                byte parity);

            [DllImport(LibraryName, EntryPoint = "FT_SetFlowControl")]
            internal static extern FT_STATUS FT_SetFlowControl(IntPtr deviceHandle,
                UInt16 flowControl,
                byte xon,
                byte xoff);

            [DllImport(LibraryName, EntryPoint = "FT_SetTimeouts")]
            internal static extern FT_STATUS FT_SetTimeouts(IntPtr deviceHandle, uint readTimeout, uint writeTimeout);

            [DllImport(LibraryName, EntryPoint = "FT_SetLatencyTimer")]
            internal static extern FT_STATUS FT_SetLatencyTimer(IntPtr deviceHandle, byte latency);

            [DllImport(LibraryName, EntryPoint = "FT_GetLatencyTimer")]
            internal static extern FT_STATUS FT_GetLatencyTimer(IntPtr deviceHandle, ref byte latency);

            [DllImport(LibraryName, EntryPoint = "FT_SetEventNotification")]
            internal static extern FT_STATUS FT_SetEventNotification(IntPtr deviceHandle, FT_EVENT_FLAGS eventFlags, 
                SafeHandle eventHandle);

            [DllImport(LibraryName, EntryPoint = "FT_SetBreakOn")]
            internal static extern FT_STATUS FT_SetBreakOn(IntPtr deviceHandle);

            [DllImport(LibraryName, EntryPoint = "FT_SetBreakOff")]
            internal static extern FT_STATUS FT_SetBreakOff(IntPtr deviceHandle);

            [DllImport(LibraryName, EntryPoint = "FT_Purge")]
            internal static extern FT_STATUS FT_Purge(IntPtr deviceHandle, FT_PURGE_FLAGS purgeFlags);

            [DllImport(LibraryName, EntryPoint = "FT_GetQueueStatus")]
            internal static extern FT_STATUS FT_GetQueueStatus(IntPtr deviceHandle, ref uint amountInRxQueue);

            [DllImport(LibraryName, EntryPoint = "FT_GetStatus")]
            internal static extern FT_STATUS FT_GetStatus(IntPtr deviceHandle, 
                ref uint amountInRxQueue, 
                ref uint amountInTxQueue,
                ref FT_EVENT_FLAGS eventStatus);

            [DllImport(LibraryName, EntryPoint = "FT_ResetDevice")]
            internal static extern FT_STATUS FT_ResetDevice(IntPtr deviceHandle);

            [DllImport(LibraryName, EntryPoint = "FT_ResetPort")]
            internal static extern FT_STATUS FT_ResetPort(IntPtr deviceHandle);

            [DllImport(LibraryName, EntryPoint = "FT_StopInTask")]
            internal static extern FT_STATUS FT_StopInTask(IntPtr deviceHandle);

            [DllImport(LibraryName, EntryPoint = "FT_RestartInTask")]
            internal static extern FT_STATUS FT_RestartInTask(IntPtr deviceHandle);
        }

        /// <summary>
        /// Only opening by serial number is used, through OpenBySerialNumber.
        /// </summary>
        [Flags]
        private enum FT_OPEN_FLAGS : uint
        {
            FT_OPEN_BY_SERIAL_NUMBER = 1,
        }
    }
}
