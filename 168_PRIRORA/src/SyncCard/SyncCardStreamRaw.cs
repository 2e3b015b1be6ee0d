#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;
using PriroraConnection = PRIRORA.ValdaRio.PriroraConnection;
using SerialFramework = PRIRORA.SerialFramework;
using PRIRORA.SerialFramework;
using PRIRORA.SyncCard;
using System.Threading;

namespace SyncCard
{
    /// <summary>
    /// Represents a connection to the sync card
    /// </summary>
    sealed internal class SyncCardStreamRaw : PriroraConnection
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="syncCardComPort">PRIRORA.ValdaRio.PriroraDeviceCommunication for communication with the card</param>
        public SyncCardStreamRaw(PriroraDeviceCommunication syncCardComPort)
            : base(syncCardComPort)
        {
            m_connectionRx = new Thread(ReceiverThread) { IsBackground = true, Name = "Sync Card Rx Thread" }; ThreadManager.Add(m_connectionRx);
        }

        #endregion Constructors

        #region Private Constants

        private const uint CycleInternalBufferMaxSize = 256;
        private const uint HeaderLength = 3;                 // STX + message type + data length
        private const uint MaxDataBytes = 252;
        private const int MaxSendBurstLength = 64;
        private const byte StartOfText = 0x02;
        private const byte HeartbeatCode = 0x90;
        private const byte FirmwareSwapAckCode = 0xFF;

        private const int ReplyTimeoutMilliseconds = 1000;
        private const int InterMessageDelayMilliseconds = 10;
        #endregion Private Constants

        #region Public Types

        /// <summary>
        /// Delegate to define method handler
        /// </summary>
        /// <param name="rxMessage"></param>
        public delegate void RxMessageHandler(SyncCardRxMessage rxMessage);

        #endregion Public Types

        #region Public Methods

        /// <summary>
        /// Prints out helpful debug information.
        /// </summary>
        /// <param name="preambleIndent">Indent</param>
        public override void Show(string preambleIndent)
        {
            base.Show(preambleIndent);
            Console.WriteLine(string.Format("{0}Firmware update mode: {1}", preambleIndent, m_firmwareUpdateMode));
            Console.WriteLine(preambleIndent + "Wait reply message code: " +
                              (m_waitReplyCode == null
                                  ? "No reply is being waited for"
                                  : string.Format("{0:X2}", m_waitReplyCode)));
            Console.WriteLine(string.Format("{0}Missing STX recovery attempts: {1}", preambleIndent, m_missingStxRecoveryAttempts));
            Console.WriteLine(string.Format("{0}Missing STX recovery failures: {1}", preambleIndent,m_missingStxRecoveryFailures));
            Console.WriteLine(string.Format("{0}Missing fixed length recovery attempts: {1}", preambleIndent, m_missingFixedLengthRecoveryAttempts));
            Console.WriteLine(string.Format("{0}Missing fixed length recovery failures: {1}", preambleIndent, m_missingFixedLengthRecoveryFailures));
            Console.WriteLine(string.Format("{0}Missing variable length recovery attempts: {1}", preambleIndent, m_missingVariableLengthRecoveryAttempts));
            Console.WriteLine(string.Format("{0}Missing variable length recovery failures: {1}", preambleIndent, m_missingVariableLengthRecoveryFailures));
            Console.WriteLine(string.Format("{0}Valid header first chance errors: {1}", preambleIndent,m_validHeaderFirstChanceErrors));
            Console.WriteLine(string.Format("{0}Valid header second chance errors: {1}", preambleIndent,m_validHeaderSecondChanceErrors));
            Console.WriteLine(string.Format("{0}Create message first chance errors: {1}", preambleIndent,m_createMessageFirstChanceErrors));
            Console.WriteLine(string.Format("{0}create message second chance errors: {1}", preambleIndent,m_createMessageSecondChanceErrors));
            Console.WriteLine(preambleIndent + "Message handlers:");
            foreach (KeyValuePair<byte, RxMessageHandler> kvp in m_eventHandler)
            {
                Console.WriteLine(string.Format("{0}  Message Code: {1:X} Handler: {2}", preambleIndent, kvp.Key, kvp.Value.Method));
            }
        }

        /// <summary>
        /// Add an rx message handler
        /// </summary>
        /// <param name="messageCode"></param>
        /// <param name="rxMessageHandler"></param>
        public void OrderBitmap(byte messageCode, RxMessageHandler rxMessageHandler)
        {
            SourceSeverity.TraceEvent(TraceEventType.Verbose, 0, "AddRxMessageHandler: Adding handler {0} for code 0x{1:x2}", rxMessageHandler.Method, messageCode);
            // Dictionary.Add throws if the code already has a handler, so each code can have only
            // one handler.
            m_eventHandler.Add(messageCode, rxMessageHandler);
        }

        /// <summary>
        /// Server should just start dropping
        /// </summary>
        public void SearchDeployment()
        {
            m_simulateConnectionClose = true;
        }

        /// <summary>
        /// Enable firmware update mode
        /// </summary>
        public void GenerateActivity()
        {
            m_firmwareUpdateMode = true;
        }

        /// <summary>
        /// Disable firmware update mode
        /// </summary>
        public void AttachDatabase()
        {
            m_firmwareUpdateMode = false;
        }

        /// <summary>
        /// Gets current value of firmware update mode;
        /// </summary>
        public bool NavigateBuilder
        {
            get { return m_firmwareUpdateMode; }
        }

        /// <summary>
        /// if true will generate a diagnostic detail message when an unhandled message is received.
        /// </summary>
        public bool WarnOnUnhandledMessage
        {
            get
            {
                return m_warnOnUnhandledMessage;
            }
            set 
            {
                m_warnOnUnhandledMessage = value;
            }
        }


