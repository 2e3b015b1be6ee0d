/*
 * Receives meter levels over UDP on the port chosen by a channel and writes them into two meter
 * caches registered with MeterSlots, one for DSP values and one for DAW values. Init must run
 * first: it registers the caches, creates their watchdogs, binds the socket, starts a background
 * receive thread and then connects the distributor service. The receive thread hands each datagram
 * to AnalyzeData, which checks its 20-byte header, fills the matching cache and triggers that
 * cache's watchdog. Each watchdog runs on timer threads and resets its cache once no data has
 * arrived for 500 ms.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using MeterDataServices;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterDataReceiverLib
{
    public class MeterDataReceiver : Singleton<MeterDataReceiver>
    {
        private static readonly SeverityTraceSource _Logger = new SeverityTraceSource("MeterDataReceiver", SourceLevels.Warning);

        /// <summary>
        /// DSP values are stored as linear floats and DAW values as counts of lit segments.
        /// </summary>
        private static readonly MeteringProfile _dspMeteringProfile = new(MeterDomain.Core, 52, 8192, 1) { SignalFormat = SignalFormat.Linear };
        private static readonly MeteringProfile _dawMeteringProfile = new(MeterDomain.Daw, 1, 320, 1) { SignalFormat = SignalFormat.NumberOfLitSegments };

        private const int i_numLastURLs = 52;
        private const int i_numOutputs = 8192;
        private const int i_numVersions = 1;
        private const int i_numNodeInstances = 320;
        /// <summary>
        /// The watchdog polls every 500 / 5 = 100 ms, so a stale cache is cleared roughly 500 to
        /// 600 ms after the last datagram.
        /// </summary>
        private const double i_maxDataIntervalMilliseconds = 500;
        private const double i_maxParentUpdateIntervalMilliseconds = 500;
        private InvalidationWatchdog _DSPInvalidationWatchdog;
        private InvalidationWatchdog _DAWInvalidationWatchdog;
        private IPEndPoint _serverEndpoint;
        private UdpClient _udpClient;
        /// <summary>
        /// A 128 KiB socket buffer lets bursts of datagrams queue while AnalyzeData runs.
        /// </summary>
        private const int i_bufferSize = 128 * 1024;
        private IPEndPoint _remoteIp;
        private MeterValuesCache _DSPMeters;
        private MeterValuesCache _DAWMeters;
        private MeterDataDistributorServiceClient _distributorService;

        /// <summary>
        /// Any exception is logged and swallowed. Fields set after the failing step stay null; if
        /// Bind throws, no thread starts and no distributor client is created. Caches and watchdogs
        /// are created before the thread starts because AnalyzeData uses them.
        /// </summary>
        public void Init(MeterDataChannel channel)
        {
            try
            {
                _DSPMeters = MeterSlotsLib.MeterSlots.RegisterMetering(_dspMeteringProfile);
                _DAWMeters = MeterSlotsLib.MeterSlots.RegisterMetering(_dawMeteringProfile);

                _DSPInvalidationWatchdog = new InvalidationWatchdog(i_maxDataIntervalMilliseconds, _DSPMeters, "DSP");
                _DAWInvalidationWatchdog = new InvalidationWatchdog(i_maxDataIntervalMilliseconds, _DAWMeters, "DAW");

                _remoteIp = new IPEndPoint(IPAddress.Any, 0);

                _serverEndpoint = new IPEndPoint(IPAddress.Any, channel.UdpPortNumber());
                _udpClient = new UdpClient { Client = { ReceiveBufferSize = i_bufferSize } };
                // ReuseAddress is set before Bind so that it applies to the bind.
                _udpClient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                _udpClient.Client.Bind(_serverEndpoint);

                // A background thread does not keep the process alive at exit.
                Thread thread = new Thread(ReceiveThread) { IsBackground = true, Name = "Meter Data Receiver Receive Thread" };
                ThreadManager.Add(thread);
                thread.Start();

                _distributorService = new MeterDataDistributorServiceClient();
                _distributorService.ConnectToServiceIfNotConnected();
            }
            catch (Exception e)
            {
                _Logger.TraceEvent(TraceEventType.Error, 0, "Could not initialise with {0}", e);
            }
        }

        private void ReceiveThread()
        {
            ThreadManager.Add((string)null);
            // The shutdown flag is tested only between datagrams, because Receive blocks until one
            // arrives.
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    byte[] receiveBytes = _udpClient.Receive(ref _remoteIp);
                    AnalyzeData(receiveBytes);
                }
                catch (Exception e)
                {
                    _Logger.TraceEvent(TraceEventType.Error, 0, "Exception when receiving: {0}", e);
                }
            }
        }

        /// <summary>
        /// Header fields, read in machine byte order: type at byte 0, instance at 4, first output
        /// at 12, last output at 16; bytes 8 to 11 are not read. The payload starts at byte 20.
        /// </summary>
        private void AnalyzeData(byte[] data)
        {
            if (data.Length < 20)
            {
                return;
            }

            int dataType = BitConverter.ToInt32(data, 0);
            int instance = BitConverter.ToInt32(data, 4);
            int minOutput = BitConverter.ToInt32(data, 12);
            int maxOutput = BitConverter.ToInt32(data, 16);

            if (minOutput < 0)
            {
                return;
            }

            // Long arithmetic avoids overflow; min 0 and max int.MaxValue gives 2147483648. If max
            // is below min the count is 0, so nothing is written, but the watchdog is still
            // triggered. Example: min 10 and max 12 gives 3 outputs.
            long outputCount = maxOutput >= minOutput ? (long)maxOutput - minOutput + 1 : 0;
            long payloadLength = data.Length - 20;

            switch (dataType)
            {
                // Type 0 has one 4-byte float per output, with output k at byte 20 + (k - min) *
                // 4. Three outputs need 12 payload bytes, so the datagram must hold at least 32
                // bytes. The cast to short keeps only the low 16 bits of the instance.
                case 0:
                    if (outputCount * 4 > payloadLength)
                    {
                        return;
                    }
                    MeterValuesCache dspMeters = _DSPMeters;
                    for (int output = minOutput; output <= maxOutput; output++)
                    {
                        float meterValue = BitConverter.ToSingle(data, 20 + ((output - minOutput) * 4));
                        dspMeters.SetMeterValue((short)instance, output, meterValue);
                    }
                    _DSPInvalidationWatchdog.Trigger();
                    break;
                // Type 2 has 3 bytes per output: left peak, right peak and a clip flag, where only
                // the value 1 means clipped. For min 5 and max 6, output 5 uses bytes 20 to 22 and
                // output 6 uses bytes 23 to 25. Other types are ignored and trigger no watchdog.
                case 2:
                    if (outputCount * 3 > payloadLength)
                    {
                        return;
                    }
                    for (int output = minOutput; output <= maxOutput; output++)
                    {
                        MeterValuesCache dawMeters = _DAWMeters;
                        int offset = (output - minOutput) * 3;
                        byte peakValueL = data[20 + offset];
                        byte peakValueR = data[20 + offset + 1];
                        bool clipped = data[20 + offset + 2] == 1;
                        dawMeters.UpdateFullMeter((short)instance, output, peakValueL, peakValueR, clipped);
                    }
                    _DAWInvalidationWatchdog.Trigger();
                    break;
            }
        }

        /// <summary>
        /// Resets a cache when Trigger has not been called for longer than the maximum interval.
        /// Its timer runs only while data keeps arriving and disables itself after a reset; the
        /// next Trigger starts it again.
        /// </summary>
        private class InvalidationWatchdog
        {
            private long _triggeredTime;
            private readonly System.Timers.Timer _checkerTimer;
            private readonly double _maxDataIntervalMilliseconds;
            private readonly MeterValuesCache _meterValuesCache;
            private readonly string _meterName;
            private readonly IThrottles _throttler;

            public InvalidationWatchdog(double maxDataIntervalMilliseconds, MeterValuesCache meterValuesCache, string meterName)
            {
                _maxDataIntervalMilliseconds = maxDataIntervalMilliseconds;
                _meterValuesCache = meterValuesCache;
                _meterName = meterName;
                // The throttler limits how often the reset warning is logged, not the reset
                // itself.
                _throttler = new HotThrottler(0.2, 1000, 0.5);
                _checkerTimer = new System.Timers.Timer(maxDataIntervalMilliseconds / 5) {Enabled = false};
                _checkerTimer.Elapsed += WatchdogElapsed;
            }

            public void Trigger()
            {
                // The timestamp is written on the receive thread and read on the timer's thread.
                _triggeredTime = Stopwatch.GetTimestamp();
                if (!_checkerTimer.Enabled)
                {
                    _checkerTimer.Enabled = true;
                }
            }

            private void WatchdogElapsed(object sender, ElapsedEventArgs e)
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("MeterDataReceiver.WatchdogElapsed:" + _meterName);
                    // Converts ticks to milliseconds. With a frequency of 10,000,000 ticks per
                    // second, 6,000,000 elapsed ticks gives 600 ms, which is above 500, so the
                    // cache is cleared.
                    float elapsed = (Stopwatch.GetTimestamp() - _triggeredTime) * 1000L / (float)Stopwatch.Frequency;
                    if (elapsed > _maxDataIntervalMilliseconds)
                    {
                        _checkerTimer.Enabled = false;
                        _meterValuesCache.Reset();
                        if (!_throttler.ShouldThrottle())
                        {
                            _Logger.TraceEvent(TraceEventType.Warning, 0, "WatchDogElapsed: Cleared {0} meter values", _meterName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _Logger.TraceEvent(TraceEventType.Error, 0, "WatchDogElapsed: Exception when watchdog elapsed for {0}: {1}", _meterName, ex);
                }
                finally 
                {
                    // The debug name is cleared even when the check throws.
                    ThreadManager.ClearDebugName();
                }
            }
        }
    }
}
