using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    /// Decodes one complete message in MIDI 1.0 byte order and sends it to the matching
    /// IMidiInterface callback. Only the length of channel messages is checked before their data
    /// bytes are read.
    /// </summary>
    public class MidiReceiver
    {
        static readonly SeverityTraceSource log = new SeverityTraceSource("MidiReceiver");
        private readonly IMidiInterface _midiInterface;

        public MidiReceiver(IMidiInterface midiInterface)
        {
            _midiInterface = midiInterface;
        }

        public static int GetMidiChannelFromStatus(int status)
        {
            return (status & MidiMsgIdEx.MidiChannelMask); 
        }

        // Note: Various system messages use unique status values without the channel info. We have to test for these before masking off the channel as we do
        // with all other Midi messages. When in doubt read the midi spec... this info is all under the chapter on STRUCTURE OF MIDI MESSAGES 
        public static int GetMidiMessageCodeFromStatus(int status)
        {
            // 0xF1 and 0xFF are returned whole. Every other status from 0xF0 up is masked to 0xF0
            // and then handled as SysEx.
            if((status == 0xF1)||(status == 0xFF))  // test for system messages that carry no channel
                return status;

            return (status & MidiMsgIdEx.MidiCommandMask);
        }

        /// <summary>
        /// Returns the bytes after the status byte. If the packet starts with 0xF0 and ends with
        /// 0xF7, the trailing 0xF7 is dropped as well. For example, F0 2B 01 F7 with length 4 gives
        /// 2B 01. packetLength must be at least 1.
        /// </summary>
        public static byte[] GetDataFromMidiPacket( byte[] packet, int packetLength)
        {
            // midi data always starts at statusByteIndex + 1
            int dataLength = packetLength - MidiMsgIdEx.DataStartIndex;

            // SysEx are the only messages that can be a variable number of bytes, if we are dealing with one
            // then trim the SysEx start and end bytes, if they are there
            if ( ( dataLength >= 1 ) &&
                ( packet[ 0 ] == MidiMsgIdEx.SysexStatusByte ) &&
                ( packet[ packetLength - 1 ] == MidiMsgIdEx.EndOfSysexByte ) )
            {
                // SysExPayload is at least one byte long and we were given a whole sysex we
                // need to see that bytes length exclude the SysEx start and end bytes here
                dataLength--;
            }

            byte[] bytes = new byte[dataLength];

            Array.Copy(packet, MidiMsgIdEx.DataStartIndex, bytes, 0, dataLength);

            return bytes;
        }

        public void RxSingleMessage(byte[] message)
        {
            if (message.Length == 0) return;

            int statusByte = message[0];
            MidiMsgId midiMsgId = (MidiMsgId)GetMidiMessageCodeFromStatus(statusByte);

            int msgLen = midiMsgId.Len();
            // A negative msgLen (SysEx or an unsupported id) always passes this check.
            if (message.Length < msgLen)
            {
                log.TraceEvent(TraceEventType.Error, 0, "Not enough bytes in message. Expected: {0} for MIDI command {1}. Actual: {2}",
                    msgLen, midiMsgId.ToString(), message.Length);
                return;
            }

            log.TraceEvent(TraceEventType.Verbose, 0, "midi rx: {0}", midiMsgId);
            // For system messages this value is just the low nibble of the status byte, not a
            // channel.
            int midiChan = GetMidiChannelFromStatus(statusByte);
            int data1;
            int data2;
            switch (midiMsgId)
            {
                case MidiMsgId.Invalid:
                    log.TraceEvent(TraceEventType.Error, 0, "Invalid MidiMsgId received");
                    break;

                case MidiMsgId.NoteOff:
                    data1 = message[MidiMsgIdEx.DataStartIndex];
                    data2 = message[MidiMsgIdEx.DataStartIndex + 1];
                    _midiInterface.ReceiveNoteOff(midiChan, data1, data2);
                    break;

                case MidiMsgId.NoteOn:
                    data1 = message[MidiMsgIdEx.DataStartIndex];
                    data2 = message[MidiMsgIdEx.DataStartIndex + 1];
                    _midiInterface.ReceiveNoteOn(midiChan, data1, data2);
                    break;

                case MidiMsgId.AfterTouch:
                    data1 = message[MidiMsgIdEx.DataStartIndex];
                    data2 = message[MidiMsgIdEx.DataStartIndex + 1];
                    _midiInterface.ReceiveAfterTouch(midiChan, data1, data2);
                    break;

                case MidiMsgId.Controller:
                    data1 = message[MidiMsgIdEx.DataStartIndex];
                    data2 = message[MidiMsgIdEx.DataStartIndex + 1];
                    _midiInterface.ReceiveController(midiChan, data1, data2);
                    break;

                // not used by PRIRORA
                case MidiMsgId.ProgramChange:
                    break;

                case MidiMsgId.ChannelPressure:
                    data2 = message[MidiMsgIdEx.DataStartIndex];
                    _midiInterface.ReceiveChannelPressure(midiChan, data2);
                    break;

                case MidiMsgId.PitchWheel:
                    data1 = message[MidiMsgIdEx.DataStartIndex];
                    data2 = message[MidiMsgIdEx.DataStartIndex + 1];
                    _midiInterface.ReceivePitchWheel(midiChan, data1, data2);
                    break;

                case MidiMsgId.QuarterFrame:
                    // Only msgLen bytes are read, so for a quarter frame the result is the single
                    // data byte.
                    _midiInterface.ReceiveQuarterFrame(GetDataFromMidiPacket(message, msgLen));
                    break;

                case MidiMsgId.Sysex:
                    {
                        // Note: GetDataFromMidiPacket looks at sys ex end bytes. :-)
                        byte[] sysExPayload = GetDataFromMidiPacket(message, message.Length);
                        if (sysExPayload.Length == 0) break;
                        if (sysExPayload[0] == 0x7F ) //MMC Messages
                        {
                            _midiInterface.ReceiveRealtimeSystemExclusive(sysExPayload);
                        } 
                        else if (sysExPayload[0] == 0x2B) //PRIRORA manufacturerID
                        {
                            _midiInterface.ReceivePriroraSystemExclusive(sysExPayload);
                        }
                        else  // its a DAW specific system exclusive (non-PRIRORA ID)
                        {
                            _midiInterface.ReceiveDawSystemExclusive(sysExPayload);
                        }
                    }
                    break;

                case MidiMsgId.SystemReset:
                    // no operation
                    break;

                // This is a bit of a place holder.. this is technically a valid message id even though it doesn't get here on the RX STACK.
                case MidiMsgId.PriroraTxDelay:
                    log.TraceEvent(TraceEventType.Error, 0, "Unexpected PriroraTxDelay message received.");
                    break;

                default:
                    log.TraceEvent(TraceEventType.Error, 0, "Unknown MidiMsgId received: {0}.", midiMsgId);
                    break;
            }
        }
    }
}
