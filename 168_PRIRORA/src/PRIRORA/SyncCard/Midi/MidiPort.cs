/*
 * Carries MIDI traffic between callers and the Sync Card through the comms provider.
 * SendMidiMessage wraps a message's bytes in one outgoing Sync Card message, sends it, then hands
 * it back with SyncCardTxMessage.Return. The two internal Process methods take received Sync Card
 * messages, wrap their payloads in event arguments, return the message, then raise the matching
 * event. The most recent sent message and received data are kept only for Show.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.Severity;

namespace PRIRORA.SyncCard.Midi
{
    public class MidiPort
    {
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("SyncCard.MidiPort");

        private readonly IProvidesPortComms _commsProvider;

        /// <summary>
        /// Called when data is received from the Sync Card
        /// </summary>
        public event EventHandler<RawDataEventArgs> ReceivedRawMidiData;

        /// <summary>
        /// Called when track arm data is received from the Sync Card
        /// </summary>
        public event EventHandler<TrackArmDataEventArgs> ReceivedMidiTrackArmData;

        /// <summary>
        /// These hold the most recent values and stay null until the first send or receive; Show
        /// prints a placeholder for each null.
        /// </summary>
        private MidiMessage _lastTxMessage;
        private RawDataEventArgs _lastRxData;
        private TrackArmDataEventArgs _lastRxTrackArmData;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commsProvider">Used to communicate with the Sync Card</param>
        public MidiPort( IProvidesPortComms commsProvider )
        {
            _commsProvider = commsProvider;
        }

        /// <summary>
        /// Called when raw MIDI data is received.
        /// </summary>
        /// <param name="rxMessage">The raw data.</param>
        internal void ProcessRawMidiRxData( SyncCardRxMessage rxMessage )
        {
            Tracer.TraceEvent(TraceEventType.Verbose, 0, "ProcessRawMidiRxData: Got raw MIDI data {0}", rxMessage);

            // An empty payload returns here, raising no event and leaving _lastRxData unchanged.
            if (rxMessage.PayloadLength < 1)
            {
                return;
            }

            // These arguments are built before Return on the next line, so they are made while the
            // payload buffer still belongs to this message.
            _lastRxData = new RawDataEventArgs(rxMessage.PayloadBuffer, rxMessage.PayloadLength);

            SyncCardRxMessage.Return(rxMessage);

            ReceivedRawMidiData?.Invoke(this, _lastRxData);
        }

        /// <summary>
        /// Called when track arm data is received.
        /// </summary>
        /// <param name="rxMessage">The raw data.</param>
        internal void ProcessTrackArmRxData( SyncCardRxMessage rxMessage )
        {
            // Same rule as for raw data: an empty payload raises no event, and _lastRxTrackArmData
            // keeps its previous value.
            if (rxMessage.PayloadLength < 1)
            {
                return;
            }

            _lastRxTrackArmData = new TrackArmDataEventArgs(rxMessage.PayloadBuffer);

            SyncCardRxMessage.Return(rxMessage);

            ReceivedMidiTrackArmData?.Invoke(this, _lastRxTrackArmData);
        }

        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="midiMessage">The message to send, see PRIRORA.NetworkTypes.MidiLib.MidiMessage</param>
        public bool SendMidiMessage( MidiMessage midiMessage )
        {
            // This is stored before the length check, so Show reports even a message that is then
            // rejected.
            _lastTxMessage = midiMessage;

            // A 65-byte message returns false without sending; the limit also keeps the byte cast
            // passed to AddBuffer within range.
            if (midiMessage.Bytes.Length > 64)
            {
                Tracer.TraceEvent(TraceEventType.Error, 0, $"SendMidiMessage: MIDI message too long for Sync Card at {midiMessage.Bytes.Length} bytes!");
                return false;
            }

            var syncCardMessage = SyncCardTxMessage.Allocate(5);
            // The finally block returns the allocated message on both result paths and if sending
            // throws.
            try
            {
                syncCardMessage.AddBuffer(midiMessage.Bytes, 0, (byte)midiMessage.Bytes.Length);
                syncCardMessage.End();
                if (!_commsProvider.SendMessageToHardware(syncCardMessage) )
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0, $"SendMidiMessage: failed to send {syncCardMessage}");
                    return false;
                }
                else
                {
                    Tracer.TraceEvent(TraceEventType.Verbose, 0, $"SendMidiMessage: sent {syncCardMessage}");
                    return true;
                }
            }
            finally
            {
                SyncCardTxMessage.Return(syncCardMessage);
            }

        }

        public void Show(string preamble = null)
        {
            Console.WriteLine($"{preamble}Last MIDI message: {_lastTxMessage?.ToString() ?? "Nothing sent"}");
            Console.WriteLine($"{preamble}Last MIDI data received: {_lastRxData?.ToString() ?? "Nothing received"}");
            Console.WriteLine($"{preamble}Last track arm data received: {_lastRxTrackArmData?.ToString() ?? "Nothing received"}");
        }

    }

}
