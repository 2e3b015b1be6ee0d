/*
 * Represents one hardware tile behind a PriroraDeviceProtocol connection and runs its traffic on
 * two background threads: a receiver that dispatches incoming messages and a transmitter that
 * drains keyed send queues. Connect caches version and serial data before it publishes the
 * connection, StartCommunicationThreads then releases both threads, and Disconnect stops them,
 * closes the link, notifies the device manager and prompts redetection. Outgoing messages are
 * merged by key in a dictionary guarded by m_sendQueueLock, while m_connectionLock guards the
 * connection reference. Firmware updates bypass the threads: they disconnect, reopen a private
 * connection to the same serial and take each module through prepare, data, checksum, response and
 * restart. Derived tile classes supply hardware specifics through the abstract members and the IO
 * lists they fill.
 */
using System;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.StatusBarLib;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.DeviceManagement.IO.AnalogueMeter;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.AssignerControls;

using TelviLor;
namespace PRIRORA.DeviceManagement
{
    /// <summary>
    /// Abstract base: derived classes fill the IO lists through the Add helpers, register assigner
    /// controls, and implement the version, firmware and error-code members declared below.
    /// </summary>
    public abstract class PriroraDevice : IDisposable
    {
        #region Private data

        /// <summary>
        /// Bit flags sent as the ushort payload of the control-state request; combining Switches
        /// and EncoderTouch gives 3, which asks for both kinds of state at once.
        /// </summary>
        [Flags]
        public enum RequestControlStates : ushort
        {
            Switches           = 1,
            EncoderTouch       = 2,
            // The power tile (193) asks for the states of its switches (its latching stowed switch).
            PersistenceRequest = Switches,
        }

        /// <summary>
        /// Message codes used by every tile: outgoing messages are allocated with them, and both
        /// the receiver switch and the firmware update path compare incoming codes against them.
        /// </summary>
        private const byte MsgCode_USB_GET_DESCRIPTOR = 1;
        private const byte MsgCode_USB_GET_TILE_ID = 2;
        private const byte MsgCode_USB_ERROR_EVENT = 4;
        private const byte MsgCode_USB_INIT = 5;
        private const byte MsgCode_USB_RECONNECT_REQUEST = 6;
        private const byte MsgCode_USB_DISCONNECT = 9;
        private const byte MsgCode_USB_FIRMWARE_DOWNLOAD_FINISH = 12;
        private const byte MsgCode_USB_FIRMWARE_PROGRAM_ERROR = 13;
        private const byte MsgCode_USB_FIRMWARE_PROGRAM_DONE = 14;
        private const byte MsgCode_USB_FIRMWARE_RESTART = 15;
        private const byte MsgCode_USB_SET_TILE_FLASH_TIMEOUT = 27;
        private const byte MsgCode_USB_TX_FADER_MOVE_THRESHOLD = 31;
        private const byte MsgCode_USB_BITMAP_DISPLAY_GLOBAL_INTENSITY = 38;
        private const byte MsgCode_USB_REQUEST_CONTROL_STATES = 43;
        private const byte MsgCode_USB_TOUCH_CALIBRATION_COMPLETE = 85;

        /// <summary>
        /// Both threads are created and started in the constructor and live as long as the object;
        /// between connections they park on m_areThreadsRunning instead of being recreated.
        /// </summary>
        private readonly Thread  m_receiverThread;
        private readonly Thread  m_transmitterThread;
        /// <summary>
        /// Null whenever the tile is disconnected; IsConnected reads only this field, so the
        /// receiver and transmitter treat null as nothing to do.
        /// </summary>
        private PriroraDeviceProtocol m_connection;
        private string m_serial;

        /// <summary>
        /// Keeps the last non-null Serial after a disconnect, so diagnostics and the reconnect
        /// trace can still name the tile.
        /// </summary>
        private string m_previousSerial;


        /// <summary>
        /// Capability flags stored through SetTileInitFlags; starts at zero, and only the fader
        /// touch calibration bit is queried here.
        /// </summary>
        private TileInitFlags m_tileInitFlags;
        /// <summary>
        /// Value a device returns to the descriptor request; GetIsTile accepts a device only on an
        /// exact match.
        /// </summary>
        private const ushort USB_TILE_DESCRIPTOR = 0x1234;
        private readonly int m_id;

        /// <summary>
        /// Colour scaling factors; the property setters clamp them to 0..1 and then push the
        /// surface intensity again.
        /// </summary>
        private double         m_redScalingFactor;
        private double         m_greenScalingFactor;
        private double         m_blueScalingFactor;

        #region Standard message signalling control

        /// <summary>
        /// Receiver and transmitter traces default to Warning, so their per-message Information and
        /// Verbose traces stay silent unless the switch is raised.
        /// </summary>
        private static readonly SeverityTraceSource TraceReceiver = new SeverityTraceSource("DeviceReceiver", SourceLevels.Warning);
        private static readonly SeverityTraceSource TraceTransmitter = new SeverityTraceSource("DeviceTransmitter", SourceLevels.Warning);

        #endregion

        private static readonly SeverityTraceSource TracePriroraDevice = new SeverityTraceSource("PriroraDevice", SourceLevels.Information);
        protected static readonly SeverityTraceSource s_firmwareTrace = new SeverityTraceSource("PriroraDeviceFirmware", SourceLevels.Information);

        /// <summary>
        /// The queues hold message keys, not messages: each key is in at most one queue and at most
        /// once, and m_sendDictionary maps it to the newest message for that key. Queuing the same
        /// key again replaces the message but keeps its place in the queue.
        /// </summary>
        private readonly Queue<string>                                 m_normalSendQueue = new Queue<string>();
        private readonly Queue<string>                                 m_lowSendQueue = new Queue<string>();

        private readonly Dictionary<string, TxMessage>                 m_sendDictionary = new Dictionary<string, TxMessage>();

        // Lock to read/write Send Queue and Dictionary
        private readonly object                                        m_sendQueueLock = new object();

        /// <summary>
        /// Wakes the transmitter when a message is queued and during Disconnect. Because it resets
        /// on its own, a Set issued while the transmitter is busy sending stays set until its next
        /// wait, so that wait returns at once and the new message is not stranded.
        /// </summary>
        private readonly AutoResetEvent                                m_txQueueCheckSendQueueIfSignaled = new AutoResetEvent(false);

        /// <summary>
        /// Gate for both communication threads: StartCommunicationThreads sets it and
        /// StopCommunicationThreads resets it; while it is reset each thread blocks at the top of
        /// its loop.
        /// </summary>
        private readonly ManualResetEvent                              m_areThreadsRunning = new ManualResetEvent(false);

        /// <summary>
        /// Each thread sets its own signal just before blocking on the gate and resets it once
        /// released, so a set signal means that thread is parked. Disconnect waits on both, and
        /// Show reports them.
        /// </summary>
        private readonly ManualResetEvent                              m_receiverThreadWaitForStopSignal = new ManualResetEvent(false);
        private readonly ManualResetEvent                              m_transmitterThreadWaitForStopSignal = new ManualResetEvent(false);

        // Lock to use connection
        private readonly object                                        m_connectionLock = new object();

        #region Message debug logging
        /// <summary>
        /// Receive counters indexed by the message code byte, cleared on each Connect and listed by
        /// Show.
        /// </summary>
        private readonly long[]                                        m_messageCountPerCode = new long[255];
        #endregion


        private static readonly ASCIIEncoding                          s_asciiEncoding = new ASCIIEncoding();
        /// <summary>
        /// Used only to hash firmware images for the download-finish message; released in Dispose.
        /// </summary>
        private readonly MD5                                           m_md5Hash = MD5.Create();
        /// <summary>
        /// Set by the receiver when the tile acknowledges a disconnect request; DisconnectAndReopen
        /// resets it before sending the request and then waits on it.
        /// </summary>
        private readonly AutoResetEvent                                mEVT_FirmwareMessageReceived = new AutoResetEvent(false);
        /// <summary>
        /// Assigner controls registered by derived classes; their ids go into the tile value event
        /// args, and those implementing IHandlesTileDisconnect are told about disconnects.
        /// </summary>
        private readonly List<AssignerControl>                         m_priroraControls = new List<AssignerControl>();
        private readonly List<PressModesAssignerControlCreator>        m_pressControlCreators = new List<PressModesAssignerControlCreator>();

        /// <summary>
        /// Guards the IO lists while the Add helpers append to them, and the fine-adjust list while
        /// it is appended to or copied.
        /// </summary>
        protected readonly object m_controlLockObj = new object();

        // IO 
        protected readonly List<TileInput>                             m_pushSwitches = new List<TileInput>();
        protected readonly List<TileInput>                             m_encoderTouches = new List<TileInput>();
        protected readonly List<TileInput>                             m_encoderDeltas = new List<TileInput>();
        protected readonly List<TileInput>                             m_faderTouches = new List<TileInput>();
        protected readonly List<TileInput>                             m_faderBackstops = new List<TileInput>();
        /// <summary>
        /// Filled by the Add helpers; the LEDs in these lists also receive the test and lock mode
        /// changes.
        /// </summary>
        protected readonly List<MonoLed>                               m_monoLeds = new List<MonoLed>();
        protected readonly List<MonoLedWord>                           m_monoLedWords = new List<MonoLedWord>();
        protected readonly List<RgbLed>                                m_rgbLeds = new List<RgbLed>();
        protected readonly List<FaderMotorEnable>                      m_faderMotorEnables = new List<FaderMotorEnable>();
        protected readonly List<FaderPositionOutput>                   m_faderPositionOutputs = new List<FaderPositionOutput>();
        protected readonly List<FaderController>                       m_faderControllers = new List<FaderController>();
        protected readonly List<AnalogueMeter>                         m_analogueMeters = new List<AnalogueMeter>();
        protected readonly List<FaderPositionOutput>                   m_dacOutputs = new List<FaderPositionOutput>();
        protected readonly List<ISupportsFineAdjust>                   m_tileFineAdjustableControls = new List<ISupportsFineAdjust>();

        /// <summary>
        /// Maps of module index to version, replaced as a whole on Connect and cleared on
        /// disconnect; the sorted order keeps the version string and the Show listing in module
        /// order.
        /// </summary>
        private SortedDictionary<byte, uint> m_installedSwVersionsPerModule = new SortedDictionary<byte, uint>();
        private SortedDictionary<byte, uint> m_requiredSwVersionsPerModule = new SortedDictionary<byte, uint>();
        #endregion

        #region Constructor
        /// <summary>
        /// Both threads start here but stay parked, because m_areThreadsRunning starts reset; they
        /// begin work only after StartCommunicationThreads, which follows a successful Connect.
        /// </summary>
        protected PriroraDevice(int tileId, PriroraDeviceManager tileManager, double defaultRedScalingFactor = 1.0,
                            double defaultGreenScalingFactor = 1.0, double defaultBlueScalingFactor = 1.0)
        {
            m_id = tileId;
            m_redScalingFactor = defaultRedScalingFactor;
            m_greenScalingFactor = defaultGreenScalingFactor;
            m_blueScalingFactor = defaultBlueScalingFactor;
            DeviceManager = tileManager;

            IsLocked = false;
            // Clears the receive counters before either thread exists.
            InitializeIO();

            #region This tile's receiver Thread
            // A background thread does not keep the process alive at exit; the name carries the id
            // as four lower-case hex digits, so tile 26 gives "USB Tile 0x001a Receiver Thread".
            m_receiverThread = new Thread(ReceiverThread)
            {
                IsBackground = true,
                Name = String.Format("USB Tile 0x{0:x4} Receiver Thread", TileId),
            };
            m_receiverThread.Start();
            ThreadManager.Add(m_receiverThread);
            #endregion

            #region This tile's transmitter Thread
            m_transmitterThread = new Thread(TransmitterThread)
            {
                IsBackground = true,
                Name = String.Format("USB Tile 0x{0:x4} Transmitter Thread", TileId),
            };
            m_transmitterThread.Start();
            ThreadManager.Add(m_transmitterThread);
            #endregion
        }

