using System.Diagnostics;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The part of a DAW control protocol (HUI, Mackie Control) that sits on one MIDI port: it is
    /// the port's MIDI interface, decodes what the DAW sends into DawControlMessages for the
    /// installed action handler, and turns messages for the DAW into MIDI sent on the port.
    /// </summary>
    public abstract class DawProtocolHandler : IMidiInterface
    {
        /// <summary>Channel strips served by one port.</summary>
        public const int NumPortChannels = 8;

        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(DawProtocolHandler), SourceLevels.Warning);

        private IDawActionHandler dawActionHandler;

        /// <summary>The DAW control interface this handler belongs to.</summary>
        public IDawControlInterface Controller { get; protected set; }

        /// <summary>True on a DAW's master port, false on an extender port.</summary>
        public bool IsMaster { get; protected set; }

        /// <summary>The port's MIDI handler; null until the handler is installed on a port.</summary>
        public MidiHandler MidiHandler { get; set; }

        /// <summary>Where decoded DAW messages go from now on.</summary>
        public void InstallDawActionHandler(IDawActionHandler actionHandler)
        {
            dawActionHandler = actionHandler;
        }

        /// <summary>
        /// Passes a message decoded from the DAW to the action handler, with the protocol's port
        /// behaviour for it. Without an action handler the message is dropped.
        /// </summary>
        public void InvokeActionHandler(DawControlMessage msg, int channel, DawControlValue value)
        {
            var handler = dawActionHandler;
            if (handler == null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "No action handler installed for {0} on channel {1}.", msg, channel);
                return;
            }
            handler.ExecuteAction(msg, channel, value, GetIncomingMessagePortBehaviour(msg));
        }

        /// <summary>
        /// Sends a V-Pot LED ring value from the DAW on to the V-Pot's own message and to its LED
        /// message, for the given channel.
        /// </summary>
        public void UpdateVPotLeds(int channel, byte ledRingValue, DawControlMessage vPotMessage, DawControlMessage vPotLedMessage)
        {
            var value = new IntDawControlValue(ledRingValue);
            InvokeActionHandler(vPotMessage, channel, value);
            InvokeActionHandler(vPotLedMessage, channel, value);
        }

        public void SendMessageToDaw(int channel, DawControlMessage msg, DawControlValue value)
        {
            SendMessageToDaw(channel, msg, value, out bool? _);
        }

        /// <summary>
        /// Sends a message to the DAW. tallyExpected is true when the DAW answers with the
        /// control's state, false when it does not, and null when the message could not be built.
        /// </summary>
        public void SendMessageToDaw(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected)
        {
            SendMessage(channel, msg, value, out tallyExpected, out DawControlValue _);
        }

        /// <summary>Sends a MIDI sequence on the port; with no port yet it is dropped.</summary>
        protected void SendMidiSequenceToPort(MidiSequence midiSequence)
        {
            var midiHandler = MidiHandler;
            if (midiHandler == null)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "No MIDI port to send {0} on.", midiSequence);
                return;
            }
            midiHandler.TxMidiSequence(midiSequence);
        }

        protected abstract void SendMessage(int channel, DawControlMessage msg, DawControlValue value, out bool? tallyExpected, out DawControlValue valueForTally);

        public abstract OutgoingMessagePortBehaviour GetOutgoingMessagePortBehaviour(DawControlMessage msg);

        public abstract IncomingMessagePortBehaviour GetIncomingMessagePortBehaviour(DawControlMessage msg);

        public abstract void ReceiveNoteOn(int channel, int note, int velocity);

        public abstract void ReceiveNoteOff(int channel, int note, int velocity);

        public abstract void ReceiveController(int channel, int controller, int value);

        public abstract void ReceiveQuarterFrame(byte[] data);

        public abstract void ReceiveRealtimeSystemExclusive(byte[] data);

        public abstract void ReceiveDawSystemExclusive(byte[] data);

        // The messages below are not part of every protocol; a protocol that uses one overrides
        // it, the others ignore it.

        public virtual void ReceiveAfterTouch(int channel, int note, int pressure)
        {
        }

        public virtual void ReceiveChannelPressure(int channel, int value)
        {
        }

        public virtual void ReceivePitchWheel(int channel, int controller, int value)
        {
        }

        public virtual void ReceiveRetransmit(byte[] data)
        {
        }

        public virtual void ReceivePriroraSystemExclusive(byte[] data)
        {
        }
    }
}
