#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.SerialFramework;
using PRIRORA.RalneRen.Platform;
using PRIRORA.ValdaRio;
using PRIRORA.SyncCard;
using PRIRORA.UtilsLib;

namespace SyncCard
{
	/// <summary>
	/// A thread to receive and transmit data, check checksums and generate Rx messages
	/// </summary>
	internal sealed class SyncCardConnection : PriroraConnection, IDisposable
	{
		public delegate void RxMessageHandler(SyncCardRxMessage rxMessage);
		static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SyncCardConnection", SourceLevels.Warning);

		// Thread processing.
		Thread			receiverThread				= null;																	// Rx Processing thread.
		readonly object	syncLock 			= new object();												// Lock for thread synchronization.
		readonly EventWaitHandle
						messageReceived		= new AutoResetEvent(false);								// Message received.
		readonly EventWaitHandle
						idle				= new AutoResetEvent(true);									// No requests are being serviced.

		// Wait for response.
		uint?			waitCode					= null;	// Message code we're waiting for.
		SyncCardRxMessage
						waitResult					= null;		// Return value.

		// Handlers.
		readonly Dictionary<byte, RxMessageHandler>
						handlers		= new Dictionary<byte, RxMessageHandler>();
		bool			firmwareUpdateMode					= false;																			// Don't treat non-special messages errors in firmware update mode.

		// Flow control setting to select XON/XOFF mode.
		readonly PriroraDeviceCommunication.FlowControl
						xonXoffFlowControl	= new PriroraDeviceCommunication.FlowControl(PriroraDeviceCommunication.FlowControlType.XonXoff, 0x11, 0x13);

		bool			simulateTestClose						= false;

		// Counters for error recovery.
		int				missingStxAttempts				= 0;	// Incremented at the start of TryRecoverFromMissingStx.
		int				missingStxFailures					= 0;	// Incremented before each failure return.
		int				missingFixedLengthAttempts					= 0;	// Incremented at the start of TryRecoverFromMissingFixedLength.
		int				missingFixedLengthFailures					= 0;	// Incremented before each failure return.
		int				missingVariableLengthAttempts					= 0;	// Incremented at the start of TryRecoverFromMissingVariableLength.
		int				missingVariableLengthFailures					= 0;	// Incremented before each failure return.
		int				validHeaderFirstChanceErrors					= 0;	// Incremented each time the receiver finds an invalid header.
		int				validHeaderSecondChanceErrors					= 0;	// Incremented each time the receiver finds an invalid header after error recovery.
		int				createMessageFirstChanceErrors					= 0;	// Incremented each time the receiver gets an error from CreateMessageFromCircularBuffer.
		int				createMessageSecondChanceErrors					= 0;	// Incremented each time the receiver gets an error from CreateMessageFromCircularBuffer after error recovery.
		int				burstByteCount					= 0;	// Number of byte burst to Sync Card.
		long			lastTxTimestamp					= 0;	// System.Diagnostics.Stopwatch.GetTimestamp() result to track time from last Tx.

		const int		replyTimeoutMs				= 1000;

		const int		burstPauseMs				= 10;	// Pause necessary to allow SyncCard to process Rx bytes (ms).
		const int		maxBurstBytes					= 64;	// Largest message we sent comprises 64 bytes.
		const int		bufferSize					= 256;	// Size of the circular buffer.
		const byte		Stx							= 0x02;	// Start of text.
		const uint		headerLength				= 3;	// STX, type and length bytes.
		const byte		maxPayloadLength			= 252;	// Largest valid payload length.
		static readonly long
						burstPauseTicks		= StopwatchHelperFunctions.MillisecondsToTimestampTicks(burstPauseMs);
														// Time between bursts.
		bool			warnOnUnhandledMessage				= true;	// True if we're to warn about message codes we don't know about.