        #endregion

        #region Abstract members
        /// <summary>
        /// Called once per Connect, on the new connection before it is published; the result is
        /// kept in CachedHardwareVersion.
        /// </summary>
        protected abstract uint GetHardwareVersion(PriroraDeviceProtocol priroraDeviceConnection);

        /// <summary>
        /// Receives error codes outside 404..413; returning true suppresses the generic "unknown"
        /// error trace.
        /// </summary>
        protected abstract bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode);

        public abstract string FirmwareUpdateName { get; }

        public abstract void Resend();

        public abstract void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage);

        protected abstract string FirmwareVersionSearchKey { get; }

        protected abstract string GetTileFirmwareFilename(byte moduleIndex);

        /// <summary>
        /// Declares which modules exist and their order; it drives file reading, the update loop,
        /// IsUpToDate and IsFirmwarePresentOnDisk.
        /// </summary>
        protected abstract List<byte> FirmwareModuleIndexes { get; }

        /// <summary>
        /// A true result adds a fixed 10000 ms pause after that module's restart request during an
        /// update.
        /// </summary>
        protected abstract bool ModuleIndexIsMainModule(byte moduleIndex);

        /// <summary>
        /// Called per module before the data transfer in UpdateFirmware; a false result skips the
        /// transfer, but the checksum, response wait and restart request still run for that module.
        /// </summary>
        protected abstract bool PrepareTileForFirmwareUpdate(PriroraDeviceProtocol priroraDeviceConnection, byte moduleIndex);

        protected abstract void TransmitFirmwareDataToDevice(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData);

        /// <summary>
        /// Turns raw file bytes into the image that is both transmitted and hashed, so the MD5 in
        /// the finish message covers this result, not the file.
        /// </summary>
        protected abstract byte[] GetFirmwareDataFromFirmwareFile(byte[] firmwareData);

        /// <summary>
        /// Parses the text that ReadRequiredVersion finds after FirmwareVersionSearchKey.
        /// </summary>
        protected abstract uint ToVersionNumber(string versionString);

        /// <summary>
        /// Installed versions read from the tile during Connect; GetFirmwareVersions supplies the
        /// required ones, and IsUpToDate compares the two maps.
        /// </summary>
        protected abstract SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol priroraDeviceConnection);

        protected abstract SortedDictionary<byte, uint> GetFirmwareVersions();
        #endregion

        #region Public methods/properties
        #region Device connection management
        /// <summary>
        /// The private setter means only Connect and Disconnect change it, and both do so under
        /// m_connectionLock.
        /// </summary>
        protected PriroraDeviceProtocol Connection
        {
            get { return m_connection; }
            private set { m_connection = value; }
        }

        public string Serial
        {
            get { return m_serial; }
            private set { m_serial = value; }
        }

        public string PreviousSerial
        {
            get { return m_previousSerial; }
            private set { m_previousSerial = value; }
        }

        /// <summary>
        /// Becomes true only when Connect has finished caching versions, since Connection is the
        /// last thing Connect assigns.
        /// </summary>
        public bool IsConnected
        {
            get { return Connection != null; }
        }

        private void InitializeIO()
        {
            Array.Clear(m_messageCountPerCode, 0, m_messageCountPerCode.Length);
        }
        #endregion

        #region Standard init procedure

        /// <summary>
        /// Reflects the flags last passed to SetTileInitFlags; it is false until then because the
        /// field starts at zero.
        /// </summary>
        public bool IsInitFlagsFaderTouchCalibrationComplete()
        {
            return m_tileInitFlags.HasFlag(TileInitFlags.FaderTouchCalibrationCompleted);
        }

        /// <summary>
        /// Notifies the assigner of the features that this tile supports.
        /// </summary>
        /// <param name="tileInitFlags"></param>
        public void SetTileInitFlags(TileInitFlags tileInitFlags)
        {
            TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0, "Setting tileInitFlags to {0}", tileInitFlags);
            m_tileInitFlags = tileInitFlags;
        }

        /// <summary>
        /// Static probe that works before a PriroraDevice exists: sends the descriptor request with
        /// a timeout of 10000, returns false on no reply, and returns the reply to the pool before
        /// comparing.
        /// </summary>
        public static bool GetIsTile(PriroraDeviceProtocol priroraDeviceConnection)
        {
            RxMessage replyMessage = priroraDeviceConnection.SendMessageWaitForReply(
                MsgCode_USB_GET_DESCRIPTOR, 10000);
            if (replyMessage == null) return false;

            ushort usbDescriptor   = replyMessage.GetUShort();
            RxMessage.Return(replyMessage);

            return (usbDescriptor == USB_TILE_DESCRIPTOR);
        }
        #endregion

        #region Control state requests
        /// <summary>
        /// Sends controlStates as a ushort payload; the fixed key "RequestControlStates" means a
        /// second request queued before the first is sent replaces it.
        /// </summary>
        public void GetControlStates(RequestControlStates controlStates)
        {
            TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0,
                                      string.Format("Requesting control states for tile 0x{0:x4}", TileId));

            TxMessage tileTxMessage = TxMessage.Allocate(MsgCode_USB_REQUEST_CONTROL_STATES);
            tileTxMessage.AddUShort((ushort)controlStates);
            tileTxMessage.End();

            // Queued through the transmitter while the communication threads run; otherwise sent
            // synchronously on the current connection. A failed direct send is only traced.
            if (AreCommunicationThreadsRunning())
            {
                QueueForSend("RequestControlStates", tileTxMessage);
            }
            else if (Connection?.Send(tileTxMessage) != true)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Warning, 0, "Failed to send USB_REQUEST_CONTROL_STATES message");
            }
        }
        #endregion

        /// <summary>
        /// Puts the high byte of the second argument in bits 16..23 above the first argument.
        /// Example: 0x0012 and 0xAB34 give (0xAB &lt;&lt; 16) | 0x0012 = 0xAB0012; the low byte
        /// 0x34 is dropped.
        /// </summary>
        private static int CreateTileId(ushort colorTileSketchId, ushort tileDescriptor)
        {
            return ((tileDescriptor & 0xFF00) >> 8) << 16 | colorTileSketchId;
        }

        /// <summary>
        /// Static like GetIsTile; returns 0 when no reply arrives within 3000, so callers must read
        /// 0 as no id.
        /// </summary>
        public static int ReadTileId(PriroraDeviceProtocol priroraDeviceConnection)
        {
            RxMessage replyMessage = priroraDeviceConnection.SendMessageWaitForReply(
                MsgCode_USB_GET_TILE_ID, 3000);

            //  If no reply, return zero
            if (replyMessage == null) return 0;

            // A 2-byte payload carries one ushort and gives a result equal to it; a 4-byte payload
            // adds a second ushort whose high byte becomes bits 16..23 through CreateTileId. Any
            // other length fails the assert, and if execution continues it is read as the 2-byte
            // form.
            bool is32BitMessage = replyMessage.PayloadLength == 2;
            bool is64BitMessage = replyMessage.PayloadLength == 4;

            PriroraAssert.Assert(is32BitMessage | is64BitMessage, "Received an invalid TileId payload length.");
            //  Sketch ID and Sketch Descriptor are both ushorts

            ushort usbDescriptor   = replyMessage.GetUShort();
            ushort sketchDescriptor = is64BitMessage ? replyMessage.GetUShort() : (ushort)0;

            //  Convert tile ID to an int
            int result = CreateTileId(usbDescriptor, sketchDescriptor);

            RxMessage.Return(replyMessage);
            return result;
        }

        /// <summary>
        /// Success means any reply arrived; the flags stay 0 when the payload is empty, and only
        /// its first byte is read into them.
        /// </summary>
        public static bool InitTile(PriroraDeviceProtocol priroraDeviceConnection, out TileInitFlags initFlags)
        {
            RxMessage tileRxMessage = priroraDeviceConnection.SendMessageWaitForReply(
                MsgCode_USB_INIT, 3000);
            initFlags = 0;

            bool success = tileRxMessage != null;

            if (tileRxMessage != null)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0, "InitTile replay payload size is {0}", tileRxMessage.PayloadLength);
                if (tileRxMessage.PayloadLength > 0)
                {
                    initFlags = (TileInitFlags)tileRxMessage.GetByte();
                }

                RxMessage.Return(tileRxMessage);
            }

            return success;
        }

        /// <summary>
        /// Convenience overload for callers that only need to know whether the tile replied.
        /// </summary>
        public static bool InitTile(PriroraDeviceProtocol priroraDeviceConnection)
        {
            TileInitFlags tileInitFlags;
            return InitTile(priroraDeviceConnection, out tileInitFlags);
        }

        /// <summary>
        /// Runs under m_connectionLock, so Disconnect cannot interleave with it. The version
        /// queries use the new connection before it is published, while IsConnected is still false,
        /// so the receiver does not read from it. It does not release the threads;
        /// StartCommunicationThreads does that.
        /// </summary>
        public virtual void Connect(PriroraDeviceProtocol priroraDeviceConnection)
        {
            lock (m_connectionLock)
            {
                InitializeIO();
                GetSoftwareTileVersions(priroraDeviceConnection);
                // Set CachedHardwareVersion as this can be called on another thread and shouldn't be synchronously 
                // requested each time.
                CachedHardwareVersion = GetHardwareVersion(priroraDeviceConnection);
                // The serial is the communication identifier; Disconnect later moves it to
                // PreviousSerial.
                Serial = priroraDeviceConnection.DeviceCommunication.Identifier;
                Connection = priroraDeviceConnection;

                TracePriroraDevice.TraceEvent(TraceEventType.Information, 0,
                                          string.Format("Connect: Connected to tile ID 0x{0:x4} Serial {1} {2}", TileId,
                                                        Serial, (PreviousSerial != null ? "PreviousSerial " + PreviousSerial : "No Previous Serial")));
            }
        }


        /// <summary>
        /// Passes the disconnect on to every fader controller, every press-mode control creator,
        /// each registered control that implements IHandlesTileDisconnect, and the fader calibrator
        /// if one is set. Disconnect calls it after the connection is closed.
        /// </summary>
        public void HandleTileDisconnect()
        {
            foreach (var controller in m_faderControllers)
            {
                controller.HandleTileDisconnect();
            }

            foreach (var pressModesAssignerControlCreator in m_pressControlCreators)
            {
                pressModesAssignerControlCreator.HandleTileDisconnect();
            }

            TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0, "HandleTileDisconnect: Calling HandleTileDisconnect for controls.");
            foreach (var assignerControl in m_priroraControls)
            {
                if (assignerControl is IHandlesTileDisconnect handledTileDisconnect)
                {
                    TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0, $"HandleTileDisconnect: Handle disconnect for control {assignerControl}");
                    handledTileDisconnect.HandleTileDisconnect();
                }
            }

            FaderCalibrator?.HandleTileDisconnect();
        }

        /// <summary>
        /// Resets the thread gate, closes and clears the connection under the lock, then can wait
        /// for both threads to park. It returns false only when that wait times out; with the
        /// default 0 it returns true. A caller on a communication thread must pass 0: that thread
        /// cannot set its own stop signal while it is blocked here, so the wait could only time
        /// out.
        /// </summary>
        private bool Disconnect(string source, int waitTimeForThreadSignals = 0)
        {
            bool wasCleanStop = true;

            TracePriroraDevice.TraceEvent(TraceEventType.Error, 0, $"Disconnect: Asked to disconnect by \"{source}\" for Tile ID 0x{TileId:x4} Serial {Serial}");
            try
            {
                lock (m_connectionLock)
                {
                    // Closing an already closed tile only adds a warning; the same steps run, and
                    // Connection?.Close skips the null.
                    if (!IsConnected)
                    {
                        TracePriroraDevice.TraceEvent(TraceEventType.Warning, 0, $"Disconnect: \"{source}\" asked to close already closed Tile ID 0x{TileId:x4} Previous serial {PreviousSerial}");
                    }
                    // Resetting the gate first makes each thread park at the top of its next pass
                    // instead of retrying on the now null connection.
                    StopCommunicationThreads();
                    Connection?.Close();
                    Connection = null;
                }

                if (waitTimeForThreadSignals > 0)
                {
                    // Help the transmitter thread get back to waiting on m_areThreadsRunning as soon as 
                    // possible by signalling its event here rather than waiting for one of its 
                    // blocking calls to m_txQueueCheckSendQueueIfSignaled to time-out.
                    m_txQueueCheckSendQueueIfSignaled.Set();

                    TracePriroraDevice.TraceEvent(TraceEventType.Information,
                                              $"Disconnect for Tile ID 0x{TileId:x4} waiting for comms threads to stop");
                    var signalEvents = new[]
                                       {
                                           m_transmitterThreadWaitForStopSignal,
                                           m_receiverThreadWaitForStopSignal
                                       };
                    // WaitAll returns false when the timeout passes first; with the 10000 passed
                    // by DisconnectAndReopen, a thread that stays inside a receive or send longer
                    // than that makes the disconnect count as unclean.
                    var timedOutWaitingForThreadsToSignalStop = !WaitHandle.WaitAll(signalEvents, waitTimeForThreadSignals);
                    wasCleanStop = !timedOutWaitingForThreadsToSignalStop;
                    TracePriroraDevice.TraceEvent(
                        timedOutWaitingForThreadsToSignalStop ? TraceEventType.Warning : TraceEventType.Information,
                        $"Disconnect for Tile ID 0x{TileId:x4} {(timedOutWaitingForThreadsToSignalStop ? "timed out waiting for comms threads to stop" : "comms threads successfully stopped")}");
                }
            }
            catch (Exception e)
            {
                // The exception is traced and swallowed so that the notification and clean-up
                // below still run.
                TracePriroraDevice.TraceEvent(TraceEventType.Error, 0, $"Disconnect: Failed with {e} for Tile ID 0x{TileId:x4}");
            }
            // These steps run even when the locked block threw: controls are told, the serial
            // moves to PreviousSerial only if there was one, and the cached versions are cleared,
            // so IsUpToDate reports false until the next Connect.
            HandleTileDisconnect();

            if (Serial != null)
            {
                PreviousSerial = Serial;
            }
            Serial = null;

            UnregisterDeployment();

            // Lets the manager publish the tile as disconnected with a null serial.
            DeviceManager.SendUpdateListToFunction();
            DeviceManager.SendTileInfoToFunction();

            // Tell scanner to run in case the tile has just disappeared for a short time. This is to ensure
            // we reconnect when it reappears as quickly as possible.
            PriroraDeviceDetector.PromptRedetection();

            return wasCleanStop;
        }

        #region Message receiving and async sending
        /// <summary>
        /// Passed on to the current connection under the lock; ignored while disconnected.
        /// </summary>
        public void SetLogBytesPerInterval(int intervalSeconds)
        {
            lock (m_connectionLock)
            {
                Connection?.SetLogBytesPerInterval(intervalSeconds);
            }
        }

        public void TestDisconnect()
        {
            Disconnect("Diagnostic");
        }

        /// <summary>
        /// "Invalid" when there is no connection object, otherwise the connection's own open state.
        /// </summary>
        public string GetConnectionStateDiagString()
        {
            lock (m_connectionLock)
            {
                if (!IsConnected)
                {
                    return "Invalid";
                }

                return Connection.ConnectionOpen ? "Open" : "Closed";
            }
        }

        /// <summary>
        /// Reads a ushort error code from the payload. Codes 404 to 413 get a fixed text; any other
        /// code is first offered to HandleErrorCodeEvent, and only when that returns false is it
        /// traced with the text "unknown".
        /// </summary>
        private void HandleErrorEvent(RxMessage tileRxMessage)
        {
            ushort code = tileRxMessage.GetUShort();

            //      Possibly one or more of these are now not used ...
            string msg;
            switch (code)
            {
                case 404:
                    msg = "Invalid USB Command";
                    break;
                case 405:
                    msg = "Invalid RGB LED Number";
                    break;
                case 406:
                    msg = "Invalid Mono LED Number";
                    break;
                case 407:
                    msg = "Invalid Display Number";
                    break;
                case 408:
                    msg = "Invalid Fader Number";
                    break;
                case 409:
                    msg = "Invalid Page Number";
                    break;
                case 410:
                    msg = "Cannot Open Flash Device";
                    break;
                case 411:
                    msg = "Cannot Get Flash Info";
                    break;
                case 412:
                    msg = "Program Error";
                    break;
                case 413:
                    msg = "Rx Packet Error";
                    break;
                default:
                    msg = "unknown";
                    if (HandleErrorCodeEvent(tileRxMessage, code))
                    {
                        return; // the tile specific implementation handled this error
                    }

                    break;
            }

            TracePriroraDevice.TraceEvent(TraceEventType.Error, 0,
                                      string.Format("Message from tile 0x{0:x4}: Error code {1}, string '{2}'",
                                                    TileId,
                                                    code, msg));
        }

        /// <summary>
        /// A payload byte of 1 is the tile's acknowledgement of SendDisconnectRequest and releases
        /// the wait in DisconnectAndReopen; any other value is only traced.
        /// </summary>
        private void HandleDisconnectEvent(RxMessage tileRxMessage)
        {
            int response = tileRxMessage.GetByte();
            if (response == 1)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Verbose, "Disconnect Ack received from Tile 0x{0:x4}.", TileId);
                mEVT_FirmwareMessageReceived.Set();
            }
            else
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Error, "Unsupported disconnect request received from Tile 0x{0:x4}.",
                    TileId);
            }
        }

        /// <summary>
        /// Payload byte 0 marks the request; it goes through the transmitter queue, so it is
        /// dropped unless the communication threads are running.
        /// </summary>
        private void SendDisconnectRequest()
        {
            TxMessage disconnectTxMessage = TxMessage.Allocate(MsgCode_USB_DISCONNECT);
            disconnectTxMessage.AddByte(0);
            disconnectTxMessage.End();

            QueueForSend("DisconnectRequest", disconnectTxMessage);
        }

        /// <summary>
        /// Runs on the receiver thread, so it disconnects without waiting for the threads to park;
        /// Disconnect has already prompted redetection, and a second prompt follows.
        /// </summary>
        private void HandleReconnectRequest()
        {
            TracePriroraDevice.TraceEvent(TraceEventType.Error, 0, $"Reconnect required message received from tile 0x{TileId:x4}.");

            Disconnect("Reconnect Required");

            // Tell scanner to run in case it has been stopped by losing the audio in reconnect attempts. This is to ensure
            // reconnect is attempted as soon as possible.
            PriroraDeviceDetector.PromptRedetection();
        }

        public void StartCommunicationThreads()
        {
            TracePriroraDevice.TraceEvent(TraceEventType.Information, 0, $"Starting communication threads for tile ID 0x{TileId:x4} Serial {Serial}");
            m_areThreadsRunning.Set();
        }

        public void StopCommunicationThreads()
        {
            TracePriroraDevice.TraceEvent(TraceEventType.Information, 0, $"Stopping communication threads for tile ID 0x{TileId:x4} Serial {Serial}");
            m_areThreadsRunning.Reset();
        }

        /// <summary>
        /// WaitOne(0) reports the gate's state without blocking.
        /// </summary>
        public bool AreCommunicationThreadsRunning()
        {
            return m_areThreadsRunning.WaitOne(0);
        }

        /// <summary>
        /// Derived tiles return true for codes to discard while IsLocked is set; the base discards
        /// none.
        /// </summary>
        protected virtual bool BlockMessageWhenLocked(byte code)
        {
            return false;
        }

        #region Receiver thread
        /// <summary>
        /// Loops until shutdown begins, parking while the gate is reset. Each pass reads one
        /// message, counts it, skips it when locked and blocked, and otherwise offers it to
        /// HandleTileSpecificMessage and then to the generic switch. Every received message goes
        /// back to the pool, and exceptions are traced so the loop keeps running.
        /// </summary>
        private void ReceiverThread()
        {
            TraceReceiver.TraceEvent(TraceEventType.Information, 0,
                                     string.Format("ReceiverThread 0x{0:X4}: Started", TileId));
            ThreadManager.Add();
            int errorCount = 0;
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                try
                {
                    if (!AreCommunicationThreadsRunning())
                    {
                        m_receiverThreadWaitForStopSignal.Set();
                        // The stop signal is set before blocking so Disconnect can see that this
                        // thread is parked, and reset once the gate opens again.
                        m_areThreadsRunning.WaitOne();
                        m_receiverThreadWaitForStopSignal.Reset();
                    }

                    //  If no connection, we can't receive anything
                    if (!IsConnected)
                    {
                        // The gate can be open while there is no connection; the loop then polls
                        // every 3000 ms and traces only attempts 0, 10, 20 and so on, about once
                        // every 30 seconds.
                        if (errorCount % 10 == 0)
                        {
                            TraceReceiver.TraceEvent(TraceEventType.Warning, 0,
                                                     $"ReceiverThread 0x{TileId:X4}: connection is null retrying after 3 seconds...");
                        }
                        Thread.Sleep(3000);
                        errorCount++;
                        continue;
                    }

                    // Reset so that the next loss of connection traces its first retry at once.
                    errorCount = 0;
                    TraceReceiver.TraceEvent(TraceEventType.Information, 0,
                                             $"ReceiverThread 0x{TileId:X4}: Calls receive...");
                    var rxMessage = Connection.Receive(0);
                    TraceReceiver.TraceEvent(TraceEventType.Information, 0,
                                             $"ReceiverThread 0x{TileId:X4}: Gets a message [{rxMessage}]");
                    // A null receive counts as link failure and disconnects from this thread; the
                    // IsConnected check skips a second disconnect when another path has already
                    // closed the link.
                    if (rxMessage == null)
                    {
                        TraceReceiver.TraceEvent(TraceEventType.Warning, 0,
                                                 $"ReceiverThread 0x{TileId:X4}: Tile receive failed.");
                        if (IsConnected)
                        {
                            Disconnect("Receiver");
                        }
                        continue;
                    }

                    long start = Stopwatch.GetTimestamp();

                    #region Message logging and debugging
                    // Counted before the lock check, so discarded messages still appear in Show.
                    m_messageCountPerCode[rxMessage.Code]++;
                    #endregion

                    bool isBlocked = BlockMessageWhenLocked(rxMessage.Code);
                    TraceReceiver.TraceEvent(TraceEventType.Information, 0,
                                                $"ReceiverThread 0x{TileId:X4}: " +
                                                $" Received Message {rxMessage.Code}, is blocked {isBlocked}, is locked {IsLocked}");
                    // A message is discarded only when the tile is locked and its code is in the
                    // derived blocked set; either way it is returned to the pool below.
                    if (!(IsLocked && isBlocked))
                    {
                        // Derived handlers go first; a true result skips the generic switch, so a
                        // derived class can take over any code, including the error, reconnect and
                        // disconnect codes.
                        if (!HandleTileSpecificMessage(rxMessage))
                        {
                            switch (rxMessage.Code)
                            {
                                case MsgCode_USB_FIRMWARE_PROGRAM_ERROR:
                                case MsgCode_USB_FIRMWARE_PROGRAM_DONE:
                                    HandleAssertGenerateEvent(rxMessage);
                                    break;
                                case MsgCode_USB_ERROR_EVENT:
                                    HandleErrorEvent(rxMessage);
                                    break;
                                case MsgCode_USB_RECONNECT_REQUEST:
                                    HandleReconnectRequest();
                                    break;
                                case MsgCode_USB_DISCONNECT:
                                    HandleDisconnectEvent(rxMessage);
                                    break;
                                default:
                                    //  Ignore every other incoming message.
                                    TraceReceiver.TraceEvent(TraceEventType.Error, 0,
                                                                $"ReceiverThread 0x{TileId:X4}: " +
                                                                $"Unhandled message: {rxMessage.Code}");
                                    break;
                            }
                        }
                        else
                        {
                            TraceReceiver.TraceEvent(TraceEventType.Verbose, 0,
                                                        $"ReceiverThread 0x{TileId:X4}: " +
                                                        $"Message was handled by child class");
                        }
                    }

                    long stop = Stopwatch.GetTimestamp();
                    RxMessage.Return(rxMessage);

                    bool traceVerbose = TraceReceiver.Switch.ShouldTrace(TraceEventType.Verbose);

                    // The time spans handling only, from after the receive to before the return;
                    // above 40 ms, with verbose tracing on or in development mode, a debug status
                    // bar message is raised.
                    if (traceVerbose || ProcessUtil.IsInDevelopmentMode)
                    {
                        float elapsed = StopwatchHelperFunctions.TimestampTicksToMilliseconds(stop - start);

                        if (elapsed > 40.0f)
                        {
                            if (traceVerbose)
                            {
                                TraceReceiver.TraceEvent(TraceEventType.Verbose, 0,
                                                            $"ReceiverThread 0x{TileId:X4}: " +
                                                            $"Took {elapsed} to receive {rxMessage.Code}");
                            }

                            StatusBarLib.StatusBar.SendMessage(new DebugErrorMsgEventArgs($"USB RX took {elapsed} to process {rxMessage.Code}",
                                NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Standard));
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceReceiver.TraceEvent(TraceEventType.Error, 0,
                                             String.Format("ReceiverThread 0x{0:X4}: Unhandled exception: {1}", TileId, e));
                }
            }

            TraceReceiver.TraceEvent(TraceEventType.Information, 0,
                                     String.Format("ReceiverThread 0x{0:X4}: Ended", TileId));
        }
        #endregion

        #region Transmitter Thread
        /// <summary>
        /// Ownership of tileTxMessage passes here in every case: it goes back to the pool when the
        /// threads are parked. Under the lock, an existing key has its old message returned and
        /// replaced without being queued again, so it keeps its original place and priority;
        /// calling SendFlash twice before the transmitter runs sends only the second message, once.
        /// A new key is queued by isLowPriority, and the event is set after the lock is released.
        /// </summary>
        public void QueueForSend(string msgKey, TxMessage tileTxMessage, bool isLowPriority = false)
        {
            if (!AreCommunicationThreadsRunning())
            {
                TraceTransmitter.TraceEvent(TraceEventType.Verbose,
                                            "Call to QueueForSend but comms threads aren't running. Ignoring send request.");
                TxMessage.Return(tileTxMessage);
                return;
            }
            var startTimeStamp = Stopwatch.GetTimestamp();
            int count = 0;
            lock (m_sendQueueLock)
            {
                if (m_sendDictionary.ContainsKey(msgKey))
                {
                    TxMessage.Return(m_sendDictionary[msgKey]);
                }
                else if (isLowPriority)
                {
                    m_lowSendQueue.Enqueue(msgKey);
                    // Used only for the trace; it stays 0 when an existing key is replaced.
                    count = m_lowSendQueue.Count;
                }
                else
                {
                    m_normalSendQueue.Enqueue(msgKey);
                    count = m_normalSendQueue.Count;
                }

                m_sendDictionary[msgKey] = tileTxMessage;
            }

            var queueTimeMilliseconds = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - startTimeStamp);

            TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0,
                                      string.Format("Tile {0} queued message to transmit {1}", TileId, msgKey));

            var priority = isLowPriority ? "Low" : "Normal";
            TraceTransmitter.TraceEvent(TraceEventType.Verbose, 0,
                                        $"Tile {TileId} queued message to transmit {msgKey}" +
                                        $" took {queueTimeMilliseconds}ms. {priority} queue count is {count}");

            m_txQueueCheckSendQueueIfSignaled.Set();
        }

        /// <summary>
        /// Sends on the current connection without the queue lock held. A false result from Send
        /// counts as link failure and disconnects from the transmitter thread; an exception is only
        /// traced. The transmitter returns the message to the pool afterwards.
        /// </summary>
        protected void SendTileTxMessageToTile(TxMessage tileTxMessage)
        {
            if (!IsConnected)
            {
                TraceTransmitter.TraceEvent(TraceEventType.Verbose, 0,
                                            string.Format(
                                                "Tile 0x{0:x4} : TransmitterThread: Connection invalid. Not sending message",
                                                TileId));
                return;
            }

            // Buffer[1] is compared with a message code, so it holds the code; flash-timeout
            // messages are left out of this verbose trace.
            if (TraceTransmitter.Switch.ShouldTrace(TraceEventType.Verbose) &&
                tileTxMessage.Buffer[1] != MsgCode_USB_SET_TILE_FLASH_TIMEOUT)
            {
                TraceTransmitter.TraceEvent(TraceEventType.Verbose, 0,
                                            string.Format(
                                                "Tile 0x{0:x4} : TransmitterThread: Sending Message: {1}",
                                                TileId, tileTxMessage.Buffer[1]));
            }

            try
            {
                bool succeeded = Connection.Send(tileTxMessage);
                if (!succeeded)
                {
                    TracePriroraDevice.TraceEvent(TraceEventType.Warning, 0,
                                                string.Format("Tile 0x{0:x4} : TransmitterThread: Failed to send message : {1}",
                                                TileId, tileTxMessage));
                    Disconnect("Transmitter");
                }
            }
            catch (Exception e)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Error, 0,
                                          string.Format("Tile 0x{0:x4} : TransmitterThread: Unhandled exception: {1}", TileId,
                                                        e));
            }
        }

        /// <summary>
        /// Traces at Information when a step takes longer than its threshold; the transmitter
        /// passes 5 for lock waits and 2 for sends, and the default is 40.
        /// </summary>
        private void TrackSetLockTime(long elapsedMilliseconds, string lockName, int warningThresholdMilliseconds = 40)
        {
            if (elapsedMilliseconds > warningThresholdMilliseconds)
            {
                TraceTransmitter.TraceEvent(TraceEventType.Information, 0,
                                            $"Tile 0x{TileId:x4} Lock {lockName} took {elapsedMilliseconds} elapsedMilliseconds");
            }
        }

        /// <summary>
        /// Each pass takes both queue counts under the lock, then sends exactly that many normal
        /// messages and at most one low-priority message; anything queued after the count waits for
        /// the next pass. With 3 normal and 4 low queued, a pass sends 3 normal and 1 low, so
        /// low-priority traffic drains one message per pass. When both counts are zero the thread
        /// blocks on the event.
        /// </summary>
        private void TransmitterThread()
        {
            TraceTransmitter.TraceEvent(TraceEventType.Information, 0,
                                        string.Format("Transmitter Thread 0x{0:X4}: Started", TileId));
            var stopWatch = new Stopwatch();
            ThreadManager.Add();
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                if (!AreCommunicationThreadsRunning())
                {
                    m_transmitterThreadWaitForStopSignal.Set();
                    m_areThreadsRunning.WaitOne();
                    m_transmitterThreadWaitForStopSignal.Reset();
                }

                stopWatch.Restart();
                int normalMessagesInQueue;
                int lowMessagesInQueue;
                lock (m_sendQueueLock)
                {
                    normalMessagesInQueue = m_normalSendQueue.Count;
                    lowMessagesInQueue = m_lowSendQueue.Count;
                }

                stopWatch.Stop();

                TrackSetLockTime(stopWatch.ElapsedMilliseconds, "Initial lock delay", 5);

                // The event may already be set by a QueueForSend made after the count was taken;
                // WaitOne then returns at once and the next pass picks the message up.
                if ((normalMessagesInQueue + lowMessagesInQueue) == 0)
                {
                    //  Wait till sth to do
                    m_txQueueCheckSendQueueIfSignaled.WaitOne();
                }
                else
                {
                    // The dequeue and the dictionary removal happen together under the lock, so a
                    // concurrent QueueForSend with the same key creates a new entry instead of
                    // replacing a message already taken for sending.
                    for (int i = 0; i < normalMessagesInQueue; i++)
                    {
                        stopWatch.Restart();
                        TxMessage tileTxMessage;
                        lock (m_sendQueueLock)
                        {
                            string key = m_normalSendQueue.Dequeue();
                            tileTxMessage = m_sendDictionary[key];
                            m_sendDictionary.Remove(key);
                        }
                        stopWatch.Stop();
                        TrackSetLockTime(stopWatch.ElapsedMilliseconds, "Normal priority message lock", 5);

                        stopWatch.Restart();
                        SendTileTxMessageToTile(tileTxMessage);
                        stopWatch.Stop();
                        TrackSetLockTime(stopWatch.ElapsedMilliseconds, "Normal priority message send", 2);
                        TxMessage.Return(tileTxMessage);
                    }
                    if (lowMessagesInQueue > 0)
                    {
                        stopWatch.Restart();
                        TxMessage tileTxMessage;
                        lock (m_sendQueueLock)
                        {
                            string key = m_lowSendQueue.Dequeue();
                            tileTxMessage = m_sendDictionary[key];
                            m_sendDictionary.Remove(key);
                        }
                        stopWatch.Stop();
                        TrackSetLockTime(stopWatch.ElapsedMilliseconds, "Low priority message lock", 5);

                        stopWatch.Restart();
                        SendTileTxMessageToTile(tileTxMessage);
                        stopWatch.Stop();
                        TrackSetLockTime(stopWatch.ElapsedMilliseconds, "Low priority message send", 2);
                        TxMessage.Return(tileTxMessage);
                    }
                }
            }

            TraceTransmitter.TraceEvent(TraceEventType.Information, 0,
                                        string.Format("Transmitter Thread 0x{0:X4}: Finished", TileId));
        }
        #endregion

        #region Misc outgoing messages
        /// <summary>
        /// These senders each use a fixed key, so repeated calls before the transmitter runs merge
        /// into the latest value.
        /// </summary>
        protected void SetBitmapDisplayGlobalIntensity(ushort intensity)
        {
            TxMessage tileTxMessage = TxMessage.Allocate(MsgCode_USB_BITMAP_DISPLAY_GLOBAL_INTENSITY);
            tileTxMessage.AddUShort(intensity);
            tileTxMessage.End();

            QueueForSend("TileBitmapIntensity", tileTxMessage);
        }

        public void SetFaderMoveThreshold()
        {
            TxMessage tileTxMessage = TxMessage.Allocate(MsgCode_USB_TX_FADER_MOVE_THRESHOLD);
            tileTxMessage.AddUShort((ushort)FaderController.FaderMoveThreshold);
            tileTxMessage.End();

            QueueForSend("TileFaderMoveThreshold", tileTxMessage);
        }

        /// <summary>
        /// Sends code as a one-byte payload under the key "TileFlash".
        /// </summary>
        public void SendFlash(byte code)
        {
            TxMessage tileTxMessage = TxMessage.Allocate(MsgCode_USB_SET_TILE_FLASH_TIMEOUT);
            tileTxMessage.AddByte(code);
            tileTxMessage.End();

            QueueForSend("TileFlash", tileTxMessage);
        }
        #endregion

        #endregion

        #endregion

        #region Properties
        public int TileId => m_id;

        /// <summary>
        /// Set by EnableTileLock and read by the receiver to decide whether blocked codes are
        /// discarded.
        /// </summary>
        protected bool IsLocked { get; set; }
        #endregion

        #region Protected properties
        protected PriroraDeviceManager DeviceManager { get; }
        #endregion

        #region ConfigurationMode - can be changed via the UI
        public bool ConfigurationMode { get; private set; }

        /// <summary>
        /// Hook for derived classes; the base does nothing.
        /// </summary>
        public virtual void PerformTileSpecificInit()
        {
        }

        /// <summary>
        /// Writes a diagnostic dump to the console; a thread reported as "Stopped" has its stop
        /// signal set and is parked on the gate, and the connection details are read under
        /// m_connectionLock.
        /// </summary>
        public virtual void Show(string preamble)
        {
            Console.WriteLine(string.Format("{0}  Tile ID: 0x{1:X} (decimal {2}) {3}", preamble, TileId, TileId,
                                            Serial != null ? "Serial " + Serial : "PreviousSerial " + PreviousSerial));
            Console.WriteLine(string.Format("{0}  Red Scaling Factor: {1} Green Scaling Factor: {2} Blue Scaling Factor: {3}", preamble, m_redScalingFactor, m_greenScalingFactor, m_blueScalingFactor));
            Console.WriteLine(string.Format("{0}  Is Locked: {1}", preamble, IsLocked));
            Console.WriteLine(string.Format("{0}  Hardware Version: {1}", preamble, CachedHardwareVersion));
            Console.WriteLine(string.Format("{0}  Number of controls: {1}", preamble, m_priroraControls.Count));
            Console.WriteLine(string.Format("{0}  Send queue depth: {1}", preamble, m_normalSendQueue.Count));
            Console.WriteLine(string.Format("{0}  Lower priority queue depth: {1}", preamble, m_lowSendQueue.Count));
            Console.WriteLine(string.Format("{0}  Send dictionary size: {1}", preamble, m_sendDictionary.Count));
            Console.WriteLine(preamble + "  Current Software Version: " + CurrentSwVersion + " Required Software Version: " + RequiredSwVersion);
            Console.WriteLine(preamble + "  Installed software versions:");
            foreach (KeyValuePair<byte, uint> kvp in m_installedSwVersionsPerModule.OrderBy(kvp => kvp.Key))
            {
                Console.WriteLine(string.Format("{0}   Module {1} version is {2}", preamble, kvp.Key, kvp.Value));
            }
            Console.WriteLine(preamble + "  Required software version:");
            foreach (KeyValuePair<byte, uint> kvp in m_requiredSwVersionsPerModule.OrderBy(kvp => kvp.Key))
            {
                Console.WriteLine(string.Format("{0}   Module {1} version is {2}", preamble, kvp.Key, kvp.Value));
            }

            Console.WriteLine(string.Format("{0}  UpToDate: {1}", preamble, IsUpToDate()));
            var send = m_transmitterThreadWaitForStopSignal.WaitOne(0) ? "Stopped" : "Running";
            var receive = m_receiverThreadWaitForStopSignal.WaitOne(0) ? "Stopped" : "Running";
            Console.WriteLine(preamble + "  Transmitter Thread is " + send);
            Console.WriteLine(preamble + "  Receiver Thread is " + receive);

            Console.WriteLine(preamble + "  Messages per code:");
            for (int index = 0; index < m_messageCountPerCode.Length; index++)
            {
                if (m_messageCountPerCode[index] != 0)
                    Console.WriteLine(string.Format("{0}   Code {1} received {2} time(s)",
                                      preamble, index, m_messageCountPerCode[index]));
            }

            lock (m_connectionLock)
            {
                if (Connection != null && Connection.ConnectionOpen)
                {
                    Console.WriteLine(preamble + "  Connection:");
                    Connection.Show(preamble + "    ");
                }
                else
                {
                    Console.WriteLine(preamble + "  Connection was invalid. Previous serial was " + PreviousSerial);
                }
            }
        }

        /// <summary>
        /// The property is stored first, so ConfigurationModeUpdated overrides can read
        /// ConfigurationMode as well as the argument.
        /// </summary>
        public void SetConfigurationMode(bool configurationMode)
        {
            ConfigurationMode = configurationMode;
            ConfigurationModeUpdated(ConfigurationMode);
        }

        protected virtual void ConfigurationModeUpdated(bool configurationMode)
        {
        }
        #endregion

        #region Async messaging scaling factors

        /// <summary>
        /// Clamps to 0..1: 1.3 gives 1.0, -0.2 gives 0.0, and 0.5 is kept.
        /// </summary>
        private static double KeepInRange(double x)
        {
            if (x > 1.0)
            {
                return 1.0;
            }

            if (x < 0.0)
            {
                return 0.0;
            }

            return x;
        }

        /// <summary>
        /// Re-applies the manager's global surface intensity so a changed factor takes effect; with
        /// a negative global value the setter only stores the factor.
        /// </summary>
        private void UpdateDisplayAndBitmapIntensities()
        {
            var globalSurfaceIntensityPercentage = PriroraDeviceManager.Instance.SurfaceIntensityPercentage;
            if (globalSurfaceIntensityPercentage < 0) return;
            SetSurfaceIntensityPercentages(globalSurfaceIntensityPercentage);
        }

        public double RedScalingFactor
        {
            get => m_redScalingFactor;
            set
            {
                m_redScalingFactor = KeepInRange(value);
                UpdateDisplayAndBitmapIntensities();
            }
        }

        public double GreenScalingFactor
        {
            get => m_greenScalingFactor;
            set
            {
                m_greenScalingFactor = KeepInRange(value);
                UpdateDisplayAndBitmapIntensities();
            }
        }

        public double BlueScalingFactor
        {
            get => m_blueScalingFactor;
            set
            {
                m_blueScalingFactor = KeepInRange(value);
                UpdateDisplayAndBitmapIntensities();
            }
        }
        #endregion

        #region Async messaging Test/lock mode
        /// <summary>
        /// Passes test mode to the RGB LEDs, mono LEDs and analogue meters; faders are not
        /// involved.
        /// </summary>
        public virtual void EnableTestMode(bool enable)
        {
            TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0, string.Format("EnableTestMode set to {0}", enable));

            foreach (var led in m_rgbLeds)
            {
                led.SetTestMode(enable);
            }

            foreach (var led in m_monoLeds)
            {
                led.SetTestMode(enable);
            }

            foreach (var meter in m_analogueMeters)
            {
                meter.SetTestMode(enable);
            }
        }

        /// <summary>
        /// IsLocked is set before the LEDs change, so the receiver starts discarding blocked codes
        /// from this point; on unlock each fader controller re-applies its saved position.
        /// </summary>
        public virtual void EnableTileLock(bool enable)
        {
            TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0, string.Format("EnableTileLock set to {0}", enable));
            IsLocked = enable;

            foreach (var led in m_rgbLeds)
            {
                led.SetLockMode(enable);
            }

            foreach (var led in m_monoLeds)
            {
                led.SetLockMode(enable);
            }

            if (!IsLocked)
            {
                // Re-apply saved fader positions to generate UI event
                foreach (var faderController in m_faderControllers)
                {
                    faderController.ReapplyFaderPosition();
                }
            }
        }
        #endregion


        /// <summary>
        /// Two steps: CreateTileValueEventArgs lets a derived class return a subclass, and
        /// FillTileValueEventArgs fills the base fields, which overrides can extend.
        /// </summary>
        public TileValueEventArgs GetValueEventArgs()
        {
            var ret = CreateTileValueEventArgs();
            FillTileValueEventArgs(ret);

            return ret;
        }

        protected virtual TileValueEventArgs CreateTileValueEventArgs()
        {
            return new TileValueEventArgs();
        }

        protected virtual void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            tvea.TileId = TileId;
            tvea.IsConnected = IsConnected;
            tvea.ControlList = new List<ControlId>();
            tvea.TileSerial = Serial;
            // True only while UpdateFirmware runs, between its two SetFWUpdateMode calls.
            tvea.IsDoingFirmwareUpdate = IsDoingFirmwareUpdate;

            foreach (var ctrl in ListOfAssignerControlIds())
            {
                tvea.ControlList.Add(ctrl);
            }
        }

        #region Control registration/list functions 

        /// <summary>
        /// Registration order is the order of the control list reported in the tile value event
        /// args.
        /// </summary>
        public void AddControl(AssignerControl control)
        {
            m_priroraControls.Add(control);
        }

        public void AddPressModesAssignerControlCreator(PressModesAssignerControlCreator pressModesAssignerControlCreator)
        {
            m_pressControlCreators.Add(pressModesAssignerControlCreator);
        }

        /// <summary>
        /// Returns a new list, so callers can keep or change it without touching the registered
        /// controls.
        /// </summary>
        protected List<ControlId> ListOfAssignerControlIds()
        {
            var ret = new List<ControlId>();

            foreach (var c in m_priroraControls)
            {
                ret.Add(c.Id);
            }

            return ret;
        }

        public void ShowControls()
        {
            Console.WriteLine("");
            Console.WriteLine(String.Format("Tile Id 0x{0:x4}", TileId));
            foreach (var control in m_priroraControls)
            {
                Console.WriteLine(String.Format("  {0}", control));
            }
            Console.WriteLine();
        }
        #endregion

        public override string ToString()
        {
            return "PriroraDevice " + Serial;
        }

        #region Dispose

        /// <summary>
        /// The managed path releases the wait handles, the MD5 instance and the fader calibrator
        /// when it implements IDisposable.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                // dispose managed state (managed objects).
                m_txQueueCheckSendQueueIfSignaled.Dispose();
                m_md5Hash.Dispose();
                m_areThreadsRunning.Dispose();
                m_transmitterThreadWaitForStopSignal.Dispose();
                m_receiverThreadWaitForStopSignal.Dispose();
                mEVT_FirmwareMessageReceived.Dispose();
                (FaderCalibrator as IDisposable)?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Firmware update
        /// <summary>
        /// Lets derived classes check a module index against the list they declare.
        /// </summary>
        protected bool IsValidModuleIndex(byte moduleIndex)
        {
            return FirmwareModuleIndexes.Contains(moduleIndex);
        }

        private bool IsDoingFirmwareUpdate { get; set; }
        /// <summary>
        /// Setting Serial here makes the tile info show the serial during an update even though
        /// Disconnect cleared it; UpdateFirmware ends by calling this with null.
        /// </summary>
        private void SetFWUpdateMode(bool isDoingFirmwareUpdate, string serial)
        {
            IsDoingFirmwareUpdate = isDoingFirmwareUpdate;
            Serial = serial;
            DeviceManager.SendTileInfoToFunction();
        }

        /// <summary>
        /// Reads and transforms every module image up front; a missing file name or an unreadable
        /// file throws InvalidOperationException before anything is sent, so UpdateFirmware fails
        /// without disconnecting the tile.
        /// </summary>
        private Dictionary<byte, byte[]> GetFirmwareDataForAllModules()
        {
            // The map will use the byte handle as the key, the byte[] as the firmware data. The order
            // of the keys must match the order of the metadata in FirmwareModuleIndexes.
            var firmwareDataAndNames = new Dictionary<byte, byte[]>();

            foreach (byte moduleIndex in FirmwareModuleIndexes)
            {
                string filename = GetTileFirmwareFilename(moduleIndex);
                if(string.IsNullOrEmpty(filename))
                {
                    throw new InvalidOperationException($"Could not get tile firmware file name for module {moduleIndex}.");
                }

                var firmwareData = ReadFile(filename);
                if (firmwareData == null)
                {
                    throw new InvalidOperationException("Could not read tile firmware file '" + filename + "'.");
                }
                firmwareData = GetFirmwareDataFromFirmwareFile(firmwareData);
                firmwareDataAndNames.Add(moduleIndex, firmwareData);
            }

            return firmwareDataAndNames;
        }

        /// <summary>
        /// Reads all images, disconnects and reopens a private connection, then for each module
        /// prepares it and sends the data, and in the finally always sends the MD5 checksum, waits
        /// for the tile's result and requests a restart. A failure marks the update failed, but
        /// later modules are still tried. In every case the private connection is closed and
        /// disposed and update mode is cleared; it returns true only when every module succeeded.
        /// </summary>
        internal bool UpdateFirmware(Action<FirmwareUpdateProgress> progressAction)
        {
            PriroraDeviceProtocol priroraDeviceConnection = null;
            const string updatingFirmwarePart1Message  = "Updating tile firmware";

            bool failed = false;

            try
            {
                //  Read all file data first. Needs to before potentially upgrading multiple modules.
                Dictionary<byte, byte[]> moduleIndexToFirmwareDataMap = GetFirmwareDataForAllModules();

                // Send update message and handle the errors straight away
                progressAction(new FirmwareUpdateProgress(updatingFirmwarePart1Message, 0, inProgress: true, hasFailed: failed));

                // Reads the identifier from the live connection before Disconnect clears it; when
                // there is no connection this throws, and the update reports an error at 0
                // percent.
                string serial = Connection.DeviceCommunication.Identifier;
                priroraDeviceConnection = DisconnectAndReopen(serial);
                SetFWUpdateMode(true, serial);

                int moduleCounter = 0;
                int moduleCount = moduleIndexToFirmwareDataMap.Count;
                // Each module gets an equal share of 100: with 4 modules the share is 25, so the
                // third module (counter 2) starts at 50 and its checkpoints at 0.25, 0.5, 0.75 and
                // 1 report 56, 62, 68 and 75.
                float fractionPerModule = 100f / moduleCount;

                foreach (var moduleIndexToFirmwareDataMapKeyValuePair in moduleIndexToFirmwareDataMap)
                {
                    bool firmwareFailedForTile = false;
                    byte moduleIndex = moduleIndexToFirmwareDataMapKeyValuePair.Key;
                    byte[] firmwareData = moduleIndexToFirmwareDataMapKeyValuePair.Value;

                    var progressForStartingModuleFw = moduleCounter * fractionPerModule;
                    s_firmwareTrace.TraceEvent(TraceEventType.Verbose, 0, "Updating tile with device ID " + serial);

                    int progress = GetProgressPercentage(0.25f, progressForStartingModuleFw, fractionPerModule);

                    progressAction(new FirmwareUpdateProgress(
                        $"Sending tile firmware for module {moduleIndex}", progress, true,
                        hasFailed: failed));

                    try
                    {
                        // Next we start the update of the tile
                        if (!PrepareTileForFirmwareUpdate(priroraDeviceConnection, moduleIndex))

                        {
                            // Throwing here lands in the catch below, which marks the module
                            // failed; the finally still sends the checksum and the restart
                            // request.
                            throw new InvalidOperationException(
                                "TransmitFirmwareStartToTile failed when firmware download command to tile with device ID " + serial);
                        }

                        TransmitFirmwareDataToDevice(priroraDeviceConnection, firmwareData);
                        s_firmwareTrace.TraceEvent(TraceEventType.Verbose, 0, "TransmitFirmwareDataToDevice finished sending firmware");
                    }
                    catch (Exception e)
                    {
                        failed = true;
                        firmwareFailedForTile = true;

                        s_firmwareTrace.TraceEvent(TraceEventType.Error, 0,
                            $"Failed to update tile firmware for module {moduleIndex} for device ID {serial}. Exception: {e}");
                    }
                    finally
                    {
                        progress = GetProgressPercentage(0.5f, progressForStartingModuleFw, fractionPerModule);

                        progressAction(new FirmwareUpdateProgress(
                            $"Processing tile firmware for module {moduleIndex}",
                            progress, true,
                            hasFailed: failed));

                        // At this point make sure the tile receives the hash. If this fails then we can't continue.
                        s_firmwareTrace.TraceEvent(TraceEventType.Information, 0, $"Transmitting firmware checksum for {serial}, module {moduleIndex}");

                        // These steps run even after a failed prepare or transfer; firmwareData is
                        // the transformed image, the same bytes that were sent.
                        if (!SendFirmwareChecksum(priroraDeviceConnection, firmwareData))
                        {
                            failed = true;
                            firmwareFailedForTile = true;
                        }

                        // Wait for the ACK from the tile.
                        s_firmwareTrace.TraceEvent(TraceEventType.Information, 0, $"Waiting for update response for device {serial}, module {moduleIndex}");
                        if (!WaitForFirmwareUpdateResponse(priroraDeviceConnection))
                        {
                            failed = true;
                            firmwareFailedForTile = true;
                        }

                        // Restart the tile into new firmware.
                        progress = GetProgressPercentage(0.75f, progressForStartingModuleFw, fractionPerModule);

                        progressAction(new FirmwareUpdateProgress(
                                        $"Restarting tile module {moduleIndex}",
                                        progress,
                                        true,
                                        hasFailed: failed));

                        s_firmwareTrace.TraceEvent(TraceEventType.Information, 0, $"Restarting tile firmware {serial}, module {moduleIndex}");
                        if (!RequestFirmwareRestart(priroraDeviceConnection))
                        {
                            failed = true;
                            firmwareFailedForTile = true;
                        }

                        // The main module gets a fixed 10000 ms pause after its restart request
                        // before the next module starts.
                        if (ModuleIndexIsMainModule(moduleIndex))
                        {
                            Thread.Sleep(10000);
                        }
                    }

                    if (firmwareFailedForTile)
                    {
                        s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, $"Failed to update tile firmware for module {moduleIndex} for device ID {serial}");
                        failed = true;
                    }
                    else
                    {
                        progress = GetProgressPercentage(1, progressForStartingModuleFw, fractionPerModule);

                        progressAction(new FirmwareUpdateProgress($"Tile firmware for module {moduleIndex} complete.",
                            progress, true, hasFailed: failed));
                    }

                    moduleCounter++;
                }

                // Throwing routes to the catch, which reports the update as failed at 0 percent
                // and returns false.
                if (failed)
                {
                    throw new InvalidOperationException("Device " + serial + " failed to update one or more modules.");
                }

                int totalProgress = 100;
                progressAction(new FirmwareUpdateProgress("Tile firmware update complete",
                    totalProgress, false, false));
                return true;
            }
            catch (Exception e)
            {
                int totalProgress = 0;
                progressAction(new FirmwareUpdateProgress("Tile firmware update error", totalProgress, false,
                    true));

                s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, $"UpdateFirmware failed with {e}");
                return false;
            }
            finally
            {
                // Only the private connection is closed; the tile's own Connection stays null, so
                // reconnecting is left to the detection prompted during Disconnect.
                priroraDeviceConnection?.Close();
                priroraDeviceConnection?.Dispose();
                SetFWUpdateMode(false, null);
            }
        }

        /// <summary>
        /// Asks the tile to disconnect through the transmitter queue, waits up to 2000 ms for the
        /// acknowledgement that the receiver handles, then disconnects locally and waits up to
        /// 10000 ms for both threads to park. Without an acknowledgement it also sleeps 7000 ms. It
        /// then makes up to 6 attempts, 1000 ms apart, to detect and open the device with the same
        /// serial, and throws when none opens or the identifier differs.
        /// </summary>
        private PriroraDeviceProtocol DisconnectAndReopen(string serial)
        {
            // Reset before the request so that an earlier acknowledgement cannot satisfy this
            // wait.
            mEVT_FirmwareMessageReceived.Reset();
            SendDisconnectRequest();

            bool ackReceived = mEVT_FirmwareMessageReceived.WaitOne(2000);
            s_firmwareTrace.TraceEvent(TraceEventType.Information, "Disconnect request to tile with serial {0} {1} by device",
                serial, ackReceived ? "accepted" : "ignored");

            // If the threads do not park in time the update stops here, before any firmware is
            // sent.
            if (!Disconnect("Update", waitTimeForThreadSignals: 10000))
            {
                throw new InvalidOperationException("DisconnectAndReopen failed to Disconnect from tile with serial " + serial);
            }

            // Wait for a while for the tile to hang up and then try multiple times to
            // reconnect since the tile is maybe going to disconnect and reappear if needing a firmware
            // update involving a reboot
            // if we received an ACK to the disconnect request don't wait
            if (!ackReceived)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Information, "Waiting for tile with serial {0} to disconnect", serial);
                Thread.Sleep(7000);
            }

            // try to reconnect for a while
            const int numTrials = 6;
            PriroraDeviceProtocol priroraDeviceConnection = null;
            bool reconnected = false;

            for (int i = 1; i <= numTrials; i++)
            {
                // Each attempt detects the device by serial again; a detection miss or a failed
                // Open leads to the 1000 ms pause and the next attempt, and a successful Open
                // leaves the loop at once.
                var priroraDeviceCommunication = PriroraDeviceDetector.DetectSpecificDevice(serial);
                if (priroraDeviceCommunication == null)
                {
                    s_firmwareTrace.TraceEvent(TraceEventType.Information,
                        "Reopen device attempt {0} failed to rediscover to tile with serial {1}", i, serial);
                }
                else
                {
                    priroraDeviceConnection = new PriroraDeviceProtocol(priroraDeviceCommunication);
                    if (!priroraDeviceConnection.Open())
                    {
                        s_firmwareTrace.TraceEvent(TraceEventType.Information,
                            "Reopen device attempt {0} failed to open connection to tile with serial {1}", i, serial);
                    }
                    else
                    {
                        reconnected = true;
                        break;
                    }
                }

                // Wait for a short time before the next attempt
                Thread.Sleep(1000);
            }

            if (!reconnected)
            {
                throw new InvalidOperationException("DisconnectAndReopen failed to rediscover and open connection to tile with serial " + serial);
            }

            // Make sure we've got the exact device we asked for
            if (serial != priroraDeviceConnection.DeviceCommunication.Identifier)
            {
                // The opened device's identifier is compared with the requested serial, and a
                // mismatch throws.
                throw new InvalidOperationException("DisconnectAndReopen opened connection to incorrect tile with serial " +
                                                    priroraDeviceConnection.DeviceCommunication.Identifier + ". Expected " + serial + ".");
            }

            return priroraDeviceConnection;
        }

        /// <summary>
        /// Sends the download-finish message straight on the private connection, since the queue is
        /// unusable while the threads are parked; the finally returns the message and always pauses
        /// 1000 ms, even after a failed send.
        /// </summary>
        private bool SendFirmwareChecksum(PriroraDeviceProtocol priroraDeviceConnection, byte[] firmwareData)
        {
            string deviceId = priroraDeviceConnection.DeviceCommunication.Identifier;

            TxMessage msg = null;
            try
            {
                msg = GetFirmwareSaveDownloadMessage(firmwareData);

                if (!priroraDeviceConnection.Send(msg))
                {
                    s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, "Unable to send save firmware command to tile with device ID " + deviceId + ".");
                    return false;
                }
            }
            catch (Exception e)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, $"FinaliseFirmwareUpdate threw exception trying to send firmware checksum for {deviceId}. Exception {e}");
                return false;
            }
            finally
            {
                if (msg != null) TxMessage.Return(msg);

                // Need to give the tile an opportunity to save.
                Thread.Sleep(1000);
            }

            return true;
        }

        /// <summary>
        /// Reads straight from the private connection for up to 60000 ms of TickCount time, in 1000
        /// ms receives, stopping at the first program done, program error or error event. Unrelated
        /// messages are traced and returned, and five receive errors other than timeouts end the
        /// wait early. Only program done gives true.
        /// </summary>
        private bool WaitForFirmwareUpdateResponse(PriroraDeviceProtocol priroraDeviceConnection)
        {
            bool success = false;
            string deviceId = priroraDeviceConnection.DeviceCommunication.Identifier;

            try
            {
                HashSet<byte> expectedResponses = new HashSet<byte>
                {
                    MsgCode_USB_FIRMWARE_PROGRAM_DONE,
                    MsgCode_USB_FIRMWARE_PROGRAM_ERROR,
                    MsgCode_USB_ERROR_EVENT,
                };

                // Only give the tile a small amount of time to complete the firmware update.
                int firmwareUpdateStartTime = Environment.TickCount;
                int retryEventCounter = 0;

                RxMessage messageFromTile;
                s_firmwareTrace.TraceEvent(TraceEventType.Information, 0, $"Device {deviceId} waiting for firmware result.");

                do
                {
                    // Have to always wait for 1 second otherwise it could return immediately if being flooded with other messages
                    const int waitTimeoutMilliseconds = 1000;
                    messageFromTile = null;
                    var firstReceiveStatus = priroraDeviceConnection.Receive(waitTimeoutMilliseconds, out messageFromTile);

                    // Timeouts are expected between messages and are not counted; any other status
                    // adds a 1000 ms pause and one to the error count.
                    if (firstReceiveStatus != PriroraDeviceProtocol.ReceiveStatus.Successful && firstReceiveStatus != PriroraDeviceProtocol.ReceiveStatus.TimeOut)
                    {
                        TracePriroraDevice.TraceEvent(TraceEventType.Warning, 0, $"WaitForFirmwareUpdateResponse: Receive error: {firstReceiveStatus.ToDescription()}.");
                        Thread.Sleep(1000);
                        retryEventCounter++;
                    }

                    if (messageFromTile != null)
                    {
                        if (expectedResponses.Contains(messageFromTile.Code))
                        {
                            s_firmwareTrace.TraceEvent(TraceEventType.Information, 0, $"Device {deviceId} received firmware update response.");
                            break;
                        }

                        s_firmwareTrace.TraceEvent(TraceEventType.Error, 0,
                            $"Device {deviceId} Received unexpected message after firmware update: {messageFromTile}");
                        RxMessage.Return(messageFromTile);
                        messageFromTile = null;
                    }
                } while (Environment.TickCount - firmwareUpdateStartTime < 60000 && retryEventCounter < 5);

                // Non-null here only after the break on an expected code, because unexpected
                // messages are set back to null inside the loop.
                if (messageFromTile != null)
                {
                    byte rxCode = messageFromTile.Code;

                    RxMessage.Return(messageFromTile);

                    switch (rxCode)
                    {
                        case MsgCode_USB_FIRMWARE_PROGRAM_ERROR:
                            s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, "Program error updating tile " + deviceId);
                            break;

                        case MsgCode_USB_ERROR_EVENT:
                            s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, "Error updating tile " + deviceId);
                            break;

                        case MsgCode_USB_FIRMWARE_PROGRAM_DONE:
                            s_firmwareTrace.TraceEvent(TraceEventType.Information, 0, "Updating tile " + deviceId + " succeeded");
                            success = true;
                            break;
                        default:
                            s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, "Unable to verify receipt of save firmware command to tile " + deviceId);
                            break;
                    }
                }
                else
                {
                    s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, "Timed out waiting for firmware update response for " + deviceId);
                }
            }
            catch (Exception e)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, $"WaitForFirmwareUpdateResponse for device {deviceId} threw {e}");
            }

            return success;
        }

        /// <summary>
        /// Sends a restart message with no payload; RestartTile also uses it on the live
        /// connection.
        /// </summary>
        private bool RequestFirmwareRestart(PriroraDeviceProtocol priroraDeviceConnection)
        {
            string deviceId = priroraDeviceConnection.DeviceCommunication.Identifier;
            TxMessage msg = null;
            try
            {
                msg = TxMessage.Allocate(MsgCode_USB_FIRMWARE_RESTART);
                msg.End();

                if (!priroraDeviceConnection.Send(msg))
                {
                    s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, "Unable to send firmware restart message to tile with device ID " + deviceId);
                    return false;
                }
            }
            catch (Exception e)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, $"RequestFirmwareRestart threw exception trying to send firmware checksum for {deviceId}. Exception {e}");
                return false;
            }
            finally
            {
                if (msg != null) TxMessage.Return(msg);
            }

            return true;
        }

        /// <summary>
        /// Payload is the image length as an int followed by the 16-byte MD5 hash of the same
        /// buffer; the message is built with the shared MD5 instance.
        /// </summary>
        protected TxMessage GetFirmwareSaveDownloadMessage(byte[] buffer)
        {
            TxMessage txMessage = TxMessage.Allocate(MsgCode_USB_FIRMWARE_DOWNLOAD_FINISH);
            txMessage.AddInt(buffer.Length);
            //  MD5 calculates 128-bit ( = 16byte) hash
            var hash = m_md5Hash.ComputeHash(buffer);
            txMessage.AddBuffer(hash);
            txMessage.End();

            return txMessage;
        }

        // Calculates overall progress percentage based on a fraction in the range 0-1
        private int GetProgressPercentage(float progressFractionForCurrentModule, float progressPercentageForStartOfModule,
            float fractionPerModule)
        {
            // Fractions outside 0..1 are clamped with a warning; the sum is truncated, not
            // rounded, so 62.5 becomes 62.
            if (progressFractionForCurrentModule > 1)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Warning, 0, "GetProgressPercentage fraction was invalid. Setting progress fraction to 1.0");
                progressFractionForCurrentModule = 1f;
            }
            if (progressFractionForCurrentModule < 0)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Warning, 0, "GetProgressPercentage fraction was invalid. Setting progress fraction to 0");
                progressFractionForCurrentModule = 0f;
            }

            return (int) (progressPercentageForStartOfModule +
                          (progressFractionForCurrentModule * fractionPerModule));
        }

        /// <summary>
        /// Only traces these codes when the receiver sees them; during an update the receiver is
        /// parked and WaitForFirmwareUpdateResponse reads them instead.
        /// </summary>
        private void HandleAssertGenerateEvent(RxMessage tileRxMessage)
        {
            byte code = tileRxMessage.Code;
            if (code == MsgCode_USB_FIRMWARE_PROGRAM_ERROR)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Error, 0, $"Tile 0x{TileId:x4} Program error");
            }
            else if (code == MsgCode_USB_FIRMWARE_PROGRAM_DONE)
            {
                s_firmwareTrace.TraceEvent(TraceEventType.Information, 0, $"Tile 0x{TileId:x4} Program done");
            }
        }

        /// <summary>
        /// Reads the file, finds the first occurrence of FirmwareVersionSearchKey, takes up to 16
        /// ASCII bytes after it and cuts them at the first space; if the key is followed by "2.4.1
        /// rel", the text "2.4.1" goes to ToVersionNumber. A missing name, an unreadable file, a
        /// missing key or no space within those bytes returns 0.
        /// </summary>
        protected uint ReadRequiredVersion(string tileFirmwareFilename)
        {
            if (string.IsNullOrEmpty(tileFirmwareFilename))
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion error: Failed to find firmware file name.");
                return 0;
            }

            byte[] fData;
            try
            {
                fData = ReadFile(tileFirmwareFilename);
            }
            catch (Exception e)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion error: Failed to read firmware file: " + e.Message);
                return 0;
            }

            int i = Locate(fData, StrToByteArray(FirmwareVersionSearchKey));
            // Both a -1 result and a match at offset 0 return 0.
            if (i <= 0)
            {
                return 0;
            }
            int idx = i + FirmwareVersionSearchKey.Length;
            // Limited so a key near the end of the file reads only the bytes left; with 10 bytes
            // remaining the text has 10 characters.
            int cntAfterIdx = Math.Min(16, fData.Length - idx);
            string versionText = Encoding.ASCII.GetString(fData, idx, cntAfterIdx);
            int indexSpace = versionText.IndexOf(' ');
            if (indexSpace <= 0)
            {
                return 0;
            }
            versionText = versionText.Substring(0, indexSpace);
            return ToVersionNumber(versionText);
        }

        /// <summary>
        /// Linear search that returns the index of the first occurrence of candidate in self, or
        /// -1; each position is compared byte by byte, so the cost grows with file length times key
        /// length.
        /// </summary>
        protected static int Locate(byte[] self, byte[] candidate)
        {
            if (IsEmptyLocate(self, candidate))
                return -1;

            for (int i = 0; i < self.Length; i++)
            {
                if (!IsMatch(self, i, candidate))
                    continue;

                return i;
            }

            return -1;
        }

        /// <summary>
        /// A null or empty array or candidate, or a candidate longer than the array, cannot match.
        /// </summary>
        static bool IsEmptyLocate(byte[] array, byte[] candidate)
        {
            return array == null
                   || candidate == null
                   || array.Length == 0
                   || candidate.Length == 0
                   || candidate.Length > array.Length;
        }

        /// <summary>
        /// Rejects a position where the candidate would run past the end before any bytes are
        /// compared.
        /// </summary>
        static bool IsMatch(byte[] array, int position, byte[] candidate)
        {
            if (candidate.Length > (array.Length - position))
                return false;

            for (int i = 0; i < candidate.Length; i++)
            {
                if (array[position + i] != candidate[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// ASCII encoding turns any non-ASCII character into '?', so a key must be plain ASCII to
        /// match file bytes.
        /// </summary>
        protected static byte[] StrToByteArray(string str)
        {
            return s_asciiEncoding.GetBytes(str);
        }

        /// <summary>
        /// Returns null on any failure and traces the exception message, so callers test for null
        /// instead of catching.
        /// </summary>
        protected static byte[] ReadFile(string filePath)
        {
            try
            {
                return File.ReadAllBytes(filePath);
            }
            catch (Exception ex)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Error, 0, "ReadFile: file '" + filePath + "' failed with '" + ex.Message + "'");
            }

            return null;
        }
        #endregion

        #region IO controls navigation
        /// <summary>
        /// Appends n inputs under the control lock; a second call adds more and does not reset the
        /// list.
        /// </summary>
        protected void AddSwitches(int n)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < n; i++)
                {
                    m_pushSwitches.Add(new TileInput());
                }
            }
        }

        /// <summary>
        /// Keeps the two lists in step, so index i in both belongs to encoder i.
        /// </summary>
        protected void AddEncoders(int numEncoders)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < numEncoders; i++)
                {
                    m_encoderTouches.Add(new TileInput());
                    m_encoderDeltas.Add(new TileInput());
                }
            }
        }

        /// <summary>
        /// Each LED gets its index within this call starting at 0, so a second call reuses indices
        /// 0..n-1.
        /// </summary>
        protected void AddMonoLeds(int n)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < n; i++)
                {
                    m_monoLeds.Add(new MonoLed(this, i));
                }
            }
        }

        protected void AddMonoLedWords(int n)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < n; i++)
                {
                    m_monoLedWords.Add(new MonoLedWord (this, i));
                }
            }
        }

        /// <summary>
        /// Indices run from offset to offset + n - 1: n 2 with offset 4 gives outputs 4 and 5.
        /// </summary>
        protected void AddDacs(int n, int offset = 0)
        {
            lock (m_controlLockObj)
            {
                for (int i = offset; i < n + offset; i++)
                {
                    m_dacOutputs.Add(new FaderPositionOutput(this, i));
                }
            }
        }

        protected void AddAnalogueMeters(int n)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < n; i++)
                {
                    m_analogueMeters.Add(new AnalogueMeter(this, i));
                }
            }
        }

        protected ICalibratesFaders FaderCalibrator { get; private set; }

        /// <summary>
        /// False when no calibrator has been set.
        /// </summary>
        public bool InFaderCalibrationMode => FaderCalibrator != null && FaderCalibrator.InFaderCalibrationMode;

        protected void SetFaderCalibrator(ICalibratesFaders faderCalibrator)
        {
            FaderCalibrator = faderCalibrator;
        }

        public void StoreForTileFineAdjust(ISupportsFineAdjust fineAdjustable)
        {
            lock (m_controlLockObj)
            {
                m_tileFineAdjustableControls.Add(fineAdjustable);
            }
        }

        /// <summary>
        /// Creates a control for the given id and subscribes HandleFineAdjustControlInput to its
        /// DisplayIfValidChanged event; the control is not added to m_priroraControls.
        /// </summary>
        protected void MakeTileFineAdjustTriggerControl(string controlName, AssignerRegularity controlRegularity, int controlRegular)
        {
            var fineAdjustController = new DisplayIfValidEventAssignerControl(new ControlId(controlName, controlRegularity, controlRegular, 0));
            fineAdjustController.DisplayIfValidChanged += HandleFineAdjustControlInput;
        }

        /// <summary>
        /// The list is copied under the lock and SetFineMode runs with m_controlLockObj released.
        /// Fine mode is on for every LED status except Red; null arguments are ignored, and other
        /// argument types are traced as errors.
        /// </summary>
        private void HandleFineAdjustControlInput(object sender, ValueEventArgs valueEventArgs)
        {
            if (valueEventArgs is LedValueEventArgs ledState)
            {
                ISupportsFineAdjust[] fineAdjustables;
                lock (m_controlLockObj)
                {
                    fineAdjustables = m_tileFineAdjustableControls.ToArray();
                }

                bool enableFineAdjust = ledState.LedStatus != LedStatus.Red;
                foreach (var fineAdjustable in fineAdjustables)
                {
                    fineAdjustable.SetFineMode(enableFineAdjust);
                }
            }
            else if (valueEventArgs != null)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Error,
                    "HandleFineAdjustControlInput received invalid input of type {0}",
                    valueEventArgs.GetType());
            }
        }
        #endregion

        #region Child class helpers
        /// <summary>
        /// Base handling of the touch calibration completion code: forwards it to the calibrator if
        /// one is set and returns true even without one. An override that does not fall back to
        /// this leaves that code to the generic switch, which traces it as unhandled.
        /// </summary>
        protected virtual bool HandleTileSpecificMessage(RxMessage tileRxMessage)
        {
            if (tileRxMessage.Code == MsgCode_USB_TOUCH_CALIBRATION_COMPLETE)
            {
                FaderCalibrator?.TouchCalibrationComplete();
                return true;
            }

            return false;
        }

        #region Fader controls
        public void CalibrateFaders(bool longInitialPause = false)
        {
            FaderCalibrator?.CalibrateFaders(longInitialPause);
        }

        /// <summary>
        /// Matches configurations to controllers by FaderIndex, and the first match wins; a
        /// controller with no match is skipped and makes the result false, while the others are
        /// still applied.
        /// </summary>
        public bool ApplyExistingFaderCalibration(List<FaderCalibrationConfiguration> tileConfigurationFaderCalibration)
        {
            bool allSuccessful = true;

            foreach (var faderController in m_faderControllers)
            {
                var calibrationConfigurationForFader = tileConfigurationFaderCalibration.FirstOrDefault(c => c.Index == faderController.FaderIndex);
                if (calibrationConfigurationForFader == null)
                {
                    TracePriroraDevice.TraceEvent(TraceEventType.Warning, 0,
                        $"Unable to find calibration values for Fader {faderController.FaderIndex}");
                    allSuccessful = false;
                    continue;
                }

                TracePriroraDevice.TraceEvent(TraceEventType.Verbose, 0,
                    $"Applying min {calibrationConfigurationForFader.MinPhysicalPositionToUse}, max {calibrationConfigurationForFader.MaxPhysicalPositionToUse} to fader {faderController.FaderIndex}");
                faderController.SetFaderMinMax(calibrationConfigurationForFader.MinPhysicalPositionToUse,
                    calibrationConfigurationForFader.MaxPhysicalPositionToUse);
            }

            return allSuccessful;
        }

        #endregion
        #endregion

        #region Versions and states
        /// <summary>
        /// Sends the restart straight on the live connection, not through the queue.
        /// </summary>
        public bool RestartTile()
        {
            return RequestFirmwareRestart(Connection);
        }

        /// <summary>
        /// Runs the init exchange again on the live connection; the reply's flags are dropped, and
        /// the result says whether a reply arrived.
        /// </summary>
        public bool InitTile()
        {
            return InitTile(Connection);
        }

        /// <summary>
        /// Set during Connect and reset to 0 on disconnect.
        /// </summary>
        public uint CachedHardwareVersion { get; private set; }

        public string CurrentSwVersion => GetVersionString(m_installedSwVersionsPerModule);
        public string RequiredSwVersion => GetVersionString(m_requiredSwVersionsPerModule);

        /// <summary>
        /// Joins the values in ascending module order with no separator, so modules 0 → 12 and 1 →
        /// 3 give "123"; a null or empty map gives an empty string.
        /// </summary>
        private string GetVersionString(SortedDictionary<byte, uint> dict)
        {
            if (!(dict?.Count > 0)) return string.Empty;

            var sb = new StringBuilder();

            foreach (uint value in dict.Values)
            {
                sb.Append(value);
            }

            return sb.ToString();
        }

        private void UnregisterDeployment()
        {
            m_installedSwVersionsPerModule?.Clear();
            m_requiredSwVersionsPerModule?.Clear();

            CachedHardwareVersion = 0;
        }

        /// <summary>
        /// Replaces both maps with whatever the derived implementations return; IsUpToDate and
        /// UnregisterDeployment both accept null maps.
        /// </summary>
        private void GetSoftwareTileVersions(PriroraDeviceProtocol priroraDeviceConnection)
        {
            m_installedSwVersionsPerModule = GetSoftwareVersion(priroraDeviceConnection);
            m_requiredSwVersionsPerModule = GetFirmwareVersions();
        }

        // Comparing the list of FirmwareModuleIndexes with the module indexes returned in the messages.
        public bool IsUpToDate()
        {
            // Returns false when either map is null or empty; here isUpToDate marks missing data,
            // not a result. Otherwise each declared module must be in both maps (asserted) with
            // equal values, and any difference, older or newer, returns false.
            bool isUpToDate = false;

            if (m_installedSwVersionsPerModule == null || m_installedSwVersionsPerModule.Count == 0)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Warning, 0, "No data for installed version for device.");
                isUpToDate = true;
            }

            if (m_requiredSwVersionsPerModule == null || m_requiredSwVersionsPerModule.Count == 0)
            {
                TracePriroraDevice.TraceEvent(TraceEventType.Warning, 0, "No data for firmware version for device.");
                isUpToDate = true;
            }

            if (isUpToDate == true)
            {
                // Not up to date, error in getting tile info.
                return false;
            }

            foreach (byte index in FirmwareModuleIndexes)
            {
                // If this fails, please investigate the derived class that doesn't have the relevant module in its index list
                bool success1 = m_installedSwVersionsPerModule.TryGetValue(index, out uint installedVersionValue);
                bool success2 = m_requiredSwVersionsPerModule.TryGetValue(index, out uint requiredVersionValue);
                PriroraAssert.Assert(success1, $"Unable to determine installed version for module {index}.");
                PriroraAssert.Assert(success2, $"Unable to determine firmware version for module {index}.");

                if (installedVersionValue != requiredVersionValue)
                {
                    return false; // not up to date
                }
            }

            return true; // up to date
        }

        /// <summary>
        /// The base allows any version; derived tiles can refuse.
        /// </summary>
        public virtual bool IsUpdateAllowed(string currentVersion)
        {
            return true;
        }

        /// <summary>
        /// True only when each declared module has a file on disk and a required version in the
        /// map; with no modules declared it returns true.
        /// </summary>
        public bool IsFirmwarePresentOnDisk()
        {
            foreach (byte moduleIndex in FirmwareModuleIndexes)
            {
                string firmwareFilename = GetTileFirmwareFilename(moduleIndex);
                if (!File.Exists(firmwareFilename))
                {
                    return false;
                }
                if (!m_requiredSwVersionsPerModule.ContainsKey(moduleIndex))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
