/*
 * Turns the byte stream of a PriroraDeviceCommunication into framed messages, through reads done
 * by the PriroraConnection base. Receive skips bytes until a 0xFF start byte, fills a pooled
 * RxMessage header, then reads the payload plus one CRC byte and checks the CRC. On every failure
 * path the pooled message goes back with RxMessage.Return and the caller gets null. On success the
 * caller owns the message and must return it. SendMessageWaitForReply sends a bare command code
 * and keeps receiving until a message with that same code arrives or time runs out.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.ValdaRio
{
	public class PriroraDeviceProtocol : PriroraConnection
	{
		private static readonly SeverityTraceSource ClassTraceSource =
			new SeverityTraceSource("PriroraDeviceProtocol", SourceLevels.Information);


		public PriroraDeviceProtocol(PriroraDeviceCommunication deviceCommunication) : base(deviceCommunication)
		{
		}

		/// <summary>
		/// The Description attributes give readable text for each status; the overload returning
		/// RxMessage reports timeout and read errors by enum case.
		/// </summary>
		public enum ReceiveStatus
		{
			[Description("Success")]
			Successful,
			[Description("Timeout")]
			TimeOut,
			[Description("Read Error")]
			ReadError
		}

		/// <summary>
		/// Receive a data packet from the device.
		/// </summary>
		/// <param name="timeOutMilliseconds">Timeout period in ms</param>
		/// <param name="rxMessage">The message received</param>
		/// <returns>The receive status</returns>
		
		public ReceiveStatus Receive(Int32 timeOutMilliseconds, out RxMessage rxMessage)
		{
			rxMessage = null;
			try
			{
				// Each ReadWhenReady call gets the full timeout. A steady stream of non-0xFF bytes
				// keeps the scan going, and a full frame can take up to three timeouts after the
				// start byte.
				byte[] codeBuffer = new byte[1];

				// Read preamble / scan for frame start		
				bool selfTimedOut;
				do
				{
					if (!ReadWhenReady(codeBuffer, 1, out selfTimedOut, timeOutMilliseconds))
						return selfTimedOut ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
				} while (codeBuffer[0] != 0xFF);

				// The message comes from a pool, so each early exit below must hand it back.
				rxMessage = RxMessage.Allocate();

				// The payload read comes after this one, so PayloadLength is taken only once the
				// header bytes are in place.
				if (!ReadWhenReady(rxMessage.HeaderBuffer, rxMessage.HeaderLength, out selfTimedOut, timeOutMilliseconds))
				{
					RxMessage.Return(rxMessage);
					rxMessage = null;
					return selfTimedOut ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
				}
				// Read the payload (this will also read the CRC)
				if (!ReadWhenReady(rxMessage.PayloadBuffer, rxMessage.PayloadLength + 1u, out selfTimedOut, timeOutMilliseconds))
				{
					RxMessage.Return(rxMessage);
					rxMessage = null;
					return selfTimedOut ? ReceiveStatus.TimeOut : ReceiveStatus.ReadError;
				}

				// With a PayloadLength of 10, eleven bytes were read above, the last being the CRC
				// byte.
				if (!rxMessage.CheckCrc())
				{
					RxMessage.Return(rxMessage);
					rxMessage = null;
					return ReceiveStatus.ReadError;
				}

				return ReceiveStatus.Successful;
			}
			catch (Exception exception)
			{
				// Only the exception message is logged. Any pooled message is returned and the
				// method falls through to ReadError.
				ClassTraceSource.TraceEvent(TraceEventType.Error, 0,
					$"Receive: Exception: {exception.Message}");

				if (rxMessage != null)
				{
					RxMessage.Return(rxMessage);
					rxMessage = null;
				}
			}
			return ReceiveStatus.ReadError;
		}
		
		/// <summary>
		/// Returns null for every non-success status, because the other overload clears rxMessage
		/// on each failure path.
		/// </summary>
		public RxMessage Receive(Int32 timeOutMilliseconds)
		{
			var readdataCommunicationServiceStatus = Receive(timeOutMilliseconds, out var rxMessage);
			switch (readdataCommunicationServiceStatus)
			{
				case ReceiveStatus.TimeOut:
					ClassTraceSource.TraceEvent(TraceEventType.Error, 0,
						"Receive: Timeout error receiving rx message for device " + DeviceCommunication.Identifier);
					break;
				case ReceiveStatus.ReadError:
					ClassTraceSource.TraceEvent(TraceEventType.Error, 0,
						"Receive: Read error receiving rx message for device " + DeviceCommunication.Identifier);
					break;
				case ReceiveStatus.Successful:
					break;
				default:
					PriroraAssert.Fail("Unknown ReceiveStatus.");
					break;
			}

			return rxMessage;
		}

		/// <summary>
		/// A reply counts only when its Code equals messageCode; other messages are returned to the
		/// pool and dropped, so other readers never see them.
		/// </summary>
		public RxMessage SendMessageWaitForReply(byte messageCode, int timeoutMs = 3*1000)
		{
			var txMessage = TxMessage.Allocate(messageCode);
			txMessage.End();
						
			bool ret = Send(txMessage);
			// The TxMessage goes back to the pool straight after Send, whether or not Send
			// succeeded.
			TxMessage.Return(txMessage);

			if (!ret)
			{
				return null;
			}

			// Environment.TickCount is an int, and subtraction in the default unchecked context
			// still gives the right elapsed time across its wraparound.
			var start = Environment.TickCount;

			// With the 3000 ms default and a silent device, each pass costs about 1000 ms of
			// receive timeout plus 500 ms of sleep. The elapsed time checks are then about 1500
			// and 3000 ms, so two passes run before giving up.
			do
			{
				var rxMessage = Receive(1000);
				if (rxMessage != null)
				{
					if (rxMessage.Code == messageCode)
						return rxMessage;
					
					ClassTraceSource.TraceEvent(TraceEventType.Verbose, 0,
					$"SendMessageWaitForReply: Waiting for message code {messageCode} received message {rxMessage.Code}");
				
					RxMessage.Return(rxMessage);
				}
				else
				{
					Thread.Sleep(500);
				}
			} while ((Environment.TickCount - start) < timeoutMs);

			// Reached only after no matching code arrived; the elapsed time is logged and null is
			// returned.
			ClassTraceSource.TraceEvent(TraceEventType.Error, 0,
					$"SendMessageWaitForReply: Waiting for message code {messageCode} timed out after {Environment.TickCount - start}ms");

			return null;
		}
	}
}
