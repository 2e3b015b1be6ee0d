using System;
using System.Diagnostics;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.MidiIO
{
    /// <summary>
    /// Turns raw MIDI bytes into MidiMessage events, reassembling messages split across calls and
    /// applying running status.
    /// </summary>
    public abstract class InputDriverBase : IMidiSource
    {
        protected readonly SeverityTraceSource m_trace;

        /// <summary>
        /// Limits error traces from malformed data so a noisy device cannot flood the log.
        /// </summary>
        private readonly HotThrottler m_traceHistory;

        /// <summary>
        ///     The index of this input
        /// </summary>
        private readonly int m_index;

        /// <summary>
        /// Bytes received but not yet consumed as a whole message; null when nothing is pending.
        /// </summary>
        private byte[] m_latestAcceptedData;

        /// <summary>
        /// Last message built, kept so a following data byte with no status can reuse its status
        /// byte.
        /// </summary>
        private byte[] m_latestData;

        /// <summary>
        ///     Simple event to notify any handlers that this object's accepting behaviour has changed
        /// </summary>
        private EventHandler m_acceptingMessagesChanged;

        /// <summary>
        ///     The content changing event
        /// </summary>
        private EventHandler<MidiInputEventArgs> m_generatedActivity;

        private readonly object m_latestLock = new object();

        private readonly object m_dataLock = new object();

        /// <summary>
        ///     Initialize this driver
        /// </summary>
        /// <param name="index">The index of this input</param>
        /// <param name="trace"> </param>
        protected InputDriverBase(int index, SeverityTraceSource trace)
        {
            m_index = index;
            m_trace = trace;

            m_traceHistory = new HotThrottler(0.1, 1000, 0.5);
        }

        /// <summary>
        ///     Gets whether this input is accepting messages or not
        /// </summary>
        public bool AcceptingMessages => m_generatedActivity != null;

        /// <summary>
        ///     The event raised when the accepting behaviour of this object changes
        /// </summary>
        public event EventHandler AcceptingMessagesChanged
        {
            add
            {
                EventHandler eventHandler;
                EventHandler eventHandler2 = m_acceptingMessagesChanged;

                do
                {
                    eventHandler = eventHandler2;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler, value);
                    eventHandler2 = System.Threading.Interlocked.
                        CompareExchange(ref m_acceptingMessagesChanged,
                            value2,
                            eventHandler);
                } while (eventHandler2 != eventHandler);
            }

            remove
            {
                EventHandler eventHandler;
                EventHandler eventHandler2 = m_acceptingMessagesChanged;

                do
                {
                    eventHandler = eventHandler2;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler, value);
                    eventHandler2 = System.Threading.Interlocked.
                        CompareExchange(ref m_acceptingMessagesChanged,
                            value2,
                            eventHandler);
                } while (eventHandler2 != eventHandler);
            }
        }

        /// <summary>
        ///     The MIDI element raises MIDI message events
        /// </summary>
        public event EventHandler<MidiInputEventArgs> GeneratedActivity
        {
            // ReSharper disable once DelegateSubtraction
            add
            {
                // The lock only guards the delegate update; the change notification is raised
                // outside it so a handler cannot deadlock against another subscriber.
                lock (m_latestLock)
                {
                    m_generatedActivity += value;
                }

                // Raised on every add, even when the driver was already accepting messages, so
                // listeners must tolerate repeated notifications.
                m_acceptingMessagesChanged?.Invoke(this, EventArgs.Empty);
            }

            remove
            {
                lock (m_latestLock)
                {
                    m_generatedActivity -= value;
                }

                m_acceptingMessagesChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        ///     Broadcast MIDI messages from this driver
        /// </summary>
        /// <param name="e"></param>
        protected void OnGeneratedActivity(MidiInputEventArgs e)
        {
            m_generatedActivity?.Invoke(this, e);
        }

        int IIndexed<int>.Index => m_index;

        /// <summary>
        ///     Handy name to display
        /// </summary>
        string IRoutable.RouteName => "Input";

        /// <summary>
        ///     Routing position for this object
        /// </summary>
        RoutingAssignerArgs.RoutingPoint IRoutable.RoutingPoint => RoutingAssignerArgs.RoutingPoint.Origins;

        /// <summary>
        ///     Takes an array of bytes that make up a complete MIDI message and decodes it.
        /// </summary>
        /// <param name="dataBuffer">The byte array to convert</param>
        /// <remarks>The length of the byte array is determined from the length of the array</remarks>
        public void ProcessSingleRawMidiMessage(byte[] dataBuffer)
        {
            // Expects exactly one complete message and does no buffering or running status; a null
            // result is logged and dropped.
            MidiMessage message = MidiMessage.BuildFromRawBytes(dataBuffer);

            if (message == null)
            {
                if (!m_traceHistory.ShouldThrottle())
                {
                    m_trace.TraceEvent(TraceEventType.Error,
                        0,
                        "ProcessSingleRawMidiMessage: Invalid MIDI data in buffer");
                }
            }
            else
            {
                if (m_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    m_trace.TraceEvent(TraceEventType.Verbose,
                        0,
                        "ProcessSingleRawMidiMessage: Processed message: {0}",
                        message);
                }

                OnGeneratedActivity(new MidiInputEventArgs(message));
            }
        }

        /// <summary>
        ///     Takes an array of bytes potentially with a MIDI header(s) and body(s) and decodes it
        /// </summary>
        /// <param name="dataBuffer">The byte array to parse</param>
        /// <param name="dataLength">The length of the array (may be less than the length of the buffer)</param>
        /// <remarks>A copy of the data array is created to protect against</remarks>
        public void ProcessMidiData(byte[] dataBuffer, int dataLength)
        {
            // A single lock covers both buffering and parsing, so bytes from concurrent callers
            // are never interleaved inside the pending buffer.
            lock (m_dataLock)
            {
                if (dataLength == 0)
                {
                    return;
                }

                BufferIncomingData(dataBuffer, dataLength);
                ProcessBufferedData();
            }
        }

        private void BufferIncomingData(byte[] dataBuffer, int dataLength)
        {
            // First chunk: copy only dataLength bytes, because the caller's buffer may be longer
            // than the valid data.
            if (m_latestAcceptedData == null)
            {
                m_latestAcceptedData = new byte[dataLength];
                Array.Copy(dataBuffer, m_latestAcceptedData, dataLength);
                return;
            }

            var oldDataLength = m_latestAcceptedData.Length;
            // Append the new chunk after the pending bytes; for example, 2 pending plus 3 new
            // gives a 5-byte buffer.
            Array.Resize(ref m_latestAcceptedData, m_latestAcceptedData.Length + dataLength);
            Array.Copy(dataBuffer, 0, m_latestAcceptedData, oldDataLength, dataLength);
        }

        /// <summary>
        /// Consumes whole messages from the front of the pending buffer until it is empty,
        /// incomplete, or unusable.
        /// </summary>
        private void ProcessBufferedData()
        {
            while (true)
            {
                // A status byte at the front starts a new message; any other byte is handled as
                // running-status data below.
                if (MidiMessage.IsValidStatusByte(m_latestAcceptedData[0]))
                {
                    if (!MidiMessage.GetMessageLengthForCommand(m_latestAcceptedData[0], out byte messageLength))
                    {
                        m_trace.TraceEvent(TraceEventType.Warning,
                            0,
                            "ProcessBufferedData: Read unsupported status {0} from buffer",
                            m_latestAcceptedData[0]);
                        // An unknown status makes the message boundaries unknowable, so all
                        // pending data and the running status are discarded.
                        m_latestData = null;
                        m_latestAcceptedData = null;
                        return;
                    }

                    // A zero length gives no way to step past the message, so this is treated the
                    // same as unsupported and everything is dropped.
                    if (messageLength == 0)
                    {
                        m_latestData = null;
                        m_latestAcceptedData = null;
                        return;
                    }

                    // Partial message: keep the bytes and wait for the next call to append the
                    // rest.
                    if (m_latestAcceptedData.Length < messageLength)
                    {
                        // Not enough data to fill a message so can't parse at this time
                        return;
                    }

                    // The copy is stored as m_latestData, so its status byte becomes the running
                    // status for later data bytes.
                    m_latestData = new byte[messageLength];
                    Array.Copy(m_latestAcceptedData, m_latestData, messageLength);
                    MidiMessage message = MidiMessage.BuildFromRawBytes(m_latestData);
                    if (message == null)
                    {
                        if (!m_traceHistory.ShouldThrottle())
                        {
                            m_trace.TraceEvent(TraceEventType.Error,
                                0,
                                "ProcessBufferedData: Invalid MIDI data in buffer");
                        }
                    }
                    else
                    {
                        if (m_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            m_trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "ProcessBufferedData: Took MIDI message {0} from buffer",
                                message);
                        }

                        OnGeneratedActivity(new MidiInputEventArgs(message));
                    }

                    // The buffer held exactly this message, so null it rather than keep an empty
                    // array; the loop indexes [0] at the top.
                    if (m_latestAcceptedData.Length <= messageLength)
                    {
                        m_latestAcceptedData = null;
                        return;
                    }

                    // Drop the consumed bytes; for example, 7 pending with a 3-byte message leaves
                    // 4.
                    var buffLen = m_latestAcceptedData.Length - messageLength;
                    var newBuff = new byte[buffLen];
                    Array.Copy(m_latestAcceptedData, messageLength, newBuff, 0, buffLen);
                    m_latestAcceptedData = newBuff;
                }
                else
                {
                    // possible this message is a running status message
                    if (m_latestData == null || m_latestData.Length == 0)
                    {
                        // Data bytes with no earlier status cannot be framed, so the whole pending
                        // buffer is discarded.
                        if (!m_traceHistory.ShouldThrottle())
                        {
                            m_trace.TraceEvent(TraceEventType.Error,
                                0,
                                "ProcessBufferedData: No running status, discarding data.");
                        }

                        m_latestAcceptedData = null;
                        return;
                    }

                    if (!MidiMessage.IsValidStatusByte(m_latestData[0]))
                    {
                        if (!m_traceHistory.ShouldThrottle())
                        {
                            m_trace.TraceEvent(TraceEventType.Error,
                                0,
                                "ProcessBufferedData: Last MIDI message has no valid status.");
                        }

                        // No running status, all we've just got is data so we are unable to construct valid MIDI
                        // messages from this
                        m_latestAcceptedData = null;
                        // Discarding everything pending avoids looping forever on bytes that can
                        // never form a message.
                        return;
                    }

                    if (!MidiMessage.GetMessageLengthForCommand(m_latestData[0], out byte messageLength))
                    {
                        if (!m_traceHistory.ShouldThrottle())
                        {
                            m_trace.TraceEvent(TraceEventType.Error,
                                0,
                                "ProcessBufferedData: Last MIDI message has unsupported status.");
                        }

                        m_latestAcceptedData = null;
                        return;
                    }

                    // The status byte comes from the previous message, so only messageLength - 1
                    // data bytes are needed; for example, 2 for a 3-byte message.
                    var bytesRequired = messageLength - 1;
                    if (bytesRequired <= 0)
                    {
                        // A status with no data bytes cannot frame following data, so it is
                        // discarded.
                        m_latestAcceptedData = null;
                        return;
                    }

                    if (m_latestAcceptedData.Length < bytesRequired)
                    {
                        // Not enough data to fill a message so can't parse at this time
                        return;
                    }

                    // set the first byte of the new message to the running status of the old message, then copy the
                    // new data after it
                    var fullMessage = new byte[messageLength];
                    fullMessage[0] = m_latestData[0];
                    Array.Copy(m_latestAcceptedData, 0, fullMessage, 1, bytesRequired);

                    // The rebuilt message becomes the new running-status source, keeping the same
                    // status for the next group of data bytes.
                    m_latestData = fullMessage;
                    MidiMessage message = MidiMessage.BuildFromRawBytes(m_latestData);
                    if (message == null)
                    {
                        if (!m_traceHistory.ShouldThrottle())
                        {
                            m_trace.TraceEvent(TraceEventType.Error,
                                0,
                                "ProcessBufferedData: Invalid MIDI data in buffer (using running status)");
                        }
                    }
                    else
                    {
                        if (m_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                        {
                            m_trace.TraceEvent(TraceEventType.Verbose,
                                0,
                                "ProcessBufferedData: Took {0} from buffer (using running status)",
                                message);
                        }

                        OnGeneratedActivity(new MidiInputEventArgs(message));
                    }

                    // As above, an exactly consumed buffer becomes null so the [0] read at the
                    // loop top is never made on an empty array.
                    if (m_latestAcceptedData.Length <= bytesRequired)
                    {
                        m_latestAcceptedData = null;
                        return;
                    }

                    var buffLen = m_latestAcceptedData.Length - bytesRequired;
                    var newBuff = new byte[buffLen];
                    Array.Copy(m_latestAcceptedData, bytesRequired, newBuff, 0, buffLen);
                    m_latestAcceptedData = newBuff;
                }
            }
        }
    }
}
