/*
 * Receives raw packets from both transport clients, optionally strips a two-byte DLE/STX prefix,
 * decodes them with MessageReader, and filters them by screen id. Each accepted display text
 * becomes a TSL label keyed by its display index. The screen id and the DLE expectation are static
 * settings shared by every call and changed only through the two setters.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.TslUmd.Functions;
using PRIRORA.IONet.Labelling;
using PRIRORA.Severity;

namespace PRIRORA.TslUmd
{
    public static class TslUmdMessageHandler
    {
        #region DEFINES

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TslUmdMessageHandler", SourceLevels.Information);

        #endregion DEFINES

        /// <summary>
        /// Null or empty input, a DLE/STX prefix that does not match the expectation, and any
        /// exception while copying or parsing all cause the packet to be logged and dropped.
        /// </summary>
        public static void MessageHandler(byte[] dataGram)
        {
            if ((dataGram == null) || (dataGram.Length == 0))
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "MessageHandler received null or zero length byte-array 'dataGram' to read.");
                return;
            }

            UmdMessage umdMessage;

            try
            {
                // When the prefix is expected, the first two bytes must be 0xFE then 0x02, the
                // same values as TcpIpDleCode and TcpIpStxCode.
                if (s_expectingToReceiveDle && (false == HasDleAndStxAsFirstTwoBytes(dataGram)))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Received data without expected DLE and STX codes in first two bytes.");
                    return;
                }

                if (false == s_expectingToReceiveDle && HasDleAndStxAsFirstTwoBytes(dataGram))
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Received data with unexpected DLE and STX codes in first two bytes.");
                    return;
                }

                byte[] messageToRead;
                if (s_expectingToReceiveDle)
                {
                    try
                    {
                        // A datagram of exactly two bytes leaves an empty array. The reader then
                        // gets a count of 0, its remaining total starts at -4, and it returns a
                        // message with no displays.
                        messageToRead = new byte[dataGram.Length - 2];
                        Array.Copy(dataGram, 2, messageToRead, 0, messageToRead.Length);
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, $"Unable to copy data to process UMD message: {ex.Message}");
                        return;
                    }
                }
                else
                {
                    messageToRead = dataGram;
                }

                umdMessage = MessageReader.ReadUmdMessage(messageToRead);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"MessageReader.ReadUmdMessage threw exception {ex}.");
                return;
            }

            // The check avoids formatting the whole message when verbose tracing is off.
            if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Received umd message: \n{umdMessage}");
            }

            // Screen 0xFFFF is the broadcast screen and is accepted whatever s_screenId is;
            // otherwise only the configured id (0 by default) passes.
            if (umdMessage.Screen == 0xFFFF || umdMessage.Screen == s_screenId)
            {
                foreach (var displayMessage in umdMessage.DisplayMessages)
                {
                    LabellingManager.Instance.UpdateLabel(LabellingSystemId.Tsl, new Label(displayMessage.Index, displayMessage.Text));
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Filtering out TSL UMD message with screen id {umdMessage.Screen} " +
                                                      $"as we're only listening to messages with screen id {s_screenId}");
            }
        }

        /// <summary>
        /// Stored as an int and compared with a 16-bit screen value, so an id outside 0 to 65535
        /// matches only broadcast packets.
        /// </summary>
        public static void SetScreenId(int screenId)
        {
            s_screenId = screenId;
        }

        public static void SetExpectingToReceiveDle(bool expectingToReceiveDle)
        {
            s_expectingToReceiveDle = expectingToReceiveDle;
        }

        private static bool HasDleAndStxAsFirstTwoBytes(byte[] data)
        {
            if (data.Length < 2)
            {
                // Shorter input cannot hold the prefix, which also keeps the index reads below in
                // range.
                return false;
            }

            return data[0] == 0xFE && data[1] == 0x02;
        }

        private static int s_screenId = 0;
        private static bool s_expectingToReceiveDle = false;
    }
}