        /// <summary>
        /// Opens the connection to the Sync Card
        /// </summary>
        /// <returns></returns>
        public override bool Open()
        {
            if (!base.Open())
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "Open: Open failed.");
                return false;
            }

            try
            {
                if (m_connectionRx.IsAlive)
                {
                    SourceSeverity.TraceEvent(TraceEventType.Warning, 0, "Open: Receiver thread is already alive.");
                }
                else
                {
                    SourceSeverity.TraceEvent(TraceEventType.Information, 0, "Open: Starting receiver thread.");
                    // A Thread can be started only once, so opening again after the receiver has
                    // finished throws and is handled below.
                    m_connectionRx.Start();
                }
            }
            catch (Exception e)
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "Open: Exception: " + e.Message);

                // Close() is called only when exceptions should not end the process.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
                else
                {
                    Close();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Sends a message out the TX virtual serial port
        /// </summary>
        /// <param name="txMessage">txMessage to be sent</param>
        /// <returns>true if successful</returns>
        public override bool Send(TxMessage txMessage)
        {
            // A message larger than one burst could never fit inside a burst window, so it is
            // refused.
            if (txMessage.Length > MaxSendBurstLength)
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, string.Format ("Send: Message too large for buffer: {0}", txMessage));
                return false;
            }
            
            long curTimestamp = Stopwatch.GetTimestamp();
            // Once a full delay interval has passed since the window opened, a new window starts
            // with no bytes counted.
            if (curTimestamp >= m_sendTimer + m_interMessageDelay)
            {
                m_sendTimer = curTimestamp;
                m_bytesSent = 0;
            }

            // If the message would push the current window past 64 bytes, the sender waits 10 ms
            // and starts a new window that already counts this message.
            if (m_bytesSent + txMessage.Length > MaxSendBurstLength)
            {
                Thread.Sleep(InterMessageDelayMilliseconds);
                m_sendTimer = Stopwatch.GetTimestamp();
                m_bytesSent = txMessage.Length;
            }
            else
                m_bytesSent += txMessage.Length;

            // A failed send closes the base connection. Callers therefore see ConnectionOpen drop
            // after a false return.
            bool sent = base.Send(txMessage);
            if (!sent)
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "Send: Send failed so closing connection.");
                base.Close();
            }

            return sent;
        }

        /// <summary>
        /// Reset Sync Card and now it enters bootup mode.
        /// The caller has to wait for the sync card to boot up.
        /// </summary>
        /// <returns></returns>
        public bool RegisterDockingPane(SyncCardTxMessage txMessage)
        {
            SyncCardRxMessage verified = TestMemory(txMessage, FirmwareSwapAckCode);
            // A null reply (timeout or send failure) gives a null status, so the method returns
            // false. The message is not returned to the pool here.
            byte? status = verified?.PayloadBuffer[0];
            return status == 0;
        }

        /// <summary>
        /// Sends a message to the sync card and waits in the appropriate rx handler.
        /// </summary>
        /// <param name="txMessage">Message to send to sync card</param>
        /// <param name="rxMessageCode">Message code to wait for</param>
        /// <returns>If !null pointer to rx message from the sync card.</returns>
        /// <remarks>
        /// CAUTION - The caller must call SyncCardRxMessage.Return when they are done with
        /// this message so that the message can be recycled.
        /// </remarks>
        public SyncCardRxMessage TestMemory(SyncCardTxMessage txMessage, byte rxMessageCode)
        {
            if (!ConnectionOpen)
            {
                return null;
            }

            try
            {
                // The lock allows only one request at a time, so m_waitReplyCode always names a
                // single outstanding reply.
                lock (m_sendMessageWaitReplyLock)
                {
                    bool holdsFlag = false;
                    bool replied = false;
                    try
                    {
                        // m_remoteAccessWaitFlag works as a mutex (an auto reset event created
                        // signalled) shared with HandleRxMessage. The reply code is set while it
                        // is held, so the reader never sees a half-set state.
                        m_remoteAccessWaitFlag.WaitOne();
                        holdsFlag = true;
                        m_waitReplyCode = rxMessageCode;

                        SourceSeverity.TraceEvent(TraceEventType.Verbose, 0, "SendMessageWaitReply: Sending message {0}", txMessage);
                        // Reset clears any stale signal from a reply that arrived after an earlier
                        // timeout.
                        m_remoteAccessSyncEvent.Reset();

                        if (!Send(txMessage))
                        {
                            SourceSeverity.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Unable to send message");
                            return null;
                        }

                        SourceSeverity.TraceEvent(TraceEventType.Verbose, 0, "SendMessageWaitReply: Waiting for return message code 0x{0:x2}", rxMessageCode);

                        // SignalAndWait releases the shared flag and starts waiting in one step,
                        // so the reader can deliver the reply without the reply being lost between
                        // the two. This thread does not own the flag afterwards, so finally takes it
                        // again before clearing the wait state.
                        holdsFlag = false;
                        replied = WaitHandle.SignalAndWait(m_remoteAccessWaitFlag, m_remoteAccessSyncEvent, ReplyTimeoutMilliseconds, false);
                        if (replied)
                        {
                            // Only a message whose code matched m_waitReplyCode is handed over, so
                            // a mismatch here means the state changed between calls.
                            if (m_remoteAccessMessage.Code != rxMessageCode)
                            {
                                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Got unexpected message {0} expected code 0x{1:x2}, got 0x{2:x2}",
                                    m_remoteAccessMessage, rxMessageCode, m_remoteAccessMessage.Code);

                                Console.WriteLine(Environment.StackTrace);
                                SyncCardRxMessage.Return(m_remoteAccessMessage);
                                return null;
                            }

                            SourceSeverity.TraceEvent(TraceEventType.Verbose, 0, "SendMessageWaitReply: Got return message {0}", m_remoteAccessMessage);
                            return m_remoteAccessMessage;
                        }

                        SourceSeverity.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Timed out waiting for message code: 0x{0:x2}", rxMessageCode);
                    }
                    finally
                    {
                        // Clearing the wait state prevents a late reply being stored in
                        // m_remoteAccessMessage after the caller has given up. A reply that
                        // arrives later goes to the normal handlers instead.
                        if (!holdsFlag)
                            m_remoteAccessWaitFlag.WaitOne();
                        if (!replied && m_remoteAccessMessage != null)
                            SyncCardRxMessage.Return(m_remoteAccessMessage);
                        m_remoteAccessMessage = null;
                        m_waitReplyCode = null;
                        m_remoteAccessWaitFlag.Set();
                    }
                }
            }
            catch (Exception e)
            {
                if (ConnectionOpen)
                {
                    SourceSeverity.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Send to Sync Card failed: " + e.Message);

                    Close();

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
            }

            return null;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Read bytes and write bytes to buffer until numOfBytesToRead are written in the given buffer from the
        /// current free slot position.
        /// </summary>
        /// <param name="buffer">buffer to be filled in with data received from Sync Card</param>
        /// <param name="freeSlot">buffer slot from where the new bytes need to be written to buffer.</param>
        /// <param name="numOfBytesToRead">total number of bytes need to be read from device.</param>
        /// <returns></returns>
        private bool ReadBytesAndWriteToCircularBuffer(byte[] buffer, ref uint freeSlot, uint numOfBytesToRead)
        {
            // A new transfer array is allocated on each read. The read goes into slot 0 and is
            // then copied into the ring at the free slot, wrapping at 256.
            byte[] transferUnit = new byte[CycleInternalBufferMaxSize];

            if (!ReadWhenReady(transferUnit, numOfBytesToRead, 0))
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "ReadBytesAndWriteToCircularBuffer: Failed to read bytes. Closing connection.");
                Close();
                return false;
            }

            // The simulated close acts after a real read, so the bytes just read are discarded and
            // the connection is closed as if the read had failed.
            if (m_simulateConnectionClose)
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "ReadBytesAndWriteToCircularBuffer: This is a simulated TestClose error.");
                m_simulateConnectionClose = false;
                Close();
                return false;
            }

            for (uint i = 0; i < numOfBytesToRead; i++)
            {
                buffer[freeSlot] = transferUnit[i];
                IncreaseFreeSlot(ref freeSlot, CycleInternalBufferMaxSize);
            }

            return true;
        }

        /// <summary>
        /// Move bytes from read buffer to a smaller buffer for processing
        /// </summary>
        /// <param name="buffer">read buffer that contains bytes for smaller buffer</param>
        /// <param name="readSlot">current read slot from where the bytes will be taken from the circular buffer.</param>
        /// <param name="destination">smaller buffer where the bytes will be transferred from read buffer.</param>
        /// <param name="length">number of bytes to transfer</param>
        private void CopyFromCircularBuffer(byte[] buffer, uint readSlot, byte[] destination, uint length)
        {
            for (int i = 0; i < length; i++)
            {
                destination[i] = buffer[readSlot];
                IncreaseFreeSlot(ref readSlot, CycleInternalBufferMaxSize);
            }
        }

        /// <summary>
        /// Validate the header from the circular buffer
        /// </summary>
        /// <param name="buffer">circular buffer with chunk of raw data read from the sync card</param>
        /// <param name="readSlot">current read position in the circular buffer. </param>
        /// <param name="dataLength">output parameter which provides the length of the data in the message</param>
        /// <param name="suppressErrors">This is an optional parameter.  If this method is called to detect if there is an invalid header
        /// at the start of the TX buffer we dont really want to see a syslog event.  False if it is an 
        /// error that should be logged</param>
        /// <returns>if true then upper layer can move ahead and create the message.</returns>
        private bool ValidHeaderInCircularBuffer(byte[] buffer, uint readSlot, out uint dataLength, bool suppressErrors = false)
        {
            dataLength = 0;
            if (buffer[readSlot] != StartOfText)
            {
                if (!suppressErrors)
                {
                    SourceSeverity.TraceEvent(TraceEventType.Error, 0, "ValidHeaderInCircularBuffer: Invalid start code ({0:x2}).", buffer[readSlot]);
                }

                return false;
            }

            IncreaseFreeSlot(ref readSlot, CycleInternalBufferMaxSize);

            byte messageType = buffer[readSlot];

            if (!SyncCardMessageCodes.ValidRxMessageType(messageType))
            {
                if (!suppressErrors)
                {
                    SourceSeverity.TraceEvent(TraceEventType.Error, 0, "ValidHeaderInCircularBuffer: Invalid data type {0:x2}", messageType);
                }

                return false;
            }

            IncreaseFreeSlot(ref readSlot, CycleInternalBufferMaxSize);
            dataLength = buffer[readSlot];

            if (!SyncCardMessageCodes.ValidRxMessageDataCount(messageType, buffer[readSlot]))
            {
                if (!suppressErrors)
                {
                    SourceSeverity.TraceEvent(TraceEventType.Error, 0, "ValidHeaderInCircularBuffer: Invalid length {0} for data type {1:x2}", dataLength, messageType);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Validate the message from the circular buffer.
        /// </summary>
        /// <param name="buffer">circular buffer with chunk of raw data read from the sync card</param>
        /// <param name="readSlot">current read position of the circular buffer  </param>
        /// <param name="rxMessage">In case there is a message available in the circular buffer an inbound message is generated. Buffer pointer will be returned using this pointer.</param>
        /// <param name="suppressErrors">This is an optional parameter.  If this method is called to detect if there is an invalid header
        /// at the start of the TX buffer we dont really want to see a syslog event.  False if it is an 
        /// error that should be logged</param>
        /// <returns>if true then upper layer can move ahead and create the message.</returns>
        private bool CreateMessageFromCircularBuffer(byte[] buffer, uint readSlot, out SyncCardRxMessage rxMessage, bool suppressErrors = false)
        {
            rxMessage = SyncCardRxMessage.Allocate();

            CopyFromCircularBuffer(buffer, readSlot, rxMessage.HeaderBuffer, HeaderLength);
            AdvanceFreeSlot(ref readSlot, HeaderLength, CycleInternalBufferMaxSize);
            // The CRC byte follows the payload, so PayloadLength + 1 bytes are copied.
            // PayloadLength comes from the header copied just before, so the header must be copied
            // first.
            CopyFromCircularBuffer(buffer, readSlot, rxMessage.PayloadBuffer, rxMessage.PayloadLength + 1u); // +1 for CRC

            byte ourCrc;
            byte rxMessageCrc;
            if (!rxMessage.CheckCrc(out ourCrc, out rxMessageCrc))
            {
                if (!suppressErrors)
                {
                    SourceSeverity.TraceEvent(TraceEventType.Error, 0, "CreateMessageFromCircularBuffer: Message failed CRC (calculated {0:x2}, got {1:x2}). Message type {2:x2} length {3:x2}", ourCrc, rxMessageCrc, rxMessage.Code, rxMessage.PayloadLength);
                }

                SyncCardRxMessage.Return(rxMessage);
                rxMessage = null;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Pass the message to the waiting caller or to the registered handler.
        /// </summary>
        /// <param name="rxMessage">pointer to the message for processing</param>
        private void HandleRxMessage(SyncCardRxMessage rxMessage)
        {
            try
            {
                // Taking the shared flag stops TestMemory from changing m_waitReplyCode while this
                // message is being matched.
                m_remoteAccessWaitFlag.WaitOne();

                // A matching reply goes to the waiting caller, which then owns it and must return
                // it to the pool.
                if (m_waitReplyCode != null && rxMessage.Code == m_waitReplyCode.Value)
                {
                    m_waitReplyCode = null;
                    m_remoteAccessMessage = rxMessage;
                    m_remoteAccessSyncEvent.Set();
                }
                else if (!m_firmwareUpdateMode)
                {
                    if (rxMessage.Code != HeartbeatCode)
                        SourceSeverity.TraceEvent(TraceEventType.Verbose, 0, "HandleRxMessage: Handle message {0}", rxMessage);

                    // Handlers run on the receiver thread while the shared flag is held, so a
                    // handler that calls TestMemory would block until its wait times out.
                    if (m_eventHandler.ContainsKey(rxMessage.Code))
                    {
                        RxMessageHandler rxHandler = m_eventHandler[rxMessage.Code];
                        if (rxHandler != null)
                        {
                            try
                            {
                                // The handler takes ownership of the message. It is not returned
                                // to the pool here.
                                rxHandler(rxMessage);
                            }
                            catch (Exception e)
                            {
                                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "HandleRxMessage: Handler failed with {0}", e);
                                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                                    throw;
                            }
                        }
                    }
                    else
                    {
                        if (m_warnOnUnhandledMessage)
                        {
                            SourceSeverity.TraceEvent(TraceEventType.Warning, 0, "HandleRxMessage: Unexpected message code: 0x{0:x2}", rxMessage.Code);
                        }

                        SyncCardRxMessage.Return(rxMessage);
                    }
                }
                else
                {
                    SourceSeverity.TraceEvent(TraceEventType.Error, 0, "HandleRxMessage: Unexpected message code: 0x{0:x2} during firmware update", rxMessage.Code);
                    SyncCardRxMessage.Return(rxMessage);
                }
            }
            finally
            {
                m_remoteAccessWaitFlag.Set();
            }
        }

        /// <summary>
        /// Loop to create messages.
        /// </summary>
        private void ReceiveMessages()
        {
            // Decode and write positions move independently around one 256 byte ring.
            // readBufDataCount is the number of unparsed bytes between them.
            byte[] readBuf = new byte[CycleInternalBufferMaxSize];
            uint readBufDataCount = 0;
            uint readBufFreeSlot = 0;
            uint decodeBufFreeSlot = 0;


            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                //
                // STEP 0. Ensure the buffer has at least 3 bytes in it.
                //

                if (readBufDataCount < HeaderLength)
                {
                    //
                    // We require 3 bytes, so fetch the number we are short by
                    //

                    uint bytesToRead = HeaderLength - readBufDataCount;

                    if (!ReadBytesAndWriteToCircularBuffer(readBuf, ref readBufFreeSlot, bytesToRead))
                    {
                        // error condition 
                        break;
                    }

                    readBufDataCount += bytesToRead;
                }

                //
                // STEP 1: Validate Header
                //

                uint dataLength;

                if (!ValidHeaderInCircularBuffer(readBuf, decodeBufFreeSlot, out dataLength, true))
                {
                    m_validHeaderFirstChanceErrors++;

                    // Recovery may insert a byte and read more data, which updates the count and
                    // free slot through the ref parameters. The header is then checked again, this
                    // time with errors logged.
                    if (!TryErrorRecovery(readBuf, decodeBufFreeSlot, out dataLength, ref readBufDataCount, ref readBufFreeSlot))
                    {
                        // Dropping one byte from the front moves the decode point forward by one,
                        // so the parser resynchronises a byte at a time.
                        IncreaseFreeSlot(ref decodeBufFreeSlot, CycleInternalBufferMaxSize);

                        // Partial header removed, back up data count
                        readBufDataCount--;

                        continue;
                    }


                    if (!ValidHeaderInCircularBuffer(readBuf, decodeBufFreeSlot, out dataLength, false))
                    {
                        m_validHeaderSecondChanceErrors++;

                        IncreaseFreeSlot(ref decodeBufFreeSlot, CycleInternalBufferMaxSize);

                        // Partial header removed, back up data count
                        readBufDataCount--;

                        // Try again
                        continue;
                    }
                }

                //
                // STEP 2: Create message
                //

                // At this point dataLength is the number of bytes after the header till the end of the message

                uint totalBytesAfterMsgType = dataLength + 1;

                // The length byte counts only the payload, so one more byte is read for the CRC.
                // Bytes that error recovery already buffered are not read again.
                uint messageBytes = HeaderLength + totalBytesAfterMsgType;
                uint remainingBytes = readBufDataCount < messageBytes ? messageBytes - readBufDataCount : 0;
                if (remainingBytes > 0 && !ReadBytesAndWriteToCircularBuffer(readBuf, ref readBufFreeSlot, remainingBytes))
                {
                    // error condition 
                    break;
                }

                // Header bytes were already counted in STEP 0, so only the bytes read here are
                // added.
                readBufDataCount += remainingBytes;

                SyncCardRxMessage rxMessage;

                // On the first attempt errors are suppressed, so a frame that is repaired on the
                // second attempt leaves no error log.
                if (!CreateMessageFromCircularBuffer(readBuf, decodeBufFreeSlot, out rxMessage, true))
                {
                    m_createMessageFirstChanceErrors++;

                    if (!TryErrorRecovery(readBuf, decodeBufFreeSlot, out dataLength, ref readBufDataCount, ref readBufFreeSlot))
                    {
                        IncreaseFreeSlot(ref decodeBufFreeSlot, CycleInternalBufferMaxSize);

                        // Partial header removed, back up data count
                        readBufDataCount--;

                        continue;
                    }

                    if (!CreateMessageFromCircularBuffer(readBuf, decodeBufFreeSlot, out rxMessage, false))
                    {
                        m_createMessageSecondChanceErrors++;
                        IncreaseFreeSlot(ref decodeBufFreeSlot, CycleInternalBufferMaxSize);

                        // Partial header removed, back up data count
                        readBufDataCount--;

                        // Try again
                        continue;
                    }
                }

                //
                // STEP 3: Handle Message
                //

                HandleRxMessage(rxMessage);

                //
                // STEP 4: Move read point for the buffer
                //

                uint messageLength = dataLength + HeaderLength + 1;
                AdvanceFreeSlot(ref decodeBufFreeSlot, messageLength, CycleInternalBufferMaxSize);
                readBufDataCount -= messageLength;
            }
        }

        /// <summary>
        /// Display bytes in circular buffer
        /// </summary>
        private void DumpCircularBuffer(string heading, byte[] buffer, uint startSlot, uint endSlot)
        {
            // It is caller's responsibility to make this call only when information level is set.

            if (startSlot == endSlot)
                Console.WriteLine("<Empty>");

            Console.Write("{0} |", heading);

            while (startSlot != endSlot)
            {
                Console.Write("{0:x2}|", buffer[startSlot]);
                IncreaseFreeSlot(ref startSlot, CycleInternalBufferMaxSize);
            }

            Console.WriteLine();
        }

        /// <summary>
        /// Try to find a valid message in the circular buffer.
        /// </summary>
        /// <param name="buffer">circular buffer with chunk of raw data read from the sync card</param>
        /// <param name="readSlot">current read position in the circular buffer.</param>
        /// <param name="dataLength">output parameter which provides the length of the data in the message.</param>
        /// <param name="dataCount">number of bytes held in the circular buffer.</param>
        /// <param name="freeSlot">position in the circular buffer where the next received byte is written.</param>
        /// <returns></returns>
        private bool TryErrorRecovery(byte[] buffer, uint readSlot, out uint dataLength, ref uint dataCount, ref uint freeSlot)
        {
            SourceSeverity.TraceEvent(TraceEventType.Information, 0, "TryErrorRecovery called...");

            dataLength = 0;

            try
            {
                byte[] messageHeader = new byte[HeaderLength];

                CopyFromCircularBuffer(buffer, readSlot, messageHeader, HeaderLength);

                // A correct STX and type but a bad header or CRC means the length byte is taken to
                // be missing. Fixed and variable length types are recovered in different ways.
                if (messageHeader[0] == StartOfText && SyncCardMessageCodes.ValidRxMessageType(messageHeader[1]))
                {
                    if (SyncCardMessageCodes.FixedLengthMessage(messageHeader[1]))
                    {
                        return TryRecoverFromMissingFixedLength(messageHeader[1], buffer, readSlot, out dataLength, ref dataCount, ref freeSlot);
                    }

                    return TryRecoverFromMissingVariableLength(messageHeader[1], buffer, readSlot, out dataLength, ref dataCount, ref freeSlot);
                }

                // A valid type in the first slot means the STX is taken to be missing.
                if (SyncCardMessageCodes.ValidRxMessageType(messageHeader[0]))
                {
                    return TryRecoverFromMissingStx(buffer, readSlot, out dataLength, ref dataCount, ref freeSlot);
                }
            }
            catch (Exception e)
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "TryErrorRecovery: Encountered exception: {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }

            return false;
        }

        private bool TryRecoverFromMissingStx(byte[] buffer, uint readSlot, out uint dataLength, ref uint dataCount, ref uint freeSlot)
        {
            m_missingStxRecoveryAttempts++;

            SourceSeverity.TraceEvent(TraceEventType.Information, 0, "TryRecoverFromMissingStx called....");
            dataLength = 0;

            if (TraceEventEnabled)
            {
                DumpCircularBuffer("    Before: ", buffer, readSlot, freeSlot);
            }

            byte[] typeAndLength = new byte[2];

            CopyFromCircularBuffer(buffer, readSlot, typeAndLength, 2u);

            // A length above MaxDataBytes cannot be genuine, and reading that many bytes would go
            // past what the 256 byte ring can hold beside the header.
            if (typeAndLength[1] > MaxDataBytes)
            {
                SourceSeverity.TraceEvent(TraceEventType.Information, 0, string.Format("TryRecoverFromMissingStx: Invalid length {0:x2}", typeAndLength[1]));
                m_missingStxRecoveryFailures++;
                return false;
            }

            // Without STX the frame is type + length + payload + CRC. For example, a length of 4
            // gives 2 + 4 + 1 = 7 bytes.
            uint numOfBytesToRead = 2u + typeAndLength[1] + 1u;

            if (dataCount < numOfBytesToRead)
            {
                uint bytesToRead = numOfBytesToRead - dataCount;

                if (!ReadBytesAndWriteToCircularBuffer(buffer, ref freeSlot, bytesToRead))
                {
                    m_missingStxRecoveryFailures++;
                    return false;
                }

                dataCount += bytesToRead;
            }

            if (TraceEventEnabled)
            {
                DumpCircularBuffer("    Message loaded: ", buffer, readSlot, freeSlot);
            }

            uint pointer = readSlot;
            byte crc = 0;

            // The first byte here is the type, not STX, so the sum over type, length and payload
            // leaves out STX. STX is added once after the loop so the sum matches one taken over a
            // complete frame.
            for (int i = 0; i < numOfBytesToRead - 1; i++)
            {
                crc = (byte)(crc + buffer[pointer]);
                IncreaseFreeSlot(ref pointer, CycleInternalBufferMaxSize);
            }

            crc = (byte)(crc + StartOfText);

            if (crc == buffer[pointer])
            {
                SourceSeverity.TraceEvent(TraceEventType.Information, 0, string.Format("TryRecoverFromMissingStx: Checksum matches with added STX ({0:x2})", crc));
                // STX goes in at readSlot, so every byte from there up to freeSlot moves up one
                // slot and the ring holds one more byte.
                InsertByte(buffer, readSlot, StartOfText, freeSlot);
                IncreaseFreeSlot(ref freeSlot, CycleInternalBufferMaxSize);

                dataCount++;

                dataLength = typeAndLength[1];

                if (TraceEventEnabled)
                {
                    DumpCircularBuffer("    After: ", buffer, readSlot, freeSlot);
                }

                return true;
            }


            SourceSeverity.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingStx: Checksum mismatch: " + string.Format("calculated {0:x2} got {1:x2}", crc, buffer[pointer]));
            m_missingStxRecoveryFailures++;

            return false;
        }

        private bool TryRecoverFromMissingFixedLength(byte messageType, byte[] buffer, uint readSlot, out uint dataLength, ref uint dataCount, ref uint freeSlot)
        {
            m_missingFixedLengthRecoveryAttempts++;

            SourceSeverity.TraceEvent(TraceEventType.Information, 0, "TryRecoverFromMissingFixedLength called...");


            dataLength = 0;

            if (TraceEventEnabled)
            {
                DumpCircularBuffer("    Before: ", buffer, readSlot, freeSlot);
            }

            // STX + type + data + CRC

            uint numOfBytesToRead = 1u + 1 + SyncCardMessageCodes.MaxBytesInMessage(messageType) + 1;
            if (dataCount < numOfBytesToRead)
            {
                uint bytesToRead = numOfBytesToRead - dataCount;

                if (!ReadBytesAndWriteToCircularBuffer(buffer, ref freeSlot, bytesToRead))
                {
                    m_missingFixedLengthRecoveryFailures++;
                    return false;
                }

                dataCount += bytesToRead;
            }


            if (TraceEventEnabled)
            {
                DumpCircularBuffer("    Message loaded: ", buffer, readSlot, freeSlot);
            }

            uint crcSlot = readSlot;
            byte computedCrc = 0;

            // For a fixed length frame with no length byte, the sum runs over STX, type and
            // payload. The byte after those is taken as the CRC.
            for (int i = 0; i < numOfBytesToRead - 1; i++)
            {
                computedCrc = (byte)(computedCrc + buffer[crcSlot]);
                IncreaseFreeSlot(ref crcSlot, CycleInternalBufferMaxSize);
            }

            if (computedCrc == buffer[crcSlot])
            {
                if (TraceEventEnabled)
                {
                    DumpCircularBuffer(string.Format("    Checksum matches({0:x2}): ", computedCrc), buffer, readSlot, freeSlot);
                }

                uint newPosition = readSlot;
                // The length byte belongs after STX and type, which is two slots past the frame
                // start.
                AdvanceFreeSlot(ref newPosition, 1 + 1, CycleInternalBufferMaxSize);

                InsertByte(buffer, newPosition, SyncCardMessageCodes.MaxBytesInMessage(messageType), freeSlot);
                IncreaseFreeSlot(ref crcSlot, CycleInternalBufferMaxSize);

                // The inserted length byte adds its value to the frame, so the CRC byte (now one
                // slot further on) is raised by the same amount to stay a valid sum.
                buffer[crcSlot] += SyncCardMessageCodes.MaxBytesInMessage(messageType);
                IncreaseFreeSlot(ref freeSlot, CycleInternalBufferMaxSize);
                dataCount++;

                dataLength = SyncCardMessageCodes.MaxBytesInMessage(messageType);

                if (TraceEventEnabled)
                {
                    DumpCircularBuffer("    After: ", buffer, readSlot, freeSlot);
                }

                return true;
            }

            SourceSeverity.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingFixedLength: Checksum mismatch: " + string.Format("calculated {0:x2} got {1:x2}", computedCrc, buffer[crcSlot]));
            m_missingFixedLengthRecoveryFailures++;

            return false;
        }

        /// <summary>
        /// Try to recover a variable length message whose length byte is missing.
        /// </summary>
        /// <param name="messageType">Type of message</param>
        /// <param name="buffer">circular buffer with chunk of raw data read from the sync card</param>
        /// <param name="readSlot">current read position in the circular buffer.</param>
        /// <param name="dataLength">output parameter which provides the length of the data in the message.</param>
        /// <param name="dataCount">number of bytes held in the circular buffer.</param>
        /// <param name="freeSlot">position in the circular buffer where the next received byte is written.</param>
        /// <returns></returns>
        private bool TryRecoverFromMissingVariableLength(byte messageType, byte[] buffer, uint readSlot, out uint dataLength, ref uint dataCount, ref uint freeSlot)
        {
            m_missingVariableLengthRecoveryAttempts++;

            SourceSeverity.TraceEvent(TraceEventType.Information, 0, "TryRecoverFromMissingVariableLength called.");

            dataLength = 0;

            if (TraceEventEnabled)
            {
                DumpCircularBuffer("    Before: ", buffer, readSlot, freeSlot);
            }

            // The smallest frame without a length byte is STX, type, minimum payload and CRC. The
            // extra byte allows the byte after the CRC to be peeked at for a following STX or
            // type.
            uint numOfBytesToRead = 1u + 1 + SyncCardMessageCodes.MinBytesInMessage(messageType) + 1 + 1;
            if (dataCount < numOfBytesToRead)
            {
                uint bytesToRead = numOfBytesToRead - dataCount;

                if (!ReadBytesAndWriteToCircularBuffer(buffer, ref freeSlot, bytesToRead))
                {
                    m_missingVariableLengthRecoveryFailures++;
                    return false;
                }

                dataCount += bytesToRead;
            }

            if (TraceEventEnabled)
            {
                DumpCircularBuffer("    Min. message in buffer.", buffer, readSlot, freeSlot);
            }

            int numOfMovesCompleted = 0;
            uint tmp = readSlot;
            byte computedCrc = 0;

            // The checksum is summed over STX, type and the minimum payload. The CRC candidate is
            // the byte after these.
            for (int i = 0; i < SyncCardMessageCodes.MinBytesInMessage(messageType) + 2; i++)
            {
                computedCrc = (byte)(computedCrc + buffer[tmp]);
                IncreaseFreeSlot(ref tmp, CycleInternalBufferMaxSize);
                numOfMovesCompleted++;
            }

            uint positionInCurrentMsg = tmp;
            IncreaseFreeSlot(ref positionInCurrentMsg, CycleInternalBufferMaxSize);

            // The search keeps extending the candidate payload one byte at a time until the
            // running sum equals the next byte and the byte after it looks like the start of a new
            // frame. It stops at the maximum payload plus 4 bytes of overhead, so a stream with no
            // match cannot grow the search without bound.
            while ((computedCrc != buffer[tmp] || (buffer[positionInCurrentMsg] != StartOfText && !SyncCardMessageCodes.ValidRxMessageType(buffer[positionInCurrentMsg])))
                   && numOfBytesToRead < SyncCardMessageCodes.MaxBytesInMessage(messageType) + 4)  // Max size message search +4 overhead
            {
                numOfBytesToRead++;
                if (dataCount < numOfBytesToRead)
                {
                    uint bytesToRead = numOfBytesToRead - dataCount;

                    if (!ReadBytesAndWriteToCircularBuffer(buffer, ref freeSlot, bytesToRead))
                    {
                        m_missingVariableLengthRecoveryFailures++;
                        return false;
                    }

                    dataCount += bytesToRead;
                }

                computedCrc = (byte)(computedCrc + buffer[tmp]);
                IncreaseFreeSlot(ref tmp, CycleInternalBufferMaxSize);
                IncreaseFreeSlot(ref positionInCurrentMsg, CycleInternalBufferMaxSize);

                numOfMovesCompleted++;
            }

            SourceSeverity.TraceEvent(TraceEventType.Information, 0, string.Format("TryRecoverFromMissingLength: Completed {0} moves...", numOfMovesCompleted));

            if (TraceEventEnabled)
            {
                DumpCircularBuffer("    After looking for CRC: ", buffer, readSlot, freeSlot);
            }

            // If the checksum is validated and a start code or message type byte is positioned after the CRC then
            // we assume the message length is correct. 
            if (computedCrc == buffer[tmp])
            {
                // The moves counted over type, payload and STX-free start minus the two header
                // bytes give the payload length. For example, 7 moves give a payload of 5.
                int payloadLength = numOfMovesCompleted - 2;
                SourceSeverity.TraceEvent(TraceEventType.Information, 0, string.Format("TryRecoverFromMissingLength: Checksum matches! ({0:x2}) New length is {1:x2}", computedCrc, payloadLength));

                // Now we need to see if the following message is complete.

                numOfBytesToRead++;
                if (dataCount < numOfBytesToRead)
                {
                    uint bytesToRead = numOfBytesToRead - dataCount;

                    if (!ReadBytesAndWriteToCircularBuffer(buffer, ref freeSlot, bytesToRead))
                    {
                        SourceSeverity.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingVariableLength: Failed to read in bytes.");
                        m_missingVariableLengthRecoveryFailures++;
                        return false;
                    }

                    dataCount += bytesToRead;
                }

                if (TraceEventEnabled)
                {
                    DumpCircularBuffer("    Checksum matches: ", buffer, readSlot, freeSlot);
                }

                if (buffer[positionInCurrentMsg] == StartOfText ||
                    SyncCardMessageCodes.ValidRxMessageType(buffer[positionInCurrentMsg]))
                {
                    // set it to the index in the buffer where the length field is.
                    uint newPosition = readSlot;
                    AdvanceFreeSlot(ref newPosition, 1 + 1, CycleInternalBufferMaxSize);

                    // The length byte is inserted at the third slot (after STX and type), which
                    // shifts the CRC one slot further on; the length byte is not part of the
                    // checksum that was just matched.
                    InsertByte(buffer, newPosition, (byte)payloadLength, freeSlot);
                    // After the insert, the CRC byte sits one slot past where the search loop
                    // stopped, so tmp must move forward before the CRC is adjusted.
                    IncreaseFreeSlot(ref tmp, CycleInternalBufferMaxSize);

                    // Adding the length to the stored CRC keeps the sum-of-bytes checksum valid
                    // for the frame with the inserted byte, so CheckCrc passes. For example, a sum
                    // of 0x40 with a 5 byte payload becomes 0x45.
                    buffer[tmp] += (byte)payloadLength;

                    IncreaseFreeSlot(ref freeSlot, CycleInternalBufferMaxSize);
                    dataCount++;

                    dataLength = (byte)payloadLength;

                    if (TraceEventEnabled)
                    {
                        DumpCircularBuffer("    After: ", buffer, readSlot, freeSlot);
                    }

                    return true;
                }
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingLength: Variable length: Snoop failed for " + string.Format("Message type {0:x2}. Byte after CRC was {1:x2}",
                    messageType, buffer[positionInCurrentMsg]));
            }
            else
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingLength: Variable length: Failed to find valid CRC. " + string.Format("Message type {0:x2}.", messageType));
            }

            m_missingVariableLengthRecoveryFailures++;
            return false;
        }

        /// <summary>
        /// Shift the data in the circular buffer up by one slot and insert a byte at the given position
        /// </summary>
        /// <param name="buffer">circular buffer with chunk of raw data read from the sync card</param>
        /// <param name="insertSlot">position in the circular buffer where the byte is inserted.</param>
        /// <param name="value">byte to insert</param>
        /// <param name="freeSlot">position in the circular buffer where the next received byte is written.</param>
        private void InsertByte(byte[] buffer, uint insertSlot, byte value, uint freeSlot)
        {
            // InsertByte works backwards from the newest byte to insertSlot, so each byte is
            // copied before it is overwritten. The byte at freeSlot itself is overwritten, so
            // freeSlot must be an empty slot.
            uint tmp = freeSlot;

            DecreaseFreeSlot(ref tmp, CycleInternalBufferMaxSize);

            while (tmp != insertSlot)
            {
                buffer[freeSlot] = buffer[tmp];
                DecreaseFreeSlot(ref freeSlot, CycleInternalBufferMaxSize);
                DecreaseFreeSlot(ref tmp, CycleInternalBufferMaxSize);
            }

            // The loop stops before moving the byte at insertSlot, so that byte is moved here
            // before the new value replaces it.
            buffer[freeSlot] = buffer[tmp];

            buffer[insertSlot] = value;
        }

        /// <summary>
        /// Keep looping to create messages and to pass messages to the queue
        /// </summary>
        private void ReceiverThread()
        {
            // Registers the current thread with ThreadManager from the thread itself.
            ThreadManager.Add((string)null);

            try
            {
                ReceiveMessages();
            }
            catch (Exception e)
            {
                SourceSeverity.TraceEvent(TraceEventType.Error, 0, "ReceiverThread: Failed because: {0}", e);

                try
                {
                    // Closing on failure stops the connection from staying open with no reader.
                    if (ConnectionOpen)
                    {
                        // we want to make sure the other thread goes down with this.
                        Close();
                    }
                }
                catch (Exception e2)
                {
                    SourceSeverity.TraceEvent(TraceEventType.Error, 0, "ReceiverThread: Trying to close after error failed because: {0}", e2);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }

                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        /// <summary>
        /// Move the pointer to Smaller Buffer forward by 1
        /// </summary>
        /// <param name="freeSlot">current free slot in the circular buffer</param>
        /// <param name="bufMaxsize">smaller buffer size</param>
        private static void IncreaseFreeSlot(ref uint freeSlot, uint bufMaxsize)
        {
            // The ring index wraps modulo the buffer size, so 255 + 1 becomes 0.
            freeSlot = freeSlot + 1;
            freeSlot = freeSlot % bufMaxsize;
        }

        /// <summary>
        /// Move the pointer to Smaller Buffer backward by 1
        /// </summary>
        /// <param name="freeSlot">current free slot in the circular buffer</param>
        /// <param name="bufMaxsize">smaller buffer size</param>
        private static void DecreaseFreeSlot(ref uint freeSlot, uint bufMaxsize)
        {
            // With unsigned arithmetic, 0 - 1 wraps to uint.MaxValue. Because 256 divides 2^32,
            // taking that modulo 256 gives 255, the correct previous slot. This only holds while
            // the buffer size is a power of two.
            freeSlot = freeSlot - 1;
            freeSlot = freeSlot % bufMaxsize;
        }

        /// <summary>
        /// Move the pointer to Smaller Buffer forward by val
        /// </summary>
        /// <param name="freeSlot">current free slot in the circular buffer</param>
        /// <param name="val">number of slots to move forward</param>
        /// <param name="bufMaxsize">smaller buffer size</param>
        private static void AdvanceFreeSlot(ref uint freeSlot, uint val, uint bufMaxsize)
        {
            freeSlot = freeSlot + val;
            freeSlot = freeSlot % bufMaxsize;
        }

        /// <summary>
        /// Release connection to the Sync Card
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the correct flow control settings and baud rate.
        /// </summary>
        /// <param name="syncCardComPort">PRIRORA.ValdaRio.PriroraDeviceCommunication instance for communication with the card.</param>
        public void ExitToolbox(PriroraDeviceCommunication syncCardComPort)
        {
            if (!syncCardComPort.SetFlowControl(m_syncCardFlowControl))
            {
                SourceSeverity.TraceEvent(TraceEventType.Warning, 0, "Sync Card unable to set flow control settings.");
            }

            // The card link runs at 115200 baud with XON/XOFF flow control using 0x11/0x13.
            if (!syncCardComPort.SetBaudRate(115200))
            {
                SourceSeverity.TraceEvent(TraceEventType.Warning, 0, "Sync Card unable to set baud rate.");
            }
        }

        private static bool TraceEventEnabled
        {
            get { return SourceSeverity.Switch.ShouldTrace(TraceEventType.Information); }
        }

        #endregion Private Methods

        #region Private Data Members
        private readonly object m_sendMessageWaitReplyLock = new object();
        /// <summary>
        /// Auto reset, so each delivered reply releases exactly one waiting caller.
        /// </summary>
        private readonly EventWaitHandle m_remoteAccessSyncEvent = new AutoResetEvent(false);
        /// <summary>
        /// Created signalled so that it acts as a mutex between the sender and the reader thread.
        /// </summary>
        private readonly EventWaitHandle m_remoteAccessWaitFlag = new AutoResetEvent(true);
        private int m_missingStxRecoveryAttempts;
        private int m_missingStxRecoveryFailures;
        private int m_missingFixedLengthRecoveryAttempts;
        private int m_missingFixedLengthRecoveryFailures;
        private int m_missingVariableLengthRecoveryAttempts;
        private int m_missingVariableLengthRecoveryFailures;
        private int m_validHeaderFirstChanceErrors;
        private int m_validHeaderSecondChanceErrors;
        private int m_createMessageFirstChanceErrors;
        private int m_createMessageSecondChanceErrors;
        private readonly Thread m_connectionRx;         // Receives data from the sync card and dispatches the messages.
        private SyncCardRxMessage m_remoteAccessMessage;
        private readonly PriroraDeviceCommunication.FlowControl m_syncCardFlowControl = new PriroraDeviceCommunication.FlowControl(PriroraDeviceCommunication.FlowControlType.XonXoff, 0x11, 0x13);
        private uint? m_waitReplyCode;
        private readonly Dictionary<byte, RxMessageHandler> m_eventHandler = new Dictionary<byte, RxMessageHandler>();
        private static readonly SeverityTraceSource SourceSeverity = new SeverityTraceSource("SyncCardConnection", SourceLevels.Warning);
        private bool m_simulateConnectionClose;         // For testing, simulate a broken connection
        private bool m_firmwareUpdateMode;              // When true all messages are dropped because user is updating firmware
        private int m_bytesSent;                        // Used to limit the number of bytes we send out.
        private long m_sendTimer;
        /// <summary>
        /// 10 ms converted to Stopwatch ticks, the window length for send rate limiting.
        /// </summary>
        private static readonly long m_interMessageDelay = StopwatchHelperFunctions.MillisecondsToTimestampTicks(InterMessageDelayMilliseconds);
        private bool m_warnOnUnhandledMessage = false;

        #endregion Private Data Members
    }
}