		/// <summary>
		/// True if we're to issue warnings to the trace file for messages we received but didn't expect and so don't have handlers for.
		/// </summary>
		public bool WarnOnUnhandledMessage
		{
			get { return warnOnUnhandledMessage; }
			set { warnOnUnhandledMessage = value; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="device">device to communicate with</param>
		public SyncCardConnection(PriroraDeviceCommunication device)
			: base(device)
		{
			 this.receiverThread = new Thread(ReceiverThread)
			 {
				IsBackground = true,
				Name = "Sync Card Rx Thread"
			 };

			ThreadManager.Add(this.receiverThread);
		}

		/// <summary>
		/// Output the current state to the trace file
		/// </summary>
		/// <param name="preamble">string to appear at the front of each information message written to the trace file</param>
		public override void Show(string preamble)
		{
			base.Show(preamble);

			System.Console.WriteLine(String.Format("{0}Firmware update mode: {1}", preamble, firmwareUpdateMode));
			System.Console.WriteLine(preamble + "Wait reply message code: " + (waitCode.HasValue ? String.Format("{0:X2}", waitCode) : "No reply is being waited for"));
			System.Console.WriteLine(String.Format("{0}Missing STX recovery attempts: {1}", preamble, missingStxAttempts));
			System.Console.WriteLine(String.Format("{0}Missing STX recovery failures: {1}", preamble, missingStxFailures));
			System.Console.WriteLine(String.Format("{0}Missing fixed length recovery attempts: {1}", preamble, missingFixedLengthAttempts));
			System.Console.WriteLine(String.Format("{0}Missing fixed length recovery failures: {1}", preamble, missingFixedLengthFailures));
			System.Console.WriteLine(String.Format("{0}Missing variable length recovery attempts: {1}", preamble, missingVariableLengthAttempts));
			System.Console.WriteLine(String.Format("{0}Missing variable length recovery failures: {1}", preamble, missingVariableLengthFailures));
			System.Console.WriteLine(String.Format("{0}Valid header first chance errors: {1}", preamble, validHeaderFirstChanceErrors));
			System.Console.WriteLine(String.Format("{0}Valid header second chance errors: {1}", preamble, validHeaderSecondChanceErrors));
			System.Console.WriteLine(String.Format("{0}Create message first chance errors: {1}", preamble, createMessageFirstChanceErrors));
			System.Console.WriteLine(String.Format("{0}create message second chance errors: {1}", preamble, createMessageSecondChanceErrors));

			System.Console.WriteLine(preamble + "Message handlers:");
			foreach(KeyValuePair<byte, RxMessageHandler> item in handlers)
			{
				System.Console.WriteLine(String.Format("{0}  Message Code: {1:X} Handler: {2}", preamble, item.Key, item.Value.Method));
			}
		}

		/// <summary>
		/// Register a method to handle a particular message code.
		/// </summary>
		/// <param name="code">message code</param>
		/// <param name="handler">method to handle the message</param>
		public void AddRxMessageHandler(byte code, RxMessageHandler handler)
		{
			traceSource.TraceEvent(TraceEventType.Verbose, 0, "AddRxMessageHandler: Adding handler {0} for code 0x{1:x2}", handler.Method, code);

			// Dictionary.Add throws if a handler is already registered for the same code.
			handlers.Add(code, handler);
		}

		/// <summary>
		/// Simulate a connection failure on the next read.
		/// </summary>
		public void TestClose()
		{
			simulateTestClose = true;
		}

		/// <summary>
		/// Puts connection into firmware update mode.
		/// </summary>
		public void EnterFirmwareUpdateMode()
		{
			firmwareUpdateMode	= true;
		}

		/// <summary>
		/// Takes connection out of firmware update mode.
		/// </summary>
		public void LeaveFirmwareUpdateMode()
		{
			firmwareUpdateMode	= false;
		}

		/// <summary>
		/// True if we're in firmware update mode.
		/// </summary>
		public bool FirmwareUpdateMode
		{
			get { return firmwareUpdateMode; }
		}

		/// <summary>
		/// Open a connection to a Sync Card.
		/// </summary>
		/// <returns>true for success</returns>
		public override bool Open()
		{
			if(!base.Open() )
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Open: Open failed.");
				return false;
			}

			try
			{
				// The thread object is created in the constructor. A Thread cannot be
				// restarted once it has ended, so a new one is created if Open is called after it stops.
				if(receiverThread.IsAlive)
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0, "Open: Receiver thread is already alive.");
				}
				else
				{
					traceSource.TraceEvent(TraceEventType.Information, 0, "Open: Starting receiver thread.");
					if((receiverThread.ThreadState & System.Threading.ThreadState.Unstarted) == 0)
					{
						receiverThread = new Thread(ReceiverThread)
						{
							IsBackground = true,
							Name = "Sync Card Rx Thread"
						};
						ThreadManager.Add(receiverThread);
					}
					receiverThread.Start();
				}
			}
			catch(Exception e)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Open: Exception: " + e.Message);

				if(ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw ;

				Close();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Send a message to the Sync Card.
		/// </summary>
		/// <param name="txMessage">message to send</param>
		/// <returns>true for success</returns>
		public override bool Send(TxMessage txMessage)
		{
			// A message larger than one burst could never fit in a window, so it is rejected
			// rather than paced.
			if(txMessage.Length > maxBurstBytes)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, String.Format("Send: Message too large for buffer: {0}", txMessage));
				return false;
			}

			// Reset last Tx time if old.
			long now	= Stopwatch.GetTimestamp();
			// After at least burstPauseMs with no transmissions, the card is taken to have drained
			// its input, so a new burst window starts.
			if(now >= lastTxTimestamp + burstPauseTicks)
			{
				lastTxTimestamp = now;
				burstByteCount = 0;
			}

			// Check that we won't overflow the Sync Card's buffer.
			if(burstByteCount + txMessage.Length > maxBurstBytes)
			{
				Thread.Sleep(burstPauseMs);		// Give Sync Card a chance to flush it's buffer.

				// Mark reset at start of burst.
				lastTxTimestamp	= Stopwatch.GetTimestamp();
				burstByteCount		= txMessage.Length;		// Reset byte count.
			}
			else
			{
				burstByteCount += txMessage.Length;
			}

			// A failed write closes the connection, so later calls find ConnectionOpen false.
			bool sent = base.Send(txMessage);
			if(!sent)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Send: Send failed so closing connection.");
				Close();
			}

