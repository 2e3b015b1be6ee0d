/*
 * Drives a KVM card over a PriroraDeviceProtocol connection using three background threads: a
 * receiver that dispatches incoming messages to handlers by code, a transmitter that drains a
 * locked queue of outgoing messages, and a flash thread that cycles the display LED mode every 500
 * ms. ConnectSolution checks a candidate connection before ResolveForm attaches it, starts the
 * threads and queues the initial state requests. Every queued request goes through QueueMessage,
 * which drops messages while no connection is set. Disconnect stops the threads, empties the queue
 * and closes the connection under connectionLock. UnregisterSolution bypasses the queue: it stops
 * the threads and talks to the card directly to download firmware in 128-byte blocks, then always
 * disconnects and prompts redetection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;
using kvm_disp_conn_t = PRIRORA.NetworkTypes.Enums.KvmDisplayConnections;

namespace PRIRORA.KvmCard
{
  /// <summary>
  /// Implements the physical card.
  /// </summary>
  public sealed class PhysicalKvmCard : KvmCard, IDisposable
  {
    #region private helper class
    /// <summary>
    /// Per-thread stop flag that each started thread polls. StopThreads clears it and drops the
    /// reference, so the next StartThreads creates a fresh instance and a new thread rather than
    /// reviving the old one.
    /// </summary>
    private class ThreadSignal
    {
      bool _continueThread = false;

      public ThreadSignal()
      {
      }

      public bool ContinueThread
      {
        get { return _continueThread; }
        set { _continueThread = value; }
      }
    }
    #endregion private helper class

    #region private variables

    /// <summary>
    /// Shared by all instances, including the static connection checks and the GPIO port created in
    /// the constructor.
    /// </summary>
    private static SeverityTraceSource ts = new SeverityTraceSource("PhysicalKvmCard", SourceLevels.Information);
    /// <summary>
    /// VerifyHardwareId accepts a device only when the first ushort of its GetBossId reply equals
    /// this value.
    /// </summary>
    const UInt16 KvmHardwareId = 0xd1e2;
    /// <summary>
    /// Both receive loops wait this long after a ReadError status, so a failing read does not spin
    /// the loop.
    /// </summary>
    const int ReceiveRetryDelay = 100;

    /// <summary>
    /// Set by ResolveForm and cleared by Disconnect, both under connectionLock. The worker threads
    /// and QueueMessage read it without the lock and treat null as not connected.
    /// </summary>
    private PriroraDeviceProtocol _connection = null;
    /// <summary>
    /// Filled from HwIdStatus replies to RequestHwId and only printed by Show. It stays 0 until the
    /// first reply arrives.
    /// </summary>
    private UInt16 hardwareId;                 // card hardware identifier

    private ThreadSignal receiverSignal;     // receiver thread
    private ThreadSignal transmitterSignal;  // transmitter thread
    private ThreadSignal flashSignal;        // led flash thread

    /// <summary>
    /// Guards attaching, printing and closing the connection, so Show never prints a connection
    /// that Disconnect is in the middle of closing.
    /// </summary>
    private readonly object connectionLock = new object();
    /// <summary>
    /// Guards txQ. QueueMessage, ClearTxQueue and the transmitter's drain loop all take it.
    /// </summary>
    private readonly object txQueueLock = new object();
    private readonly Queue<TxMessage> txQ = new Queue<TxMessage>();
    /// <summary>
    /// Auto-reset, so each Set wakes the transmitter once. Several Sets before it wakes collapse
    /// into one, which is enough because a single wake drains the whole queue.
    /// </summary>
    private readonly AutoResetEvent txDataAvailable = new AutoResetEvent(false);

    private bool kvmStatesRequested;          // set if the next KvmStatus message is a response to a KVM states request
    /// <summary>
    /// Set to 12 by ListEmulator and reduced by HandleGpioStatus. Status lines are printed only
    /// while it stays positive.
    /// </summary>
    private int gpiReportsPending;            // number of GPI status reports still to be printed
    #endregion

    /// <summary>
    /// Initializes a new instance of a KvmCard object, and sets its serial number.
    /// </summary>
    /// <param name="serial">The serial number of this KvmCard.</param>
    public PhysicalKvmCard(string serial)
      : base(serial)
    {
      // The GPIO port is given this card and the shared trace source. ReprogramCard and
      // HandleGpioStatus both work through it.
      KvmCardGpioPort = new global::KvmCard.PhysicalKvmCardGpio(this, ts);
      ts.TraceEvent(TraceEventType.Verbose, 0, "Created physical KVM card \"{0}\"", serial);
    }

    public PriroraDeviceProtocol Connection
    {
      get { return _connection; }
      private set { _connection = value; }
    }

    /// <summary>
    /// Prints the base details, then the connection under connectionLock, then the hardware ID,
    /// which reads 0 until a HwIdStatus reply has arrived.
    /// </summary>
    public override void Show(string preamble)
    {
      base.Show(preamble);
      lock (connectionLock)
      {
        if (Connection == null)
          Console.WriteLine("{0}Connection: NOT CONNECTED", preamble);
        else
        {
          Console.WriteLine("{0}Connection:", preamble);
          Connection.Show(preamble + "  ");
        }
      }
      Console.WriteLine("{0}Hardware ID: {1}", preamble, hardwareId);
    }

    /// <summary>
    /// With requestDisplayStatus set, the following GPI status replies are echoed to the console
    /// until 12 handled entries have been counted down. Without it, only the request is queued, and
    /// lines are printed only if a count is still left over.
    /// </summary>
    internal override void ListEmulator(bool requestDisplayStatus)
    {
      if (requestDisplayStatus)
        gpiReportsPending = 12;

      RequestGpiStates();
    }

    #region Communication with KVM card
    /// <summary>
    /// Records the function before queuing it, so ReprogramCard can resend the last one after a
    /// reconnect or an error 413. It returns true once queuing is attempted, even when QueueMessage
    /// dropped the message for lack of a connection.
    /// </summary>
    internal override bool EditXmlFile(KvmFunctions kvmFunction)
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "SendKvmFunction: Sending KVM function {0} to the card.", (UInt16)kvmFunction);
      m_lastSentKvmFunctions = kvmFunction;

      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.SetKvmFunction);
      msg.AddUShort((UInt16)kvmFunction);
      msg.End();
      QueueMessage(msg);
      return true;
    }

    /// <summary>
    /// Sends a message to the KVM card to set one of the GPO channels. The KVM card must be in the mode
    /// that permits its GPO settings to be programmed.
    /// </summary>
    internal void ChangeAssistant(UInt16 gpo, UInt16 onOrOff)
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "SendSetGpioMessage: Sending GPIO message offset {0:X} value {1:X} to the card.", gpo, onOrOff);

      // The payload carries the GPO offset and then the value, as two ushorts in that order.
      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.SetGpo);
      msg.AddUShort(gpo);
      msg.AddUShort(onOrOff);
      msg.End();
      QueueMessage(msg);
    }

    /// <summary>
    /// Sends a value to the alternate output of the KVM card.
    /// </summary>
    internal void EnableDatabase(byte value)
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "SendProgEmuCmd: Sending value {0:X} to the card.", value);

      // The payload is just the single byte value.
      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.SetAltOut);
      msg.AddByte(value);
      msg.End();
      QueueMessage(msg);
    }
    #endregion

    #region Establish Communications with KVM card
    /// <summary>
    /// The hardware ID is confirmed before the card is told to leave firmware update mode, and
    /// either failure rejects the connection. Both checks block on a direct reply instead of using
    /// the transmit queue, so they work with no worker threads running.
    /// </summary>
    internal static Boolean ConnectSolution(PriroraDeviceProtocol connection)
    {
      // Verify the hardware ID of the card
      if (!VerifyHardwareId(connection))
      {
        ts.TraceEvent(TraceEventType.Error, 0, "StartKvmCard: Failed to verify device {0} as KVM", connection.DeviceCommunication.Identifier);
        return false;
      }

      // Disable firmware update mode.
      if (!ExitFirmwareUpdateMode(connection))
      {
        ts.TraceEvent(TraceEventType.Error, 0, "StartKvmCard: Failed to initialise KVM {0}", connection.DeviceCommunication.Identifier);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Sends GetBossId and waits with a timeout argument of 3000. No reply counts as failure; the
    /// reply is returned to the pool after its first ushort is read.
    /// </summary>
    private static bool VerifyHardwareId(PriroraDeviceProtocol conn)
    {
      RxMessage msg = conn.SendMessageWaitForReply((byte)TxMessageCode.GetBossId, 3000);
      if (msg == null)
        return false;

      UInt16 id = msg.GetUShort();
      RxMessage.Return(msg);

      return id == KvmHardwareId;
    }

    /// <summary>
    /// Success only means some reply came back; its content is not examined.
    /// </summary>
    private static bool ExitFirmwareUpdateMode(PriroraDeviceProtocol conn)
    {
      RxMessage msg = conn.SendMessageWaitForReply((byte)RxMessageCode.FirmwareUpdateModeExited, 3000);
      return msg != null;
    }
    #endregion

    #region Connect and Disconnect
    /// <summary>
    /// Connection is set before anything is queued because QueueMessage drops messages while it is
    /// null. The lock keeps Show and Disconnect out until the requests for hardware ID, version and
    /// states, plus the reprogramming messages, are all in the queue.
    /// </summary>
    internal void ResolveForm(PriroraDeviceProtocol connection, string serialNumber)
    {
      lock (connectionLock)
      {
        Connection = connection;
        StartThreads();
        RequestHwId();
        RequestSwVersion();
        RequestStates();
        ReprogramCard();
      }
    }

    /// <summary>
    /// A second call still stops the threads and clears the queue, then logs an error and returns
    /// because Connection is already null.
    /// </summary>
    private void Disconnect()
    {
      lock (connectionLock)
      {
        // clean up if we're in firmware update mode.
        try
        {
          // Stopping only clears the threads' flags. Each thread leaves its loop after its current
          // wait or sleep of up to about a second, so it may still be running when the connection
          // is closed below.
          StopThreads();
        }
        catch (Exception exc)
        {
          ts.TraceEvent(TraceEventType.Error, 0, "Disconnect: Not worked with {0}", exc);
        }

        // Pending messages go back to the pool here because they would never be sent once the
        // transmitter stops.
        ClearTxQueue();

        if (Connection == null)
        {
          ts.TraceEvent(TraceEventType.Error, 0, "Disconnect: Asked to close already closed card.");
          return ;
        }

        ts.TraceEvent(TraceEventType.Information, 0, "Disconnect: Closing connection {0}", Connection.DeviceCommunication.Identifier);
        Connection.Close();

        Connection = null;
      }
    }

    /// <summary>
    /// Used for failures seen by the worker threads and after a firmware update. Unlike the plain
    /// Disconnect called by Dispose, it also asks the device detector to look for the card again.
    /// </summary>
    private void Disconnect(string reason)
    {
      // Log the reason for the disconnect.
      ts.TraceEvent(TraceEventType.Information, 0, "Disconnect: Disconnecting with reason \"{0}\"", reason);

      Disconnect();

      // force the detectors to look for a new breakout box because this one is gone
      PriroraDeviceDetector.PromptRedetection();
    }

    /// <summary>
    /// Creates and starts information threads
    /// </summary>
    private void StartThreads()
    {

      // Each thread starts only if its signal is null, so calling StartThreads while threads run
      // creates no duplicates. They are background threads, so they do not keep the process alive,
      // and each is also handed to ThreadManager.
      if (receiverSignal == null)
      {
        receiverSignal = new ThreadSignal();
        receiverSignal.ContinueThread = true;
        Thread thread = new Thread(new ParameterizedThreadStart(ReceiverThread));
        thread.IsBackground = true;
        thread.Name = "KVM " + Serial + " Receiver Thread";
        thread.Start(receiverSignal);

        ThreadManager.Add(thread);
      }

      if (transmitterSignal == null)
      {
        transmitterSignal = new ThreadSignal();
        transmitterSignal.ContinueThread = true;
        Thread thread = new Thread(new ParameterizedThreadStart(TransmitterThread));
        thread.IsBackground = true;
        thread.Name = "KVM " + Serial + " Transmitter Thread";
        thread.Start(transmitterSignal);

        ThreadManager.Add(thread);
      }

      if (flashSignal == null)
      {
        flashSignal = new ThreadSignal();
        flashSignal.ContinueThread = true;
        Thread thread = new Thread(new ParameterizedThreadStart(FlashThread));
        thread.IsBackground = true;
        thread.Name = "KVM " + Serial + " LED Flash Thread";
        thread.Start(flashSignal);

        ThreadManager.Add(thread);
      }
    }

    /// <summary>
    /// Stops information threads.
    /// </summary>
    private void StopThreads()
    {
      // The running thread holds its own reference to the signal, so clearing the flag before
      // dropping the field's reference is what lets that thread see the stop request.
      if (receiverSignal != null)
      {
        receiverSignal.ContinueThread = false;
        receiverSignal = null;
      }

      if (transmitterSignal != null)
      {
        transmitterSignal.ContinueThread = false;
        transmitterSignal = null;
      }

      if (flashSignal != null)
      {
        flashSignal.ContinueThread = false;
        flashSignal = null;
      }
    }

    /// <summary>
    /// Returns each queued message to the pool rather than just clearing the queue, so pooled
    /// buffers are not lost.
    /// </summary>
    private void ClearTxQueue()
    {
      lock (txQueueLock)
      {
        while (txQ.Count != 0)
        {
          TxMessage.Return(txQ.Dequeue());
        }
      }
    }
    #endregion

    #region Requests to KVM card
    private void RequestHwId()
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "RequestHwId: Requesting hardware ID from the card.");

      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.GetHwId);
      msg.End();
      QueueMessage(msg);
    }

    private void RequestSwVersion()
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "RequestSwVersion: Requesting software version from the card.");

      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.GetSwVersion);
      msg.End();
      QueueMessage(msg);
    }

    /// <summary>
    /// Queues the GPI states, KVM states and display position requests in that order. Whatever the
    /// card sends back is dispatched later by the receiver thread.
    /// </summary>
    private void RequestStates()
    {
      RequestGpiStates();
      DeployView();
      RequestDisplayPos();
    }

    internal override void DeployView()
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "RequestKvmStates: Requesting KVM states from the card.");

      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.GetKvmStates);
      msg.End();

      // The flag is raised before queuing so a reply cannot arrive before it is set. The next
      // KvmStatus message clears it and is printed to the console, whether or not it was the reply
      // to this request.
      kvmStatesRequested = true;

      QueueMessage(msg);
    }

    private void RequestGpiStates()
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "RequestGpiStates: Requesting GPI states from the card.");

      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.GetGpiStates);
      msg.End();
      QueueMessage(msg);
    }

    private void RequestDisplayPos()
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "RequestDisplayPos: Requesting display position from the card.");

      TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.GetDisplayPos);
      msg.End();
      QueueMessage(msg);
    }

    /// <summary>
    /// Restores the card's outputs from the GPIO port and resends the last KVM function, so the
    /// card matches the host state after a reconnect or a 413 error.
    /// </summary>
    private void ReprogramCard()
    {
      KvmCardGpioPort.RefreshOutputs();

      // Reprogram the last sent KVM function
      EditXmlFile(m_lastSentKvmFunctions);
    }
    #endregion

    #region Thread Handling
    /// <summary>
    /// Loops until its signal is cleared. With no connection it sleeps a second; otherwise each
    /// receive waits up to 1000, and every message is dispatched by code and then returned to the
    /// pool.
    /// </summary>
    private void ReceiverThread(object obj)
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM ReceiverThread: starting");

      ThreadManager.Add((string)null);

      var threshold = obj as ThreadSignal;

      if (threshold == null)
      {
        ts.TraceEvent(TraceEventType.Error, 0, "KVM ReceiverThread: null thread signaller");
        return;
      }

      while (threshold.ContinueThread)
      {
        try
        {
          // Connection is read once into a local, so a concurrent Disconnect setting the property
          // to null does not affect this iteration.
          PriroraDeviceProtocol connection = Connection;
          if (connection == null)
          {
            Thread.Sleep(1000);
            continue;
          }

          RxMessage msg;
          PriroraDeviceProtocol.ReceiveStatus status = connection.Receive(1000, out msg);
          if (status != PriroraDeviceProtocol.ReceiveStatus.Successful)
            ts.TraceEvent(TraceEventType.Verbose, 0, string.Format("KVM ReceiverThread: ReceiveStatus was not successful: {0}. Connection open: {1}", status, connection.ConnectionOpen));

          // A null message on a closed connection means the link is gone; Disconnect then clears
          // this thread's own flag, so the loop ends on its next check. On an open connection, a
          // ReadError waits ReceiveRetryDelay before retrying, while a plain timeout loops at
          // once.
          if (msg == null)
          {
            // No data received... did we lose our connection?
            if (!connection.ConnectionOpen)
            {
              Disconnect("ReceiverThread error");
            }
            else
            {
              if (status == PriroraDeviceProtocol.ReceiveStatus.ReadError)
                Thread.Sleep(ReceiveRetryDelay);
            }

            continue;
          }

          switch (msg.Code)
          {
            case (byte)RxMessageCode.HwIdStatus:
              HandleHwIdStatus(msg);
              break;
            case (byte)RxMessageCode.SwVersion:
              HandleSwVersion(msg);
              break;
            // Both outcomes share one handler, which tells them apart by code.
            case (byte)RxMessageCode.MainProgramComplete:
              HandleProgramResult(msg);
              break;
            case (byte)RxMessageCode.MainProgramFail:
              HandleProgramResult(msg);
              break;
            case (byte)RxMessageCode.Error:
              HandleError(msg);
              break;
            case (byte)RxMessageCode.ChangeConnection:
              HandleChangeConnection();
              break;
            case (byte)RxMessageCode.DisplayPos:
              HandleDisplayPos(msg);
              break;
            case (byte)RxMessageCode.KvmStatus:
              HandleKvmStatus(msg);
              break;
            case (byte)RxMessageCode.GpioStatus:
              HandleGpioStatus(msg);
              break;
            default:
              ts.TraceEvent(TraceEventType.Error, 0, "Unhandled message: {0}", msg.Code);
              break;
          }

          RxMessage.Return(msg);
        }
        catch (Exception exc)
        {
          // Exceptions are logged and the loop carries on, so one bad message does not stop
          // reception.
          ts.TraceEvent(TraceEventType.Error, 0, "KVM ReceiverThread: Unhandled exception: {0}", exc);
        }
      }

      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM ReceiverThread: exiting");
    }

    private void HandleHwIdStatus(RxMessage msg)
    {
      hardwareId = msg.GetUShort();
      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM received hardware id {0}", hardwareId);
    }

    private static void HandleSwVersion(RxMessage msg)
    {
      string ver = msg.GetString();
      try
      {
        UInt16 version = (UInt16)Convert.ToDouble(ver);
        Singleton<KvmCardManager>.Instance.KvmCardFirmwareUpdater.CurrentVersion = version;
        ts.TraceEvent(TraceEventType.Verbose, 0, "KVM received firmware version {0}", version);
      }
      catch (Exception exc)
      {
        ts.TraceEvent(TraceEventType.Error, 0, "HandleSwVersionEvent error: " + exc.Message);
      }
    }

    private void HandleProgramResult(RxMessage msg)
    {
      if (msg.Code == (byte)RxMessageCode.MainProgramComplete)
        ts.TraceEvent(TraceEventType.Verbose, 0, "KVM {0} Program done", Serial);

      if (msg.Code == (byte)RxMessageCode.MainProgramFail)
        ts.TraceEvent(TraceEventType.Error, 0, "KVM {0} Program error", Serial);
    }

    /// <summary>
    /// Maps the card's ushort error code to text for the log. Only 413 also acts: it reprograms the
    /// card by queuing fresh outputs and the last KVM function.
    /// </summary>
    private void HandleError(RxMessage msg)
    {
      UInt16 errorCode = msg.GetUShort();
      string errorCodeMeaning;
      switch (errorCode)
      {
        case 404:
          errorCodeMeaning = "Invalid USB Command";
          break;

        case 409:
          errorCodeMeaning = "Invalid Page Number";
          break;
        case 410:
          errorCodeMeaning = "Cannot Open Flash Device";
          break;
        case 411:
          errorCodeMeaning = "Cannot Get Flash Info";
          break;
        case 412:
          errorCodeMeaning = "Program Error";
          break;
        case 413:
          errorCodeMeaning = "USB Rx Packet Error";
          ReprogramCard();
          break;
        case 414:
          errorCodeMeaning = "Invalid KVM Mode";
          break;
        case 415:
          errorCodeMeaning = "Invalid GPIO Port";
          break;

        default:
          errorCodeMeaning = "unknown error code";
          break;
      }

      ts.TraceEvent(TraceEventType.Error, 0, "KVM {0} Error code {1} received: {2}", Serial, errorCode, errorCodeMeaning);
    }

    /// <summary>
    /// The card asks for a reconnect. Disconnecting with a reason also prompts redetection, so the
    /// detectors look for the card again.
    /// </summary>
    private void HandleChangeConnection()
    {
      ts.TraceEvent(TraceEventType.Information, 0, "KVM {0} Reconnect required message received", Serial);

      Disconnect("Reconnect required");
    }

    /// <summary>
    /// Unpacks one position byte: the low nibble is the row (0 to 15) and bits 4 and 5 are the
    /// column (0 to 3), while bits 6 and 7 are ignored. For 0x25 the row is 5 and the column is 2.
    /// </summary>
    private static void DecodePosition(byte posIdx, out int column, out int row)
    {
      row = (posIdx & 0x0f);            // Bits 0-3 Vertical Index
      column = ((posIdx >> 4) & 0x03);  // Bits 4-5 Horizontal Index
    }

    /// <summary>
    /// The payload holds the primary byte and then the secondary byte. Each is decoded and passed
    /// to the matching screen position assigner of the shared KvmCardManager.
    /// </summary>
    private static void HandleDisplayPos(RxMessage msg)
    {
      var primaryPos = msg.GetByte();
      var secondaryPos = msg.GetByte();

      int primaryColumn, primaryRow;
      DecodePosition(primaryPos, out primaryColumn, out primaryRow);
      Singleton<KvmCardManager>.Instance.PrimaryScreenPositionAssignerFunction.SendScreenPosition(primaryColumn, primaryRow);

      int secondaryColumn, secondaryRow;
      DecodePosition(secondaryPos, out secondaryColumn, out secondaryRow);
      Singleton<KvmCardManager>.Instance.SecondaryScreenPositionAssignerFunction.SendScreenPosition(secondaryColumn, secondaryRow);

      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM received do display position message: primary 0x{0:x2} ({1}, {2}), secondary 0x{3:x2} ({4}, {5})", primaryPos, primaryColumn, primaryRow, secondaryPos, secondaryColumn, secondaryRow);
    }

    /// <summary>
    /// Reads the display status and then the operating mode. Only the low byte of the display
    /// status is passed on as the connected inputs, so 0x0103 becomes 0x03.
    /// </summary>
    private void HandleKvmStatus(RxMessage msg)
    {
      UInt16 displayStatus = msg.GetUShort();
      UInt16 kvmOperatingMode = msg.GetUShort();
      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM received do KVM status message {0} {1}", displayStatus, kvmOperatingMode);

      if (kvmStatesRequested)
      {
        kvmStatesRequested = false;
        Console.WriteLine("KVM display connection status: {0} mode: {1}", displayStatus, kvmOperatingMode);
      }

      // Set the port connection state
      Singleton<KvmCardManager>.Instance.SetConnectedInputs((kvm_disp_conn_t)((byte)displayStatus));
    }

    /// <summary>
    /// Two ushort masks, on then off, are written to the GPIO port, which reports how many entries
    /// it handled.
    /// </summary>
    private void HandleGpioStatus(RxMessage msg)
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM received do GPI status message");

      UInt16 onMask = msg.GetUShort();
      UInt16 offMask = msg.GetUShort();

      int handled = KvmCardGpioPort.WriteRegister(onMask, offMask);

      if (gpiReportsPending > 0)
      {
        Console.WriteLine("GPI Status: {0}, 0x{1:x4}", onMask, offMask);
        // Each GPI report decreases the remaining count by the number of entries that WriteRegister
        // handled, so the printing stops once the requested reports have been shown.
        gpiReportsPending -= handled;
      }
    }
    #endregion

    #region Queue Thread OutPut Messages
    /// <summary>
    /// Messages queued while no connection is set are logged and dropped. Otherwise the message is
    /// appended under txQueueLock and the transmitter is woken.
    /// </summary>
    private void QueueMessage(TxMessage msg)
    {
      if (Connection == null)
      {
        ts.TraceEvent(TraceEventType.Error, 0, "Shouldn't be queueing messages when there is no connection");
        return;
      }

      lock (txQueueLock)
      {
        txQ.Enqueue(msg);
      }

      // Signal Transmitter thread that there is data to send
      txDataAvailable.Set();
    }

    /// <summary>
    /// Waits up to 1000 on txDataAvailable, then drains the whole queue while holding txQueueLock,
    /// so QueueMessage callers block until the drain finishes. A failed send stops the drain and
    /// leads to a disconnect.
    /// </summary>
    private void TransmitterThread(object obj)
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM TransmitterThread: starting");

      ThreadManager.Add((string)null);

      var threshold = obj as ThreadSignal;

      if (threshold == null)
      {
        ts.TraceEvent(TraceEventType.Error, 0, "KVM TransmitterThread: null thread signaller");
        return;
      }

      while (threshold.ContinueThread)
      {
        try
        {
          PriroraDeviceProtocol connection = Connection;
          if (connection == null)
          {
            Thread.Sleep(1000);
            continue;
          }

          if (!txDataAvailable.WaitOne(1000))
            continue;

          bool sendFailed = false;
          lock (txQueueLock)
          {
            while (txQ.Count > 0 && !sendFailed)
            {
              TxMessage msg;
              // The lock is already held by this thread; Monitor locks are reentrant, so this
              // nested lock does not block.
              lock (txQueueLock)
              {
                msg = txQ.Dequeue();
              }

              try
              {
                if (connection.Send(msg))
                {
                  // The byte at index 1 of the buffer is logged as the message code.
                  byte msgCode = msg.Buffer[1];
                  ts.TraceEvent(TraceEventType.Verbose, 0, "KVM TransmitterThread: sent message {0}", msgCode);
                }
                else
                {
                  ts.TraceEvent(TraceEventType.Error, 0, "KVM TransmitterThread: failed to send message");
                  sendFailed = true;
                }
              }
              catch (Exception exc)
              {
                // An exception from Send is logged without stopping the drain, and the message is
                // still returned to the pool below.
                ts.TraceEvent(TraceEventType.Error, 0, "KVM TransmitterThread: Unhandled exception: {0}", exc);
              }

              TxMessage.Return(msg);
            }
          }

          // Disconnect runs after txQueueLock is released, so this thread never waits for
          // connectionLock while holding the queue lock, the reverse of the order ResolveForm
          // takes them in. Disconnect also discards the unsent rest of the queue.
          if (sendFailed)
            Disconnect("TransmitterThread error");
        }
        catch (Exception exc)
        {
          ts.TraceEvent(TraceEventType.Error, 0, "KVM TransmitterThread: Unhandled exception: {0}", exc);
        }
      }

      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM TransmitterThread: exiting");
    }

    /// <summary>
    /// Queues a SetDisplayLedMode message every 500 ms, with ledState cycling 0, 1, 2, 3 and back
    /// to 0. It stops when its signal is cleared or the application begins shutting down; while not
    /// connected, each message is dropped by QueueMessage but the thread keeps running.
    /// </summary>
    private void FlashThread(object obj)
    {
      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM FlashThread: starting");

      ThreadManager.Add((string)null);

      var threshold = obj as ThreadSignal;
      if (threshold == null)
      {
        ts.TraceEvent(TraceEventType.Error, 0, "KVM FlashThread: null thread signaller");
        return;
      }

      byte ledState = 0;
      while (!LifetimeManagement.ApplicationHasBegunShuttingDown && threshold.ContinueThread)
      {
        try
        {
          TxMessage msg = TxMessage.Allocate((byte)TxMessageCode.SetDisplayLedMode);
          msg.AddByte(ledState);
          msg.End();
          QueueMessage(msg);

          // ledState is incremented and then taken modulo 4, so from 3 it becomes 4 and wraps to
          // 0.
          ledState = (byte)(++ledState % 4);
          Thread.Sleep(500);
        }
        catch (Exception exc)
        {
          ts.TraceEvent(TraceEventType.Error, 0, "KVM FlashThread: Unhandled exception: {0}", exc);
        }
      }

      ts.TraceEvent(TraceEventType.Verbose, 0, "KVM FlashThread: exiting");
    }
    #endregion Queue Thread OutPut Messages

    /// <summary>
    /// Downloads firmware directly over the connection, outside the transmit queue, with the worker
    /// threads stopped. The callback gets a flag that is true while the update runs and false at
    /// its end, a status text, and a progress of 0, 25, 50, 75 or 100. Any failure is logged,
    /// reported as false with 0, and returns false. The finally block always runs Setup, which
    /// disconnects and prompts redetection, even when the checks before TearDown fail.
    /// </summary>
    internal bool UnregisterSolution(string file, Action<bool, string, int> callback)
    {
      try
      {
        if (string.IsNullOrEmpty(file))
        {
          throw new Exception("Could not get KVM firmware file name.");
        }

        PriroraDeviceProtocol connection = Connection;
        if (connection == null)
        {
          throw new Exception("No connection.");
        }

        // read the file
        byte[] buff = ReadFile(file);
        if (buff == null)
        {
          throw new Exception("Could not read KVM firmware file.");
        }

        // Send the binary
        int fileLength = buff.Length;
        int buffIdx = 0;
        Int32 blockCnt = 0;
        // Rounds up to whole 128-byte blocks: a 300-byte file gives (300 + 127) / 128 = 3 blocks
        // of 128, 128 and 44 bytes. The count only appears in the error text.
        int numBlocks = (fileLength + 127) / 128;
        const int MaxBlockSz = 128;

        // Stopping the threads and emptying the queue leaves this method as the only user of the
        // connection once the threads see their flags. The receiver would otherwise also read the
        // replies waited for below.
        TearDown();

        callback(true, "Updating KVM firmware", 0);
        ts.TraceEvent(TraceEventType.Information, 0, "Updating KVM {0}", Serial);
        callback(true, "Sending KVM firmware", 25);

        TxMessage msgTx = TxMessage.Allocate((byte)TxMessageCode.StartFirmwareDownload);
        msgTx.End();
        bool sent = connection.Send(msgTx);
        TxMessage.Return(msgTx);
        if (sent == false)
        {
          throw new Exception("Unable to send start firmware download command to KVM " + Serial);
        }

        // Send each block of data
        while (fileLength > 0)
        {
          msgTx = TxMessage.Allocate((byte)TxMessageCode.FirmwareBlock);
          // Each block message carries the file offset and the block length as ints, then the
          // block's bytes. buffIdx and fileLength advance together, byte by byte.
          int blockLen = (fileLength >= MaxBlockSz) ? MaxBlockSz : fileLength;

          msgTx.AddInt(buffIdx);
          msgTx.AddInt(blockLen);

          for (int i = 0; i < blockLen; ++i)
          {
            msgTx.AddByte(buff[buffIdx]);
            ++buffIdx;
            --fileLength;
          }

          msgTx.End();
          sent = connection.Send(msgTx);
          TxMessage.Return(msgTx);
          if (sent == false)
          {
            throw new Exception(string.Format("Unable to send firmware block {0} of {1} to KVM {2}", blockCnt, numBlocks, Serial));
          }

          ++blockCnt;
        }

        callback(true, "Processing KVM firmware", 50);
        msgTx = TxMessage.Allocate((byte)TxMessageCode.EndFirmwareDownload);
        // The end message carries the total length and then the 16-byte MD5 of the whole file.
        msgTx.AddInt(buff.Length);
        byte[] hash = MD5.Create().ComputeHash(buff);
        foreach (byte h in hash)
          msgTx.AddByte(h);

        msgTx.End();
        sent = connection.Send(msgTx);
        TxMessage.Return(msgTx);
        if (sent == false)
        {
          throw new Exception("Unable to send save firmware command to KVM " + Serial + ".");
        }

        Thread.Sleep(1000);

        RxMessage msgRx;  // received responses
        // While waiting, replies with other codes are skipped, and a read error pauses
        // ReceiveRetryDelay. The TickCount difference stays correct across the counter's wrap
        // because the arithmetic is unchecked.
        var expectedResponses = new List<byte> { (byte)RxMessageCode.MainProgramComplete, (byte)RxMessageCode.MainProgramFail, (byte)RxMessageCode.Error };

        // wait up to one minute for the result of the firmware download
        var startSendingTime = Environment.TickCount;
        do
        {
          PriroraDeviceProtocol.ReceiveStatus status = connection.Receive(1000, out msgRx);
          if (msgRx != null)
          {
            if (expectedResponses.Contains(msgRx.Code))
              break;
            continue;
          }

          if (status == PriroraDeviceProtocol.ReceiveStatus.ReadError)
            Thread.Sleep(ReceiveRetryDelay);
        }
        while (Environment.TickCount - startSendingTime < 60000);

        // If the minute runs out while the last message received had some other code, msgRx is not
        // null and the default case reports it. A null here means the last receive returned
        // nothing.
        if (msgRx != null)
        {
          byte messageCode = msgRx.Code;
          RxMessage.Return(msgRx);

          switch (messageCode)
          {
            case (byte)RxMessageCode.Error:
            case (byte)RxMessageCode.MainProgramFail:
              ts.TraceEvent(TraceEventType.Error, 0, "Error updating KVM {0}", Serial);
              throw new Exception("KVM " + Serial + " reported a firmware programming error.");
            case (byte)RxMessageCode.MainProgramComplete:
              ts.TraceEvent(TraceEventType.Information, 0, "Updating KVM {0} succeeded", Serial);
              break;
            default:
              ts.TraceEvent(TraceEventType.Error, 0, "Unable to verify receipt of save firmware command to KVM {0}", Serial);
              throw new Exception("Unable to verify receipt of save firmware command to KVM " + Serial);
          }
        }
        else
        {
          throw new Exception("No reply to save firmware command from KVM " + Serial);
        }

        // Reboot the card
        callback(true, "Restarting KVM card", 75);
        ts.TraceEvent(TraceEventType.Information, 0, "Rebooting KVM {0}", Serial);

        msgTx = TxMessage.Allocate((byte)TxMessageCode.Reboot);
        msgTx.End();
        bool success = connection.Send(msgTx);
        TxMessage.Return(msgTx);

        if (!success)
        {
          throw new Exception("Unable to reboot KVM " + Serial);
        }

        // The card is given 7 seconds after the reboot command before completion is reported. The
        // finally block then disconnects, so the rebooted card is looked for again.
        Thread.Sleep(7000);
        callback(false, "KVM firmware update complete", 100);

        return true;

      }
      catch (Exception exc)
      {
        callback(false, "KVM firmware update error", 0);
        ts.TraceEvent(TraceEventType.Error, 0, "UpdateFirmware failed with {0}", exc);
        return false;
      }
      finally
      {
        Setup();
      }
    }

    /// <summary>
    /// Logs any read failure and returns null, which the caller turns into an exception.
    /// </summary>
    private static byte[] ReadFile(string file)
    {
      try
      {
        return File.ReadAllBytes(file);
      }
      catch (Exception exc)
      {
        ts.TraceEvent(TraceEventType.Error, 0, "ReadFile: file '{0}' failed with '{1}'", file, exc.Message);
        return null;
      }
    }

    /// <summary>
    /// Counterpart of Setup around a firmware update: threads stop and queued messages are
    /// discarded, but the connection stays open for direct use.
    /// </summary>
    private void TearDown()
    {
      StopThreads();

      ClearTxQueue();
    }

    /// <summary>
    /// Ends the update by closing the connection and prompting redetection rather than restarting
    /// threads. Normal traffic resumes only after ResolveForm attaches a connection and starts the
    /// threads again.
    /// </summary>
    private void Setup()
    {
      Disconnect("Exit firmware update mode");
    }

    #region IDisposable Members

    /// <summary>
    /// The worker threads are stopped and the connection is closed before the transmit event is
    /// released.
    /// </summary>
    public void Dispose()
    {
      // The plain Disconnect closes the connection but does not prompt redetection.
      Disconnect();
      txDataAvailable.Dispose();
    }

    #endregion
  }
}
