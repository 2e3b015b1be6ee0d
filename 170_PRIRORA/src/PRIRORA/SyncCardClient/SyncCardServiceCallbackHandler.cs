/*
 * Receives calls from the sync card service and carries them out on the local ISyncCard. Each call
 * names the current thread for debugging, records the value it received and forwards it to the
 * card. A finally block clears the thread name on every return path. A failed send or any
 * exception is traced and reported to the server as false, or as 0 for the version query, instead
 * of being thrown. The recorded values are used only by Show, which the client manager's
 * CallbackHandler command prints.
 */
using System;
using System.Diagnostics;
using System.Linq;

using PRIRORA.NetworkUtils.Platform;
using PRIRORA.SyncCardInterface;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.SyncCardClient
{
    /// <summary>
    /// Summary description for SyncCardServiceCallbackHandler.
    /// </summary>
    public class SyncCardServiceCallbackHandler : KeepAliveService, ISyncCardServiceCallback
    {

        /// <summary>
        /// Every trace in this class is at Warning or Error, matching the SourceLevels.Warning
        /// given here.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SyncCardServiceCallbackHandler", SourceLevels.Warning);

        // Semaphores...
        const int m_callbackLock = 1;

        // Locals...
        readonly ISyncCard m_syncCard = null;
        /// <summary>
        /// Last value received from the server for each kind of call, null until one arrives. The
        /// enums are nullable for the same reason, and Show prints a nothing-received text for any
        /// null.
        /// </summary>
        MidiMessage m_lastMidi = null;
        GpioCollection m_lastGpioStates = null;
        eFrameRate? m_receivedFrameRate = null;
        TimecodeSourceNames? m_receivedTimecodeSourceName = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SyncCardServiceCallbackHandler(ISyncCard syncCard)
        {
            m_syncCard = syncCard;
        }

        /// <summary>
        /// Get the SyncCard Client version.
        /// </summary>
        /// <returns>The client's interface version.</returns>
        public int SyncCardServiceCallbackVersion() {
            try {
                // Cleared in the finally block below, which also runs after the return.
                ThreadManager.AddAndSetDebugName("SyncCardServiceCallbackHandler.SyncCardServiceCallbackVersion");

                // Interface version reported to the server. The catch returns 0 only if naming the
                // thread throws.
                return 1;
            }
            catch (Exception e) {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SyncCardServiceCallbackVersion: Encountered exception: {0}", e));

                return 0;
            }
            finally {
                ThreadManager.ClearDebugName();
            }
        }
        
        /// <summary>
        /// Send a MIDI message to the SyncCard.
        /// </summary>
        /// <param name="midiMessage">The MIDI message to send.</param>
        /// <returns>True, so long as the send succeeded.</returns>
        public bool SendMidiMessage(MidiMessage midiMessage) {
            try {
                ThreadManager.AddAndSetDebugName("SyncCardServiceCallbackHandler.SendMidiMessage");

                // Recorded before the send, so Show reports the message even when the card rejects
                // it.
                m_lastMidi = midiMessage;

                // A false from the card is logged as a warning and passed back to the server as
                // false.
                if (!m_syncCard.SendMidiMessage(midiMessage)) {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "SendMidiMessage: Failed to send MIDI message.");
                    return false;
                }
                return true;
            }
            catch (Exception e) {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SendMidiMessage: Encountered exception: {0}", e));

                return false;
            }
            finally {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Send the GPI Output states to the SyncCard.
        /// </summary>
        public bool SendGpiOutputStates(GpioCollection gpiOuptutStates) {
            try {
                ThreadManager.AddAndSetDebugName("SyncCardServiceCallbackHandler.SendGpiOutputStates");

                // Recorded before the send, as with MIDI, so rejected states are still shown.
                m_lastGpioStates = gpiOuptutStates;

                if (!m_syncCard.SendGpiOutputStates(gpiOuptutStates)) {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "SendGpiOutputStates: Failed to send GPI Output states.");
                    return false;
                }
                return true;
            }
            catch (Exception e) {
                traceSource.TraceEvent(TraceEventType.Error, 0, 
                    string.Format("SendGpiOutputStates: Encountered exception: {0}", e));

                return false;
            }
            finally {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Send a frame-rate to the SyncCard.
        /// </summary>
        public bool SendFrameRate(eFrameRate requestedFrameRate) {
            try {
                ThreadManager.AddAndSetDebugName("SyncCardServiceCallbackHandler.SendFrameRate");

                // Recorded before the send, so a frame rate the card fails to apply still appears
                // in Show.
                m_receivedFrameRate = requestedFrameRate;

                if (!m_syncCard.SendFrameRate(requestedFrameRate)) {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "SendFrameRate: Failed to send frame rate.");
                    return false;
                }
                return true;
            }
            catch (Exception e) {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SendFrameRate: Encountered exception: {0}", e));

                return false;
            }
            finally {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Send the SyncCard the timecode source name to use.
        /// </summary>
        public bool SendTimecodeSource(TimecodeSourceNames timecodeSource) {
            try {
                ThreadManager.AddAndSetDebugName("SyncCardServiceCallbackHandler.SendTimecodeSource");

                // An unsupported source is refused before it is recorded, so in that case Show
                // keeps the previous source.
                if (!TimecodeSourceNamesHelper.ValidSourceToSet(timecodeSource, SyncCardConstants.SupportedSourceNames)) {
                    traceSource.TraceEvent(TraceEventType.Error, 0, 
                        string.Format("SendTimecodeSource: Invalid source to set [{0}]", timecodeSource));
                    return false;
                }

                // Recorded after validation but before the send, so a valid source that the card
                // fails to apply is still shown.
                m_receivedTimecodeSourceName = timecodeSource;

                if (!m_syncCard.SendTimecodeSource(timecodeSource)) {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "SendTimecodeSource: Failed to send timecode source.");
                    return false;
                }
                return true;
            }
            catch (Exception e) {
                traceSource.TraceEvent(TraceEventType.Error, 0,
                    string.Format("SendTimecodeSource: Encountered exception: {0}", e));

                return false;
            }
            finally {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Print information to the console for the Show command.
        /// </summary>
        public void Show(string preamble)
        {
            // The preamble indents each line, for example four spaces when called from
            // ShowCallbackHandler. The ?? operator supplies the text for values that were never
            // received.
            Console.WriteLine(preamble + "Last MIDI message received from server: " + (m_lastMidi?.ToString() ?? "Nothing recevied"));
            Console.WriteLine(preamble + "Last GPI Output states received from server: " + (m_lastGpioStates?.ToString() ?? "Nothing received"));
            Console.WriteLine(preamble + "Last frame rate received from server: " + (m_receivedFrameRate?.ToString() ?? "Nothing received"));
            Console.WriteLine(preamble + "Last timecode source received from the server: " + (m_receivedTimecodeSourceName?.ToString() ?? "Nothing received"));
        }


    }
}