			return sent;
		}

		/// <summary>
		/// Send a Sync Card ping message, wait for reply and return true if we got it.
		/// </summary>
		/// <param name="message">Sync Card to ping</param>
		/// <returns>true if reply received</returns>
		public bool Ping(SyncCardTxMessage message)
		{
			// The ping reply is code 0xff. Success also requires the first payload byte to be 0. A
			// null reply from a timeout compares as not equal, giving false.
			return (SendMessageWaitReply(message, 0xff)?.PayloadBuffer[0] == 0);
		}

		/// <summary>
		/// Send a message to the Sync Card and wait for the expected reply message.
		/// </summary>
		/// <param name="message">message to send</param>
		/// <param name="replyCode">the code of the message we expect in reply</param>
		/// <returns>the reply message, or null if none was received</returns>
		public SyncCardRxMessage SendMessageWaitReply(SyncCardTxMessage message, byte replyCode)
		{
			if(!ConnectionOpen)
				return null;

			try
			{
				lock(syncLock)
				{
					try
					{
						// Only one thread at a time can wait for a reply.
						idle.WaitOne();

						// Set the message code we're waiting for.
						waitCode = replyCode;

						traceSource.TraceEvent(TraceEventType.Verbose, 0, "SendMessageWaitReply: Sending message {0}", message);

						// Reset flag in case it's from a previous message.
						messageReceived.Reset();

						// Send the request.
						if(!Send(message))
						{
							traceSource.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Unable to send message");
							return null;
						}

						traceSource.TraceEvent(TraceEventType.Verbose, 0, "SendMessageWaitReply: Waiting for return message code 0x{0:x2}", replyCode);

						// Wait for Rx event.
						if(WaitHandle.SignalAndWait(idle, messageReceived, replyTimeoutMs, false))		// Wait for response.
						{
							// Got and handled the message we're waiting for.
							if(waitResult.Code != replyCode)
							{
								traceSource.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Got unexpected message {0} expected code 0x{1:x2}, got 0x{2:x2}", waitResult, replyCode, waitResult.Code);
								Console.WriteLine(Environment.StackTrace);		// Find out where this is coming from.
								SyncCardRxMessage.Return(waitResult);
								return null;
							}

							traceSource.TraceEvent(TraceEventType.Verbose, 0, "SendMessageWaitReply: Got return message {0}", waitResult);

							return waitResult;		// Got the return value.
						}

						// We didn't get the message we're waiting for before the wait timed out.
						traceSource.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Timed out waiting for message code: 0x{0:x2}", replyCode);
					}
					finally
					{
						waitResult = null;
						waitCode = null;		// No longer waiting for that message code.
						idle.Set();
					}
				}

				return null;
			}
			catch(Exception e)
			{
				if(ConnectionOpen)		// Socket could have been closed by our end.
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "SendMessageWaitReply: Send to Sync Card failed: " + e.Message);
					Close();

					if(ProcessUtil.UnhandledExceptionsTerminateProcess)
						throw ;
				}
			}

			return null;
		}

		/// <summary>
		/// Read a burst of bytes from the Sync Card and write it to the circular buffer.
		/// </summary>
		/// <param name="buffer">circular buffer</param>
		/// <param name="writePtr">index of next byte we'll write</param>
		/// <param name="count">number of bytes to read</param>
		/// <returns>true if we successfully fill the buffer</returns>
		bool ReadBytesAndWriteToCircularBuffer(byte[] buffer, ref uint writePtr, uint count)
		{
			// Don't lock the more general circular buffer, because if we need to recover from an error we don't want to have to keep locking and unlocking it.

			// Read bytes into buffer.
			byte[] comm		= new byte[bufferSize];
			// Every read allocates a fresh scratch array. count must not exceed bufferSize or the
			// read overruns it.
			if(!ReadWhenReady(comm, count, 0))
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "ReadBytesAndWriteToCircularBuffer: Failed to read bytes. Closing connection.");
				Close();

				return false;
			}

			// The simulated failure happens after a successful read, so those bytes are discarded
			// together with the connection.
			if(simulateTestClose)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "ReadBytesAndWriteToCircularBuffer: This is a simulated TestClose error.");
				simulateTestClose = false;
				Close();
				return false;
			}

			// Write bytes to circular buffer.
			for(uint cc = 0; cc < count; ++cc)
			{
				buffer[writePtr]	= comm[cc];
				Increment(ref writePtr, bufferSize);
			}

			return true;
		}

		/// <summary>
		/// Maintains a buffer of bytes received from the Sync Card.
		/// </summary>
		void ReceiverThread()
		{
			// Registers the running thread with ThreadManager. The constructor, or Open when it
			// replaces a finished thread, registered the Thread object itself.
			ThreadManager.Add( (String) null );
			try
			{
				ProcessRxBytes();
			}
			catch(Exception e)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "ReceiverThread: Failed because: {0}", e);
				try
				{
					if(ConnectionOpen)
					{
						Close();
					}
				}
				catch(Exception exp)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0, "ReceiverThread: Trying to close after error failed because: {0}", exp);

					if(ProcessUtil.UnhandledExceptionsTerminateProcess)
						throw ;
				}

				if(ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
		}

		/// <summary>
		/// Increment an index within a range.
		/// </summary>
		/// <param name="value">starting value</param>
		/// <param name="limit">upper limit</param>
		static void Increment(ref uint value, uint limit)
		{
			// A wrapping index over the circular buffer, for example 255 becomes 0 when limit is
			// 256.
			++value;
			value %= limit;
		}

		/// <summary>
		/// Decrement an index within a range.
		/// </summary>
		/// <param name="value">starting value</param>
		/// <param name="limit">upper limit</param>
		static void Decrement(ref uint value, uint limit)
		{
			// When value is 0, unsigned wrap gives uint.MaxValue, and modulo limit yields limit -
			// 1 only because limit is a power of two (256). With other limits the result would not
			// be limit - 1.
			--value;
			value %= limit;
		}

		/// <summary>
		/// Move the pointer.
		/// </summary>
		/// <param name="pointer">pointer</param>
		/// <param name="offset">offset from the pointer</param>
		/// <param name="limit">upper range</param>
		static void Advance(ref uint pointer, uint offset, uint limit)
		{
			pointer   += offset;
			pointer %= limit;
		}
	   
		/// <summary>
		/// Read a message from a buffer.
		/// </summary>
		/// <param name="buffer">the buffer</param>
		/// <param name="readPtr">offset to the start of bytes to copy</param>
		/// <param name="destination">location to store the bytes</param>
		/// <param name="count">number of bytes to copy</param>
		void ReadFromCircularBuffer(byte[] buffer, uint readPtr, byte[] destination, uint count)
		{
			// Copy the bytes.
			for(int index = 0; index < count; ++index)
			{
				destination[index] = buffer[readPtr];
				Increment(ref readPtr, bufferSize);
			}
		}
		
		/// <summary>
		/// Check message header.
		/// </summary>
		/// <param name="buffer">buffer to check</param>
		/// <param name="readPtr">starting point in the buffer</param>
		/// <param name="payloadLength">number of bytes in the payload</param>
		/// <param name="quiet">true to suppress error messages</param>
		/// <returns>true if header looks ok</returns>
		bool ValidHeaderInCircularBuffer(byte[] buffer, uint readPtr, out uint payloadLength, bool quiet = false)
		{
			payloadLength = 0;

			// With the invariant length messages we could inspect the length and if the buffer doesn't
			// contain the whole message assume that the Sync Card doesn't agree about where the
			// boundaries of the packets are. We'd then need to launch a recovery procedure. With the
			// variable length messages we have to get everything so that we are guaranteed of finding
			// the checksum since we don't know the length just by looking at the first byte.

			// Check for start character.
			if(buffer[readPtr] != Stx)
			{
				if(quiet == false)
					traceSource.TraceEvent(TraceEventType.Error, 0, "ValidHeaderInCircularBuffer: Invalid start code ({0:x2}).", buffer[readPtr]);

				return false;
			}
			Increment(ref readPtr, bufferSize);

			// Check message type code.
			byte type	= buffer[readPtr];
			if(!SyncCardMessageCodes.ValidRxMessageType(type))
			{
				if(quiet == false)
					traceSource.TraceEvent(TraceEventType.Error, 0, "ValidHeaderInCircularBuffer: Invalid data type {0:x2}", type);

				return false;
			}
			Increment(ref readPtr, bufferSize);

			// Check payload length.
			payloadLength = buffer[readPtr];
			// Validity of the length byte depends on the type. No payload bytes are read at this
			// point.
			if(!SyncCardMessageCodes.ValidRxMessageDataCount(type, buffer[readPtr]))
			{
				if(quiet == false)
					traceSource.TraceEvent(TraceEventType.Error, 0, "ValidHeaderInCircularBuffer: Invalid length {0} for data type {1:x2}", payloadLength, type);

				return false;
			}

			// Got a complete message in the buffer.
			return true;
		}

		/// <summary>
		/// Create a message from the contents of a buffer.
		/// </summary>
		/// <param name="buffer">buffer containing the message</param>
		/// <param name="readPtr">index of the first byte of the message</param>
		/// <param name="message">the message to return</param>
		/// <param name="quiet">true to suppress error messages</param>
		/// <returns>true for success</returns>
		bool CreateMessageFromCircularBuffer(byte[] buffer, uint readPtr, out SyncCardRxMessage message, bool quiet = false)
		{
			// At this point we know that there is a whole message in the buffer.

			message = SyncCardRxMessage.Allocate();

			ReadFromCircularBuffer(buffer, readPtr, message.HeaderBuffer, 3);		// +1 for stx, +1 for type, +1 for payload length.

			// The payload + 1 byte for CRC.
			Advance(ref readPtr, 3, bufferSize);
			// PayloadLength comes from the header bytes just copied. The extra byte is the CRC
			// that CheckCrc compares.
			ReadFromCircularBuffer(buffer, readPtr, message.PayloadBuffer, message.PayloadLength + 1u);

			// Check CRC.
			byte actual;
			byte result;
			if(!message.CheckCrc(out actual, out result))
			{
				if(quiet == false)
					traceSource.TraceEvent(TraceEventType.Error, 0, "CreateMessageFromCircularBuffer: Message failed CRC (calculated {0:x2}, got {1:x2}). Message type {2:x2} length {3:x2}", actual, result, message.Code, message.PayloadLength);

				// Don't try to interpret the message.
				SyncCardRxMessage.Return(message);
				message = null;

				return false;
			}

			return true;
		}

		/// <summary>
		/// Execute a handler to deal with a message we've received.
		/// </summary>
		/// <param name="message">message to handle</param>
		void HandleRxMessage(SyncCardRxMessage message)
		{
			try
			{
				// idle is held both by a sender during its send and by this method while handling.
				// This keeps waitCode and waitResult from changing under either side.
				idle.WaitOne();

				// We synchronize handling messages because any messages we receive while we're waiting
				// for a reply will be handled here, and we might be handling status messages at the
				// same time.

				// If it's the message code we're waiting for, we're done.
				if(waitCode.HasValue && message.Code == waitCode.Value)
				{
					// Got the reply message we were waiting for.
					waitCode = null;
					waitResult = message;
					messageReceived.Set();	// Indicate that we got the message.

					return;
				}
				else if(firmwareUpdateMode)		// Check for unexpected message during firmware update.
				{
					// We don't expect any data messages during firmware update, so just discard the message.
					traceSource.TraceEvent(TraceEventType.Error, 0, "HandleRxMessage: Unexpected message code: 0x{0:x2} during firmware update", message.Code);
					SyncCardRxMessage.Return(message);
				}
				else
				{
					// We're not waiting for this message.

					// This message arrives too often to trace.
					if(message.Code != 0x90)
					{
						traceSource.TraceEvent(TraceEventType.Verbose, 0, "HandleRxMessage: Handle message {0}", message);
					}

					// Find the handler for the message code.
					if(handlers.ContainsKey(message.Code))
					{
						RxMessageHandler handler = handlers[message.Code];
						if(handler != null)
						{
							try
							{
								handler(message);
							}
							catch(Exception e)
							{
								traceSource.TraceEvent(TraceEventType.Error, 0, "HandleRxMessage: Handler failed with {0}", e);

								if(ProcessUtil.UnhandledExceptionsTerminateProcess)
									throw ;
							}

							// The message is returned to the pool at the end of each handler.
							return;
						}
					}
					else
					{
						// No handler for this message.

						if(WarnOnUnhandledMessage)
						{
							traceSource.TraceEvent(TraceEventType.Warning, 0, "HandleRxMessage: Unexpected message code: 0x{0:x2}", message.Code);
						}

						// Return message to pool.
						SyncCardRxMessage.Return(message);

						return;
					}
				}
			}
			finally
			{
				idle.Set();
			}
		}

		/// <summary>
		/// Remove elements from a buffer containing data received from the Sync Card.
		/// </summary>
		void ProcessRxBytes()
		{
			byte[] buffer			= new byte[bufferSize];
			uint byteCount		= 0;
			uint writePtr		= 0;
			uint readPtr		= 0;		// Read pointer.

			while(!LifetimeManagement.ApplicationHasBegunShuttingDown)
			{
				// Read header bytes.
				if(byteCount < headerLength)
				{
					// Top up until three header bytes are held. After a one-byte slide this reads
					// only the single byte that is missing.
					uint headerBytes = headerLength - byteCount;

					if(!ReadBytesAndWriteToCircularBuffer(buffer, ref writePtr, headerBytes))
					{
						break;		// Shutting down.
					}
					byteCount   += headerBytes;		// Read put pointer forward.
				}

				// Is a valid message at the read pointer?
				uint payloadLength;
				// Header errors are expected during resync, so the first check is silent and only
				// the counter records it.
				if(!ValidHeaderInCircularBuffer(buffer, readPtr, out payloadLength, true))		// True suppresses error messages, since we know that we don't have a valid header.
				{
					++validHeaderFirstChanceErrors;

					// Can we recover?
					if(!TryErrorRecovery(buffer, readPtr, out payloadLength, ref byteCount, ref writePtr))
					{
						// Problem not resolved by error recovery, so advance a byte and try again.
						Increment(ref readPtr, bufferSize);
						--byteCount;
						continue;
					}

					// Error recovery returned true.
					// We expect to be able to get a valid header now.
					if(!ValidHeaderInCircularBuffer(buffer, readPtr, out payloadLength))
					{
						++validHeaderSecondChanceErrors;
						Increment(ref readPtr, bufferSize);
						--byteCount;
						continue;
					}
				}

				// Read the payload and CRC bytes into the buffer.
				uint needed = headerLength + payloadLength + 1;
				uint remaining = byteCount < needed ? needed - byteCount : 0;
				if(remaining > 0 && !ReadBytesAndWriteToCircularBuffer(buffer, ref writePtr, remaining))
				{
					break;
				}
				byteCount   += remaining;		// Read put pointer forward.

				// Create a message if there is one in the buffer.
				SyncCardRxMessage message;
				if(!CreateMessageFromCircularBuffer(buffer, readPtr, out message, true))		// True suppresses error messages.
				{
					++createMessageFirstChanceErrors;

					// Recover from error
					if(!TryErrorRecovery(buffer, readPtr, out payloadLength, ref byteCount, ref writePtr))
					{
						// Problem not resolved by error recovery, so advance a byte and try again.
						Increment(ref readPtr, bufferSize);
						--byteCount;
						continue;
					}

					// Error recovery returned true.
					// We expect to be able to create a message now.
					if(!CreateMessageFromCircularBuffer(buffer, readPtr, out message))
					{
						++createMessageSecondChanceErrors;
						Increment(ref readPtr, bufferSize);
						--byteCount;
						continue;
					}
				}

				// Handle the message we received.
				HandleRxMessage(message);

				// Fast forward through the message buffer to the start of the next valid message.
				uint ptr = payloadLength + headerLength + 1;		// Length + length of header + 1 for CRC
				Advance(ref readPtr, ptr, bufferSize);
				byteCount -= ptr;
			}
		}

		/// <summary>
		/// Print out a display for debug.
		/// </summary>
		/// <param name="label">something to print at the start of the line</param>
		/// <param name="buffer">the buffer</param>
		/// <param name="start">starting index in the buffer</param>
		/// <param name="end">ending index in the buffer</param>
		void DumpBuffer(string label, byte[] buffer, uint start, uint end)
		{
			// An empty range prints "<Empty>" and then still prints the label with no bytes.
			if(start == end)
				Console.WriteLine("<Empty>");

			Console.Write("{0} |", label);
			while(start != end)
			{
				Console.Write("{0:x2}|", buffer[start]);
				Increment(ref start, bufferSize);
			}
			Console.WriteLine();
		}

		/// <summary>
		/// Attempt recover from errors where we don't have a full message in our buffer.
		/// </summary>
		/// <param name="buffer">buffer to check and fix</param>
		/// <param name="readPtr">where we're reading from in the buffer</param>
		/// <param name="payloadLength">payload length of the recovered message</param>
		/// <param name="byteCount">number of bytes in the IO buffer</param>
		/// <param name="writePtr">index of next byte we'll write</param>
		/// <returns>true if message is now good else we've not succeeded</returns>
		bool TryErrorRecovery(byte[] buffer, uint readPtr, out uint payloadLength, ref uint byteCount, ref uint writePtr)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "TryErrorRecovery called...");

			// Start by assuming that we've got a message with STX or type and length or a message without STX or type and length missing.
			payloadLength = 0;
			try
			{
				// We can determine which of the three failure modes we think we're in by looking at the first and second bytes.
				// If the first byte is an STX and the second is a message code, we've got a message with its length byte missing.
				// Otherwise, if the first byte is a message code, we've probably got a message without an STX.

				byte[] comm = new byte[3];
				ReadFromCircularBuffer(buffer, readPtr, comm, 3);
				// STX followed by a valid type points to a lost length byte. A valid type first
				// points to a lost STX. Anything else returns false, and the caller slides one
				// byte.
				if(comm[0] == Stx && SyncCardMessageCodes.ValidRxMessageType(comm[1]))
				{
					if(SyncCardMessageCodes.FixedLengthMessage(comm[1]))
						return TryRecoverFromMissingFixedLength(comm[1], buffer, readPtr, out payloadLength, ref byteCount, ref writePtr);
					else
						return TryRecoverFromMissingVariableLength(comm[1], buffer, readPtr, out payloadLength, ref byteCount, ref writePtr);
				}
				else if(SyncCardMessageCodes.ValidRxMessageType(comm[0]))
					return TryRecoverFromMissingStx(buffer, readPtr, out payloadLength, ref byteCount, ref writePtr);
			}
			catch(Exception e)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "TryErrorRecovery: Encountered exception: {0}", e);

				if(ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw ;
			}

			return false;		// Causes code to check for shutdown and advance a byte and try again.
		}

		/// <summary>
		/// Try to fix missing STX byte.
		/// </summary>
		/// <param name="buffer">buffer to check and fix</param>
		/// <param name="readPtr">where we're reading from in the buffer</param>
		/// <param name="payloadLength">payload length of the recovered message</param>
		/// <param name="byteCount">number of bytes in the IO buffer</param>
		/// <param name="writePtr">index of next byte we'll write</param>
		/// <returns>true if message is now good else we've not succeeded</returns>
		bool TryRecoverFromMissingStx(byte[] buffer, uint readPtr, out uint payloadLength, ref uint byteCount, ref uint writePtr)
		{
			// We get a message without an STX.
			missingStxAttempts++;

			traceSource.TraceEvent(TraceEventType.Information, 0, "TryRecoverFromMissingStx called....");

			// Start by assuming we got a message without an STX.
			payloadLength = 0;
			if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
				DumpBuffer("    Before: ", buffer, readPtr, writePtr);

			// Length is in the second byte.
			byte[] comm = new byte[2];
			ReadFromCircularBuffer(buffer, readPtr, comm, 2);		// Try to get two bytes, type and length.
			// A length above maxPayloadLength cannot be a valid packet, so recovery gives up
			// before reading more bytes.
			if(comm[1] > maxPayloadLength)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, String.Format("TryRecoverFromMissingStx: Invalid length {0:x2}", (UInt32)comm[1]));
				++missingStxFailures;
				return false;
			}

			// Minimum size message contains type, length, payload and CRC bytes.
			uint command 		= (uint)(2 + comm[1] + 1);

			// Load a full message from the Sync Card.
			if(byteCount < command)
			{
				uint height	= command - byteCount;
				if(!ReadBytesAndWriteToCircularBuffer(buffer, ref writePtr, height))
				{
					++missingStxFailures;
					return false;
				}

				// Update number of bytes in buffer.
				byteCount += height;
			}

			if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
				DumpBuffer("    Message loaded: ", buffer, readPtr, writePtr);

			// Check crc for type, length + data bytes.  Missing STX.
			uint msgBuf = readPtr;
			byte actual				= 0;
			for(int count = 0; count < command - 1; ++count)
			{
				actual += buffer[msgBuf];
				Increment(ref msgBuf, bufferSize);
			}
			// The checksum is a byte sum over STX, type, length and payload. STX was not in the
			// buffer, so its value is added by hand before comparing.
			actual += Stx;			// Don't forget to include missing STX.
			byte result 				= buffer[msgBuf];
			if(actual == result)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, String.Format("TryRecoverFromMissingStx: Checksum matches with added STX ({0:x2})", actual));

				// Open up the buffer by shuffling all later bytes forward.
				InsertByte(buffer, readPtr, Stx, writePtr);
				Increment(ref writePtr, bufferSize);
				++byteCount;

				payloadLength = comm[1];

				if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
					DumpBuffer("    After: ", buffer, readPtr, writePtr);

				return true;
			}

			// No match.
			traceSource.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingStx: Checksum mismatch: "
				+ String.Format("calculated {0:x2} got {1:x2}", actual, buffer[msgBuf]));

			++missingStxFailures;
			return false;
		}

		/// <summary>
		/// Try to fix a fixed length message with missing length byte.
		/// </summary>
		/// <param name="code">type of message the start of which is in the circular buffer</param>
		/// <param name="buffer">buffer to check and fix</param>
		/// <param name="readPtr">where we're reading from in the buffer</param>
		/// <param name="payloadLength">payload length of the recovered message</param>
		/// <param name="byteCount">number of bytes in the IO buffer</param>
		/// <param name="writePtr">index of next byte we'll write</param>
		/// <returns>true if message is now good else we've not succeeded</returns>
		bool TryRecoverFromMissingFixedLength(byte code, byte[] buffer, uint readPtr, out uint payloadLength, ref uint byteCount, ref uint writePtr)
		{
			// We get an STX + valid type code address.
			missingFixedLengthAttempts++;

			traceSource.TraceEvent(TraceEventType.Information, 0, "TryRecoverFromMissingFixedLength called...");

			// Start by assuming we got an STX + a fixed length message missing bytes.
			payloadLength = 0;
			if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
				DumpBuffer("    Before: ", buffer, readPtr, writePtr);

			// Calculate how many bytes we expect a message of this type to be.
			uint count = (uint)(2 + SyncCardMessageCodes.MaxBytesInMessage(code) + 1);	// STX, type, payload, CRC - since message is fixed length.

			// Load up the circular buffer with enough bytes for a full packet.
			if(byteCount < count)
			{
				uint left		= count - byteCount;
				if(!ReadBytesAndWriteToCircularBuffer(buffer, ref writePtr, left))
				{
					++missingFixedLengthFailures;
					return false;
				}
				byteCount  += left;
			}

			if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
				DumpBuffer("    Message loaded: ", buffer, readPtr, writePtr);

			uint component		= readPtr;

			byte actual  = 0;
			for(int index = 0; index < count - 1; ++index)		// Note: uses MaxBytesInMessage from above. Don't include the CRC byte.
			{
				actual += buffer[component];
				Increment(ref component, bufferSize);
			}

			if(actual == buffer[component])
			{
				if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
					DumpBuffer(String.Format("    Checksum matches({0:x2}): ", actual), buffer, readPtr, writePtr);

				uint msgPtr					= readPtr;
				Advance(ref msgPtr, 2, bufferSize);

				// Insert the known fixed length after STX and type. The CRC then shifts one slot
				// further on, and fix is added to it so the checksum still covers the inserted
				// length byte.
				InsertByte(buffer, msgPtr, SyncCardMessageCodes.MaxBytesInMessage(code), writePtr);
				Increment(ref component, bufferSize);
				// The byte sum here left out the length byte, so the moved CRC is raised by the
				// inserted length to keep the later CRC check consistent.
				buffer[component]	+= SyncCardMessageCodes.MaxBytesInMessage(code);
				Increment(ref writePtr, bufferSize);

				byteCount++;
				payloadLength = SyncCardMessageCodes.MaxBytesInMessage(code);

				if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
					DumpBuffer("    After: ", buffer, readPtr, writePtr);

				return true;
			}
			else
			{
				// No match.
				traceSource.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingFixedLength: Checksum mismatch: "
					+ String.Format("calculated {0:x2} got {1:x2}", actual, buffer[component]));

				++missingFixedLengthFailures;
				return false;
			}
		}
		
		/// <summary>
		/// Try to recover from variable length message with missing length byte.
		/// </summary>
		/// <param name="code">type of message the start of which is in the circular buffer</param>
		/// <param name="buffer">buffer to check and fix</param>
		/// <param name="readPtr">where we're reading from in the buffer</param>
		/// <param name="payloadLength">payload length of the recovered message</param>
		/// <param name="byteCount">number of bytes in the IO buffer</param>
		/// <param name="writePtr">index of next byte we'll write</param>
		/// <returns>true if message is now good else we've not succeeded</returns>
		bool TryRecoverFromMissingVariableLength(byte code, byte[] buffer, uint readPtr, out uint payloadLength, ref uint byteCount, ref uint writePtr)
		{
			// We get an STX + valid type code address.
			missingVariableLengthAttempts++;

			traceSource.TraceEvent(TraceEventType.Information, 0, "TryRecoverFromMissingVariableLength called.");

			// Start by assuming we got an STX + a variable length message missing bytes.
			payloadLength = 0;
			if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
				DumpBuffer("    Before: ", buffer, readPtr, writePtr);

			// Calculate how many bytes we expect a message of this type to be.
			uint count = (uint)(2 + SyncCardMessageCodes.MinBytesInMessage(code) + 1 + 1);	// STX, type, payload, CRC, next byte

			// Load up the circular buffer with enough bytes for a full packet.
			if(byteCount < count)
			{
				uint left		= count - byteCount;
				if(!ReadBytesAndWriteToCircularBuffer(buffer, ref writePtr, left))
				{
					++missingVariableLengthFailures;
					return false;
				}
				byteCount  += left;
			}

			if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
				DumpBuffer("    Min. message in buffer.", buffer, readPtr, writePtr);

			// Variable length message means we don't know where the CRC is.  Check if one of the other characters we read is a message code.
			int offset				= 0;
			uint component			= readPtr;
			byte actual				= 0;
			for(int index = 0; index < SyncCardMessageCodes.MinBytesInMessage(code) + 2; ++index)	// STX, type and minimum payload bytes.  Trial CRC.
			{
				actual += buffer[component];
				Increment(ref component, bufferSize);
				++offset;
			}

			uint snoop					= component;		// Look at the byte after the CRC.
			Increment(ref snoop, bufferSize);

			// Scan forward one byte at a time for a trial checksum that both matches and is
			// followed by STX or a valid type code. This lowers false matches in arbitrary data.
			// The scan stops once count reaches 3 + MaxBytesInMessage(code) + 1, so an unmatched
			// run ends in failure rather than reading forever.
			while(		(		actual != buffer[component]
							||	(		buffer[snoop] != Stx
									&&	!SyncCardMessageCodes.ValidRxMessageType(buffer[snoop])
								)
						)
					&& count < 3 + SyncCardMessageCodes.MaxBytesInMessage(code) + 1
				 )		// Just over largest message.
			{
				count++;

				// Read another byte.
				if(byteCount < count)
				{
					uint left		= count - byteCount;
					if(!ReadBytesAndWriteToCircularBuffer(buffer, ref writePtr, left))
					{
						++missingVariableLengthFailures;
						return false;
					}
					byteCount  += left;
				}

				actual += buffer[component];
				Increment(ref component, bufferSize);
				Increment(ref snoop, bufferSize);
				++offset;
			}

			traceSource.TraceEvent(TraceEventType.Information, 0, String.Format("TryRecoverFromMissingLength: Completed {0} moves...", offset));

			if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
				DumpBuffer("    After looking for CRC: ", buffer, readPtr, writePtr);

			if(actual == buffer[component])
			{
				// Found a match.

				int fix		= offset - 2; 
				traceSource.TraceEvent(TraceEventType.Information, 0, String.Format("TryRecoverFromMissingLength: Checksum matches! ({0:x2}) New length is {1:x2}", actual, fix));
				
				// Make sure we've got another byte for the inserted length.
				count++;
				if(byteCount < count)
				{
					uint left		= count - byteCount;
					if(!ReadBytesAndWriteToCircularBuffer(buffer, ref writePtr, left))
					{
						traceSource.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingVariableLength: Failed to read in bytes.");
						++missingVariableLengthFailures;
						return false;
					}
					byteCount  += left;
				}

				if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
					DumpBuffer("    Checksum matches: ", buffer, readPtr, writePtr);

				if(buffer[snoop] == Stx || SyncCardMessageCodes.ValidRxMessageType(buffer[snoop]))
				{
					// Open up buffer by shuffling all later bytes forward.
					uint msg	= readPtr;
					Advance(ref msg, 2, bufferSize);

					// Insert the recovered length byte after STX and type. Every later byte shifts
					// one slot toward writePtr, so the CRC moves from component to component + 1.
					InsertByte(buffer, msg, (byte)fix, writePtr);
					// The stored CRC was computed by the card over a packet that included the
					// length byte. The local sum left it out, so fix is added to the moved CRC
					// byte to make CreateMessageFromCircularBuffer's check pass.
					Increment(ref component, bufferSize);
					buffer[component]   += (byte)fix;
					Increment(ref writePtr, bufferSize);

					++byteCount;
					payloadLength = (byte)fix;

					if(traceSource.Switch.ShouldTrace(TraceEventType.Information))
						DumpBuffer("    After: ", buffer, readPtr, writePtr);

					return true;
				}
				else
				{
					// Snoop failed.
					traceSource.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingLength: Variable length: Snoop failed for "
						+ String.Format("Message type {0:x2}. Byte after CRC was {1:x2}", code, buffer[snoop]));
				}
			}
			else
			{
				// No match.
				traceSource.TraceEvent(TraceEventType.Error, 0, "TryRecoverFromMissingLength: Variable length: Failed to find valid CRC. "
					+ String.Format("Message type {0:x2}.", code));
			}

			++missingVariableLengthFailures;
			return false;
		}

		/// <summary>
		///  Open up the space in the buffer when we add a byte in an error recovery mode.
		/// </summary>
		/// <param name="buffer">buffer we're changing</param>
		/// <param name="position">old pointer into buffer</param>
		/// <param name="value">new byte to write at old pointer</param>
		/// <param name="writePtr">original new pointer into buffer</param>
		void InsertByte(byte[] buffer, uint position, byte value, uint writePtr)
		{
			// Start at the end of the unfragmented buffer and move bytes forward one location.

			// Pointer to the last byte.
			uint tmp = writePtr;
			Decrement(ref tmp, bufferSize);

			while(tmp != position)
			{
				buffer[writePtr] = buffer[tmp];
				Decrement(ref writePtr, bufferSize);
				Decrement(ref tmp, bufferSize);
			}

			// We've now opened a new slot at the end of the first unfragmented block.
			buffer[writePtr] = buffer[tmp];

			// Now fill in the hole with the guessed at byte.
			buffer[position] = value;
		}
	   
		/// <summary>
		/// Set flow control to XonXoff.
		/// </summary>
		/// <param name="device">connection to update</param>
		public void ConfigurePort(PriroraDeviceCommunication device)
		{
			if(!device.SetFlowControl(xonXoffFlowControl) )
				traceSource.TraceEvent(TraceEventType.Warning, 0, "Sync Card unable to set flow control settings.");

			// Set the baud rate greater than the default 9600.
			if(!device.SetBaudRate(115200))
				traceSource.TraceEvent(TraceEventType.Warning, 0, "Sync Card unable to set baud rate.");
		}

		/// <summary>
		/// Dispose resources.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
