using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.SerialFramework;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
    /// <summary>
    /// Connection to an PRIRORA Device.
    /// 
    /// This defines all state of the device.
    /// 
    /// This is an abstract base class, which is intended to be derived by generated
    /// classes. Documentation herein is intended to detail expectations made by
    /// the generated code and debugging and testing functions provided in this base class.
    /// </summary>
    public abstract class PriroraConnection : IDisposable
    {
        //  Instance Fields
        private readonly ILogsCommunications _comsLogger;

        // If we do not ensure that each thread has its own connection to the device
        // using a different Com port handle, there will be intermittent windows unhandled 
        // exceptions when closing the program because the device port is in use.
        private readonly object _threadLocker = new object();
        
        // Only one Message can be sent over a device connection at one time.
        // Ensure that, when sending a Message, controller or not does not try and 
        // access the device simultaneously from 2 threads.
        private readonly object _accessLock = new object();

        // Guards the shared table of data available events.
        private static readonly object _eventLocker = new object();
        
        /// <summary>
        /// The device that this conneciton is controlling.
        /// Are the initial configurations of the serial port such as baud, flow control etc.
        /// </summary>
        public PriroraDeviceCommunication DeviceCommunication { get; }

        private PriroraDeviceCommunication.FlowControl _defaultDeviceFlowControl;
        private uint? _defaultBaudRate;
        private uint? _defaultReadTimeoutMs;
        private uint? _defaultWriteTimeoutMs;
        private long _totalBytesSent;
        private long _totalBytesReceived;
        private long _bytesSent;
        private long _bytesReceived;
        private readonly AutoResetEvent _dataAvailableEvent;
        private readonly Timer _rateReportTimer;
        private long _lastDataAvailable;
        private int _waitForBytesLoopCount;
        private bool _percHalfFilledLogged;
        private bool _percNinetiethFilledLogged;
        private bool _percMaxFilledLogged;
        private long _maxRxBytesSeen;

        //  Static Fields
        /// <summary>
        /// Class logger.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("PriroraConnection", SourceLevels.Warning);

        /// <summary>
        /// Device is communicated with the following settings unless changed at initialisation or runtime.
        /// </summary>
        private static readonly PriroraDeviceCommunication.LineControl DefaultLineControl = new PriroraDeviceCommunication.LineControl(PriroraDeviceCommunication.StopBits.One, PriroraDeviceCommunication.Parity.None, PriroraDeviceCommunication.WordLength.Eight);
        // XON / XOFF characters.
        private static readonly PriroraDeviceCommunication.FlowControl DefaultFlowControl = new PriroraDeviceCommunication.FlowControl(PriroraDeviceCommunication.FlowControlType.None, 17, 19);
        private const uint DefaultBaudRate = 115200;
        
        // When PRIRORA breaks TI link with Jtag we may experience USB read latency of ~1 second on TI Linux.
        // The following timeouts have been set conservatively to allow for these read latencies.
        // This timeout is used when _reading_ bytes from the device.
        private const uint DefaultReadTimeoutMs = 5000;

        // The following timeouts are used when _writing_ bytes to the device.
        private const uint DefaultWriteTimeoutMs = 5000;

        private const int MillisecondsPerSecond = 1000;

        private const byte DefaultLatencyTimerMs = 2;

        /// <summary>
        /// Timeout value meaning wait without limit.
        /// </summary>
        public const int InfiniteTimeOut = 0;

        /// <summary>
        /// This table is static and keyed by device identifier, so every connection to the same
        /// device shares one AutoResetEvent; entries are added and never removed.
        /// </summary>
        private static readonly Dictionary<string, AutoResetEvent> currentDataAvailableEvents = new Dictionary<string, AutoResetEvent>();

        /// <summary>
        /// Perform default initialisations.
        /// </summary>
        protected PriroraConnection(PriroraDeviceCommunication deviceCommunication)
        {
            // Store provided parameters.
            PriroraAssert.Assert(deviceCommunication != null, "PriroraConnection was provided with an invalid deviceCommunication");
            DeviceCommunication = deviceCommunication;

            // Because the event may be shared with an earlier connection, Reset clears any signal
            // it still holds before this connection uses it.
            _dataAvailableEvent = GetDataAvailableEvent(deviceCommunication.Identifier);
            _dataAvailableEvent.Reset();

            // The timer is created stopped (infinite due time and period); it starts only through
            // SetLogBytesPerInterval.
            _rateReportTimer = new Timer(RateReport, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

            _comsLogger?.InitialiseCommsLogger();
        }

        private void RateReport(object ignore)
        {
            try
            {
                Console.WriteLine(
                    $"{DeviceCommunication.Identifier} Sent to device : {_bytesSent} Bytes, \tRead from device: {_bytesReceived} Bytes");

                // These per-interval counters are reset after each report; _totalBytesSent and
                // _totalBytesReceived are never reset and feed Show.
                _bytesSent = 0;
                _bytesReceived = 0;
            }
            catch (Exception)
            {
                // ignore all errors
            }
        }

        public void SetLogBytesPerInterval(int intervalSeconds)
        {
            if (intervalSeconds > 0)
            {
                _bytesSent = 0;
                _bytesReceived = 0;
                // Example: intervalSeconds 5 gives a due time of 0 and a period of 5000ms, so the
                // first report prints at once and then every five seconds.
                _rateReportTimer.Change(0, intervalSeconds * MillisecondsPerSecond);
            }
            else
            {
                // A period of -1 disables repeating, but the due time of 0 still fires one final
                // report.
                _rateReportTimer.Change(0, -1);
            }
        }

        /// <summary>
        /// This can be called before Open or dynamically after opening.
        /// THe value supplied will ONLY be used if one has NOT been supplied
        /// when calling Send or Read respectively.
        /// </summary>
        /// <param name="defaultBaudRate">The baud rate to set.</param>
        public void SetDefaultBaudRate(uint? defaultBaudRate)
        {
            _defaultBaudRate = defaultBaudRate;
        }
        
        /// <summary>
        /// This can be called before Open or dynamically after opening.
        /// THe value supplied will ONLY be used if one has NOT been supplied
        /// when calling Send or Read respectively.
        /// </summary>
        /// <param name="defaultReadTimeoutMs">The Read timeout to set. Must be > 0.</param>
        public void SetDefaultReadTimeoutMs(uint? defaultReadTimeoutMs)
        {
            _defaultReadTimeoutMs = defaultReadTimeoutMs;
        }

        /// <summary>
        /// This can be called before Open or dynamically after opening.
        /// THe value supplied will ONLY be used if one has NOT been supplied
        /// when calling Send or Read respectively.
        /// </summary>
        /// <param name="defaultWriteTimeoutMs">The Write timeout to use. Must be > 0.</param>
        public void SetDefaultWriteTimeoutMs(uint? defaultWriteTimeoutMs)
        {
            _defaultWriteTimeoutMs = defaultWriteTimeoutMs;
        }

        /// <summary>
        /// This can be called before Open or dynamically after opening.
        /// Must be one of the supported values. THe value supplied will ONLY be used if one has NOT been supplied
        /// when calling Send or Read respectively.
        /// </summary>
        /// <param name="defaultDeviceFlowControl">The flow control mode.</param>
        public void SetDefaultDeviceFlowControl(PriroraDeviceCommunication.FlowControl defaultDeviceFlowControl)
        {
            _defaultDeviceFlowControl = defaultDeviceFlowControl;
        }

        /// <summary>
        /// Indicate whether there is an open connection to the device.
        /// </summary>
        public bool ConnectionOpen => DeviceCommunication.IsOpen;

        /// <summary>
        /// Get the event used to signal data available in the receive buffer.
        /// 
        /// We ensure that only one AutoResetEvent exists per device to prevent buggy initialisation.
        /// </summary>
        /// <param name="inputIdentifier"></param>
        /// <returns></returns>
        private AutoResetEvent GetDataAvailableEvent(string inputIdentifier)
        {
            lock (_eventLocker)
            {
                var dataAvailableEvent = currentDataAvailableEvents.TryGetValueOrDefault(inputIdentifier, null);
                if (dataAvailableEvent != null)
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0, "Found existing AutoResetEvent for device " + DeviceCommunication.Identifier + ".");
                    return dataAvailableEvent;
                }

                dataAvailableEvent = new AutoResetEvent(false);
                currentDataAvailableEvents.Add(inputIdentifier, dataAvailableEvent);
                trace.TraceEvent(TraceEventType.Verbose, 0, "Created new AutoResetEvent for device " + DeviceCommunication.Identifier + ".");
                return dataAvailableEvent;
            }
        }

        /// <summary>
        /// Attempt to open the connection and Initialise.
        /// The default delay between determining if device has been detected and actually opening the device
        /// is 1.1 seconds before the device is ready to be opened.
        /// </summary>
        /// <returns> Returns true if the device is opened and initialised, Returns false if the device cannot be opened or cannot be initialised.</returns>
        public virtual bool Open()
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Open: called for device " + DeviceCommunication.Identifier);

            // Open and Close take _threadLocker before _accessLock; keeping this order everywhere
            // avoids a lock-order deadlock between them.
            lock (_threadLocker)
            {
                lock (_accessLock)
                {
                    // Each configuration step below runs only if the previous one succeeded; any
                    // failure closes the device so a half-configured port is not left open.
                    bool successful = DeviceCommunication.OpenDevice();
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to open device " + DeviceCommunication.Identifier + ".");

                        Close();
                        return false;
                    }

                    successful = DeviceCommunication.SetDataCharacteristics(DefaultLineControl);
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " data characteristics.");

                        Close();
                        return false;
                    }

                    // Configured defaults win over the class defaults when set; a null setter
                    // value restores the class default on the next Open.
                    successful = DeviceCommunication.SetFlowControl(_defaultDeviceFlowControl ?? DefaultFlowControl);
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " flow control.");

                        Close();
                        return false;
                    }

                    successful = DeviceCommunication.SetBaudRate(_defaultBaudRate ?? DefaultBaudRate);
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " Baud rate.");

                        Close();
                        return false;
                    }

                    successful = DeviceCommunication.SetTimeouts(_defaultReadTimeoutMs ?? DefaultReadTimeoutMs, _defaultWriteTimeoutMs ?? DefaultWriteTimeoutMs);
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " timeouts.");

                        Close();
                        return false;
                    }

                    // Set connection latency (improves performance when wishing to send lots of data at max possible speed through parallel Signal IO)
                    successful = DeviceCommunication.SetLatencyTimer(DefaultLatencyTimerMs);
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " latency.");

                        Close();
                        return false;
                    }

                    // The receive event is registered before Purge, so the wait loop can be woken
                    // by bytes that arrive once the buffers are cleared.
                    successful = DeviceCommunication.RegisterReceivedEvent(_dataAvailableEvent);
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to set device " + DeviceCommunication.Identifier + " event notification.");

                        Close();
                        return false;
                    }

                    successful = DeviceCommunication.Purge();
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "Failed to purge device " + DeviceCommunication.Identifier + " buffers.");

                        Close();
                        return false;
                    }

                    _comsLogger?.DeviceConnectionOpened();
                    return true;
                }
            }
        }

        /// <summary>
        /// Attempt to close the connection.
        /// </summary>
        public bool Close()
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Close: called for device " + DeviceCommunication.Identifier);

            lock (_threadLocker)
            {
                lock (_accessLock)
                {
                    // Closing an already closed connection does nothing and still reports success.
                    if (ConnectionOpen)
                    {
                        bool successful = DeviceCommunication.CloseDevice();
                        if (!successful)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "Failed to close device " + DeviceCommunication.Identifier + ".");

                            return false;
                        }

                        _comsLogger?.DeviceConnectionClosed();
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Write a block of zero bytes to the device.
        /// </summary>
        /// <returns></returns>
        public bool Flush()
        {
            lock (_accessLock)
            {
                if (!ConnectionOpen)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Cannot flush unopened device " + DeviceCommunication.Identifier + ".");
                    return false;
                }

                // Example: this sends 256 zero bytes through the same path as a message, so it
                // counts toward the traffic totals.
                const int numFlushBytes = 256;

                byte[] bytes = new byte[numFlushBytes];
                for (int i = 0; i < numFlushBytes; ++i)
                {
                    bytes[i] = 0;
                }

                return WriteBytesToDevice(bytes, numFlushBytes);
            }
        }

        /// <summary>
        /// Attempt to send the supplied PRIRORA message.
        /// Note that this method is not PRIRORA Message specific, it will also send CTS protocol messages.
        /// This is used by the generated classes, used by CTS, and can be used for debugging purposes
        /// where an PRIRORA command is required.
        /// </summary>
        /// <param name="txMessage"> The transmit message to be sent.</param>
        /// <returns>Returns true if the message is sent ok.  Returns false if the message cannot be sent.</returns>
        public bool SendMessage(TxMessage txMessage)
        {
            lock (_accessLock)
            {
                if (!ConnectionOpen)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "Cannot send a message via unopened device " + DeviceCommunication.Identifier + ".");
                    return false;
                }
                
                // The length is cast to uint, so a message whose Length exceeds the buffer length
                // makes the copy in WriteBytesToDevice throw, which is logged and returned as
                // false.
                return WriteBytesToDevice(txMessage.Buffer, (uint)txMessage.Length);
            }
        }

        /// <summary>
        /// Read data from the device.
        /// </summary>
        /// <param name="numBytesToRead"> The number of bytes to be read from the device.</param>
        /// <param name="dataBuffer">The received bytes are copied here.</param>
        /// <param name="timeOutMilliseconds">Optional time in milliseconds we should wait for.</param>
        /// <returns></returns>
        protected bool ReadData(uint numBytesToRead, byte[] dataBuffer, int timeOutMilliseconds = 0)
        {
            return ReadData(numBytesToRead, dataBuffer, out _, timeOutMilliseconds);
        }

        /// <summary>
        /// Read data from the device.
        /// </summary>
        /// <param name="numBytesToRead"> The number of bytes to be read from the device.</param>
        /// <param name="dataBuffer">The received bytes are copied here.</param>
        /// <param name="timedOut">Whether the operation timed out.</param>
        /// <param name="timeOutMilliseconds">Optional time in milliseconds we should wait for.</param>
        /// <returns></returns>
        protected bool ReadData(uint numBytesToRead, byte[] dataBuffer, out bool timedOut, int timeOutMilliseconds = 0)
        {
            // The read half runs only if the wait succeeded, so ReadBytesFromBuffers is never
            // called on a timeout, a closed device or a failed byte count; timedOut is true only
            // in the timeout case.
            return WaitForBytes(numBytesToRead, timeOutMilliseconds, out timedOut) && ReadBytesFromBuffers(dataBuffer, numBytesToRead);
        }

        /// <summary>
        /// Attempt to send the bytes all the given number of bytes to the device.
        /// This method blocks until all bytes are sent or an unrecoverable serial port error occurs.
        /// </summary>
        /// <param name="bytes"> The bytes to be sent to the device.</param>
        /// <param name="numBytesToSend"> The number of bytes to be sent to the device.</param>
        /// <returns></returns>
        private bool WriteBytesToDevice(byte[] bytes, uint numBytesToSend)
        {
            try
            {
                byte[] l_bytes = new byte[numBytesToSend];
                uint bytesSentSoFar = 0;

                int iterations = 0;
                do
                {
                    // Each pass copies only the unsent tail to the start of the scratch buffer, so
                    // SendBuffer always sends from index 0 of l_bytes while bytesSentSoFar tracks
                    // the offset in the caller's array.
                    Array.Copy(bytes, bytesSentSoFar, l_bytes, 0, numBytesToSend - bytesSentSoFar);

                    uint numBytesWritten = 0;

                    long sendTimestamp = Stopwatch.GetTimestamp();
                    bool successful = DeviceCommunication.SendBuffer(l_bytes, numBytesToSend - bytesSentSoFar,
                        ref numBytesWritten);
                    if (!successful)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0,
                            "Could not send bytes to device " + DeviceCommunication.Identifier);
                        return false;
                    }

                    bytesSentSoFar += numBytesWritten;
                    _totalBytesSent += (long) numBytesWritten;
                    _bytesSent += numBytesWritten;

                    iterations++;

                    float sendTimeMs =
                        StopwatchHelperFunctions.TimestampTicksToMilliseconds(
                            Stopwatch.GetTimestamp() - sendTimestamp);
                    // Only writes slower than 1ms are traced, so a device that stalls shows up as
                    // repeated slow attempts in the log.
                    if (sendTimeMs > 1)
                    {
                        trace.TraceEvent(TraceEventType.Information, 0,
                            $"Device {DeviceCommunication.Identifier} attempt {iterations} took {sendTimeMs}ms to send {numBytesWritten} of {numBytesToSend} bytes.");
                    }

                    // pass the log to the logger
                    _comsLogger?.LogTransmittedBytes(bytes, numBytesWritten);
                } while (bytesSentSoFar < numBytesToSend && (iterations <= 10));

                if (bytesSentSoFar != numBytesToSend)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                        $"Could not send the correct number of bytes to device {DeviceCommunication.Identifier}. Expected {numBytesToSend}. Actual {bytesSentSoFar}.");
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    $"SendBytes to device {DeviceCommunication.Identifier} failed with {e}");
                return false;
            }
        }
        
        /// <summary>
        /// Determine whether the current operating system is a supported Microsoft Windows-based operating system.
        /// </summary>
        /// <returns> True if we're running on Windows. False otherwise.</returns>
        private bool IsOperatingSystemLikelyToBeMicrosoftWindows()
        {
            return TalbeVik.ProcessUtil.SoftwarePlatform.IsWindowsVariant();
        }

        /// <summary>
        /// Determine when we should sleep between checks for bytes
        /// received.
        /// </summary>
        /// <param name="timeOutMilliseconds">The maximum length of time, in milliseconds, we intend to
        /// wait for.</param>
        /// <returns>The period of time, in milliseconds, that we should sleep.</returns>
        private int GetWaitForBytesThreadSleepInterval(int timeOutMilliseconds)
        {
            const int linuxSleepMilliseconds = 2;
            const int windowsSleepMilliseconds = MillisecondsPerSecond;
            int maxPeriod = IsOperatingSystemLikelyToBeMicrosoftWindows()
                ? windowsSleepMilliseconds
                : linuxSleepMilliseconds;

            // Zero means no limit, so the full platform period is used; otherwise the sleep never
            // exceeds the time remaining.
            if (timeOutMilliseconds == 0)
            {
                return maxPeriod;
            }

            if (timeOutMilliseconds < 0)
            {
                trace.TraceEvent(TraceEventType.Warning, 0,
                    $"GetWaitForBytesThreadSleepInterval provided negative timeout of '{timeOutMilliseconds}'ms Defaulting to {maxPeriod}ms");
                return maxPeriod;
            }

            return Math.Min(maxPeriod, timeOutMilliseconds);
        }

        /// <summary>
        /// Determine the number of bytes in the receive buffer.
        /// </summary>
        /// <param name="numRxBytes">The number of bytes in the receive buffer.</param>
        /// <returns>True, if we determined the value of numRxBytes. False otherwise.</returns>
        private bool GetNumBytesInRxBuffer(out uint numRxBytes)
        {
            if (!DeviceCommunication.GetNumRxBytes(out numRxBytes))
            {
                trace.TraceEvent(TraceEventType.Error, 0,
                    "WaitForBytes: Failed to determine the initial available bytes.");
                numRxBytes = 0;
                return false;
            }

            // The peak is kept for Show even when the buffer size is unknown and the percentage
            // checks are skipped.
            _maxRxBytesSeen = Math.Max(_maxRxBytesSeen, numRxBytes);

            if (DeviceCommunication.MaxRxBytesBufferSize != null)
            {
                var percentRxBufferFilled = numRxBytes / (float) DeviceCommunication.MaxRxBytesBufferSize;

                // Each threshold is logged only once per connection because the flags are never
                // cleared.
                if (!_percHalfFilledLogged && percentRxBufferFilled > 0.5)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "RxBuffer is filled to 50 percent capacity.");
                    _percHalfFilledLogged = true;
                }

                // The threshold here is 75 percent, although Show labels this flag as 90 percent.
                if (!_percNinetiethFilledLogged && percentRxBufferFilled > 0.75)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "RxBuffer is filled to 75 percent capacity");
                    _percNinetiethFilledLogged = true;
                }

                // Full capacity is detected only on an exact match, so a count above the reported
                // size does not set this flag.
                if (!_percMaxFilledLogged && numRxBytes == DeviceCommunication.MaxRxBytesBufferSize)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "RxBuffer is filled to maximum capacity");
                    _percMaxFilledLogged = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Wait until the specified number of bytes has been received by the device.
        /// </summary>
        /// <param name="numBytes"> The number of bytes to wait to be received.</param>
        /// <param name="timeOutMilliseconds"> (Optional) Timeout. Default is Infinite.</param>
        /// <returns></returns>
        private bool WaitForBytes(uint numBytes, int timeOutMilliseconds)
        {
            return WaitForBytes(numBytes, timeOutMilliseconds, out _);
        }
        /// <summary>
        /// Wait until the specified number of bytes has been received by the device.
        /// </summary>
        /// <param name="numBytes"> The number of bytes to wait to be received.</param>
        /// <param name="timeOutMilliseconds"> (Optional) Timeout. Default is Infinite.</param>
        /// <param name="timedOut">Whether the operation timed out.</param>
        /// <returns></returns>
        private bool WaitForBytes(uint numBytes, int timeOutMilliseconds, out bool timedOut)
        {
            timedOut = false;
            try
            {
                _waitForBytesLoopCount = 0;
                long startMeasurementTimestamp = Stopwatch.GetTimestamp();
                long lastDisplayTimestamp = Stopwatch.GetTimestamp();
                uint numRxBytes;
                if (!GetNumBytesInRxBuffer(out numRxBytes))
                {
                    return false;
                }

                uint lastDetectedNumBytes = numRxBytes;
                do
                {
                    lock (_threadLocker)
                    {
                        if (!ConnectionOpen)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "WaitForBytes: Device was closed");
                            return false;
                        }
                    }

                    float timeSpentWaitingForDataMs =
                        StopwatchHelperFunctions.MillisecondsSinceTimestamp(startMeasurementTimestamp);
                    float timeSinceLastLog =
                        StopwatchHelperFunctions.MillisecondsSinceTimestamp(lastDisplayTimestamp);
                    lastDisplayTimestamp = Stopwatch.GetTimestamp();
                    if (timeSinceLastLog > 1250)
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0,
                            $"WaitForBytes: Last checked for data {timeSinceLastLog}ms ago.");
                    }

                    // A timeout of 0 (InfiniteTimeOut) skips this check, so the loop then ends
                    // only on success, a closed device, a failed query, an exception or
                    // application shutdown.
                    if ((timeOutMilliseconds != 0) && (timeSpentWaitingForDataMs >= timeOutMilliseconds))
                    {
                        timedOut = true;
                        return false;
                    }

                    if (numRxBytes < numBytes)
                    {
                        // Passing 0 when the caller asked for no limit makes the sleep helper
                        // return its full platform period rather than a zero-length sleep.
                        int timeRemaining = timeOutMilliseconds == 0
                            ? 0
                            : (int) (timeOutMilliseconds - timeSpentWaitingForDataMs);
                        // Example on Windows with a 5000ms timeout and 4600ms already spent:
                        // timeRemaining is 400, so the wait is min(1000, 400) = 400ms and the next
                        // check lands on the deadline rather than up to 600ms past it.
                        int sleepInterval = GetWaitForBytesThreadSleepInterval(timeRemaining);
                        // On Windows the wait wakes early when the registered receive event fires;
                        // elsewhere the thread simply sleeps the short interval and polls the byte
                        // count.
                        if (!IsOperatingSystemLikelyToBeMicrosoftWindows())
                        {
                            System.Threading.Thread.Sleep(sleepInterval);
                        }
                        else
                        {
                            _dataAvailableEvent.WaitOne(sleepInterval);
                        }

                        // The count is refreshed only after a wait, so the first pass reuses the
                        // count taken before the loop and can return without sleeping when enough
                        // bytes are already buffered.
                        if (!GetNumBytesInRxBuffer(out numRxBytes))
                        {
                            return false;
                        }
                    }

                    _waitForBytesLoopCount++;

                    // _lastDataAvailable moves only when the buffered count changes, so Show
                    // reports how long the receive buffer has been unchanged, not how long since
                    // the last call.
                    if (lastDetectedNumBytes != numRxBytes)
                    {
                        _lastDataAvailable = Stopwatch.GetTimestamp();
                        lastDetectedNumBytes = numRxBytes;
                    }

                    if (numRxBytes >= numBytes)
                    {
                        return true;
                    }
                } while (!LifetimeManagement.ApplicationIsShuttingDown);
            
                trace.TraceEvent(TraceEventType.Information, 0, "WaitForBytes: Application is shutting down.");
                return false;

            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, $"WaitForBytes failed with {e}");
                return false;
            }
        }

        /// <summary>
        /// Read the specified number of bytes.
        /// </summary>
        /// <param name="outBytes"> Where to put the read bytes.</param>
        /// <param name="numBytesExpected"> The expected number of bytes.</param>
        /// <returns></returns>
        private bool ReadBytesFromBuffers(byte[] outBytes, uint numBytesExpected)
        {
            try
            {
                uint numBytesRead = 0;
                uint totalBytesReceived = 0;
                byte[] bytesRead = new byte[numBytesExpected];
                int iterations = 0;
                do
                {
                    // The closed check and the read happen under the same lock that Open and Close
                    // take, so Close cannot close the device between them.
                    lock (_threadLocker)
                    {
                        if (!DeviceCommunication.IsOpen)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0, "ReadData: Device was closed");
                            return false;
                        }

                        bool successful =
                            DeviceCommunication.ReadByteArray(bytesRead, numBytesExpected - totalBytesReceived, ref numBytesRead);
                        if (!successful)
                        {
                            trace.TraceEvent(TraceEventType.Error, 0,
                                "ReadData: Device " + DeviceCommunication.Identifier + " failed to read bytes.");
                            return false;
                        }
                    }

                    // Each pass reads into the start of bytesRead and appends at
                    // totalBytesReceived in outBytes, so outBytes must hold at least
                    // numBytesExpected bytes.
                    Array.Copy(bytesRead, 0, outBytes, totalBytesReceived, numBytesRead);
                    _comsLogger?.LogReceivedBytes(bytesRead, numBytesRead);
                    totalBytesReceived += numBytesRead;
                    _totalBytesReceived += numBytesRead;
                    _bytesReceived += numBytesRead;
                    // The 1ms pause is taken only after a short read, giving the driver time to
                    // deliver more before the next of at most 11 attempts.
                    if (totalBytesReceived != numBytesExpected)
                    {
                        Thread.Sleep(1);
                    }

                    iterations++;
                } while (totalBytesReceived < numBytesExpected && (iterations <= 10));

                // A short read after all attempts returns false, but the bytes already copied stay
                // in outBytes and in the traffic counters.
                if (totalBytesReceived < numBytesExpected)
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                        $"ReadData: Timed out trying to read bytes. Read {totalBytesReceived} of {numBytesExpected}");
                    return false;
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, $"ReadData failed with {e}");
                return false;
            }

            return true;
        }
        
        //  Methods used by PRIRORA-ML implementation
        /// <summary>
        /// Attempt to send the supplied PRIRORA message.
        /// Note that this method is not PRIRORA Message specific, it will also send CTS protocol messages.
        /// This is used by the generated classes, used by CTS, and can be used for debugging purposes
        /// where an PRIRORA command is required.
        /// </summary>
        /// <param name="txMessage"> The transmit message to be sent.</param>
        /// <returns>Returns true if the message is sent ok.  Returns false if the message cannot be sent.</returns>
        public virtual bool Send(TxMessage txMessage)
        {
            return SendMessage(txMessage);
        }

        /// <summary>
        /// Read data from the device.
        /// </summary>
        /// <param name="dataBuffer">The received bytes are copied here.</param>
        /// <param name="numBytesToRead"> The number of bytes to be read from the device.</param>
        /// <param name="timeOutMilliseconds">Maximum time in milliseconds to wait for data.</param>
        /// <returns></returns>
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, int timeOutMilliseconds)
        {
            return ReadWhenReady(dataBuffer, numBytesToRead, out _, timeOutMilliseconds);
        }
        
        /// <summary>
        /// Read data from the device.
        /// </summary>
        /// <param name="dataBuffer">The received bytes are copied here.</param>
        /// <param name="numBytesToRead"> The number of bytes to be read from the device.</param>
        /// <param name="timedOut">Whether the operation timed out.</param>
        /// <param name="timeOutMilliseconds">Maximum time in milliseconds to wait for data.</param>
        /// <returns></returns>
        protected bool ReadWhenReady(byte[] dataBuffer, uint numBytesToRead, out bool timedOut, int timeOutMilliseconds)
        {
            return ReadData(numBytesToRead, dataBuffer, out timedOut, timeOutMilliseconds);
        }

        public virtual void Show(string preamble)
        {
            Console.WriteLine(preamble + "Serial Number: " + DeviceCommunication.Identifier);
            Console.WriteLine($"{preamble}Default Device Flow Control: {_defaultDeviceFlowControl ?? DefaultFlowControl}");
            Console.WriteLine($"{preamble}Default Baud Rate: {_defaultBaudRate ?? DefaultBaudRate}");
            Console.WriteLine($"{preamble}Default Read Timeout: {_defaultReadTimeoutMs ?? DefaultReadTimeoutMs}");
            Console.WriteLine($"{preamble}Default Write Timeout: {_defaultWriteTimeoutMs ?? DefaultWriteTimeoutMs}");
            Console.WriteLine($"{preamble}Connection Open: {ConnectionOpen}");
            Console.WriteLine($"{preamble}Total bytes sent: {_totalBytesSent}, total received: {_totalBytesReceived}");
            Console.WriteLine($"{preamble}Waiting for data loop counter: {_waitForBytesLoopCount}");
            Console.WriteLine($"{preamble}Time since last data available: {StopwatchHelperFunctions.MillisecondsSinceTimestamp(_lastDataAvailable)}ms");
            Console.WriteLine($"{preamble}Observed RxBuffer at 50% capacity: {_percHalfFilledLogged}");
            Console.WriteLine($"{preamble}Observed RxBuffer at 90% capacity: {_percNinetiethFilledLogged}");
            Console.WriteLine($"{preamble}Observed RxBuffer at maximum capacity: {_percMaxFilledLogged}");
            Console.WriteLine($"{preamble}Maximum observed RxBuffer size: {_maxRxBytesSeen}");
            DeviceCommunication.Show(preamble);
        }

        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                _rateReportTimer?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class PriroraConnectionFileLogger : ILogsCommunications
    {
        public PriroraConnectionFileLogger()
        {
        }
        
        /// <summary>
        /// Class logger.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("PriroraConnectionFileLogger", SourceLevels.Information);
        
        private Thread _l_thread=null;
        private bool _isDeviceOpen = false;
        private ConcurrentQueue<CommsLogEntry> _queue = new ConcurrentQueue<CommsLogEntry>();
        /// <summary>
        /// The file name is fixed when the logger is constructed and is placed in the current
        /// directory when the thread starts.
        /// </summary>
        private string generatedFilename = $"PriroraConnection_{DateTime.Now.ToFileTimeUtc()}.txt";
        public void InitialiseCommsLogger() 
        {
            PriroraAssert.Assert((this._l_thread == null), "Trying to create multiple communication log to file threads");
            this._l_thread = new Thread(LogActivity);
            this._l_thread.IsBackground = true;
            this._l_thread.Name = "PriroraConnection Log Message Thread";
            // register the thread with the globally maintained list
            ThreadManager.Add(this._l_thread); 
        }

        public void DeviceConnectionOpened()
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Device Opened. Starting logging");
            // The logging thread is started here; on a later open the previous thread is ended
            // and a fresh one is created, since a thread can be started only once.
            if ((_l_thread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
            {
                _isDeviceOpen = false;
                _l_thread.Join();
                _l_thread = null;
                InitialiseCommsLogger();
            }
            _isDeviceOpen = true;
            _l_thread.Start();
        }
        
        public void DeviceConnectionClosed()
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Device Closed. Finishing logging");
            _isDeviceOpen = false;
        }

        public void LogTransmittedBytes(byte[] bytes, uint numBytesWritten)
        {
            _queue.Enqueue(new CommsLogEntry(bytes, (int)numBytesWritten, true));
        }

        public void LogReceivedBytes(byte[] bytes, uint numBytesReceived)
        {
            _queue.Enqueue(new CommsLogEntry(bytes, (int)numBytesReceived, false));
        }

        private class CommsLogEntry
        {
            public readonly bool sent;
            public readonly long timestamp;
            public readonly byte[] bytes;

            public CommsLogEntry(byte[] bytes, int numBytes, bool sent)
            {
                timestamp = Stopwatch.GetTimestamp();
                this.sent = sent;
                this.bytes = new byte[numBytes];
                // The bytes are copied when queued, so later reuse of the caller's buffer does not
                // change what is written to the file.
                Buffer.BlockCopy(bytes, 0, this.bytes, 0, numBytes);
            }

            public override string ToString()
            {
                string sSent = sent ? "Sent" : "Read";
                // The timestamp is in raw Stopwatch ticks, not milliseconds or wall-clock time.
                return $"{timestamp}: {sSent} | {BitConverter.ToString(bytes)}{Environment.NewLine}";
            }
        }

        private void LogActivity()
        {
            // register the calling thread with the globally maintained list
            ThreadManager.Add((string)null);
            // generate the filename
            String filename =  Path.Combine(Environment.CurrentDirectory, generatedFilename);
            trace.TraceEvent(TraceEventType.Information, 0, "Logging to " + filename);
            using (System.IO.StreamWriter file = new System.IO.StreamWriter(filename, true))
            {
                // The loop drains the queue every 100ms while the device is open; entries queued
                // after the device closes and before the last drain are not written.
                while (_isDeviceOpen && !LifetimeManagement.ApplicationIsShuttingDown)
                {
                    while (_queue.TryDequeue(out var temp))
                    {
                        file.Write(temp);
                    }

                    System.Threading.Thread.Sleep(100);
                }
                file.Write("Connection was closed");
            }
        }
    }
}
