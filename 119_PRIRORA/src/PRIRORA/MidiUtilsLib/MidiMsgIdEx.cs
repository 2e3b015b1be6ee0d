/*
 * Holds MIDI status-byte constants and small helpers that map raw status values to MidiMsgId, give
 * the fixed byte length of each message kind and give a display name. Unsupported ids in the
 * length and name lookups are logged as errors and get a fallback result instead of an exception.
 */
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.MidiUtilsLib
{
    public static class MidiMsgIdEx
    {
        public const int StatusByteIndex = 0; // (from midi spec chapter 1, strucutre of midi messages)
        public const int DataStartIndex = 1;

        /// <summary>
        /// Opens a system exclusive message; EndOfSysexByte closes it.
        /// </summary>
        public const byte SysexStatusByte = 0xF0; 
        public const byte EndOfSysexByte = 0xF7;

        /// <summary>
        /// In a channel status the high nibble is the command and the low nibble the channel: 0x93
        /// &amp; 0xF0 = 0x90 and 0x93 &amp; 0x0F = 3.
        /// </summary>
        public const byte MidiCommandMask = 0xF0;
        public const byte MidiChannelMask = 0x0F;

        static readonly SeverityTraceSource log = new SeverityTraceSource("MidiMsgIdEx", SourceLevels.Warning);

        public static int MidiMsgCode(this MidiMsgId message)
        {
            return (int)message;
        }

        /// <summary>
        /// For 0x93 the masked 0x90 becomes the id. When the masked value equals the Sysex code,
        /// the whole input is kept, so statuses sharing that high nibble keep their low bits. There
        /// is no range check, so values with no matching enum member are still cast.
        /// </summary>
        public static MidiMsgId GetMidiMsgId(int msgCode)
        {
            // note: when we get a sysex status byte, it arrives as a complete one byte value without channel  unlike other messages which have a channel and
            // therefore need to be masked. So test for this case and simply return the value.
            int anotherMsgCode = msgCode & MidiCommandMask;
            
            MidiMsgId result;
            if (anotherMsgCode == MidiMsgIdEx.MidiMsgCode(MidiMsgId.Sysex))
            {
                result = (MidiMsgId)msgCode;
            }
            else
            {
                result = (MidiMsgId)anotherMsgCode;
            }
            return result;
        }

        /// <summary>
        /// Counts include the status byte. Sysex and unsupported ids both give -1, so a check like
        /// message.Length &lt; Len() never rejects them on length.
        /// </summary>
        public static int Len(this MidiMsgId message)
        {
            switch (message)
            {
                case MidiMsgId.NoteOff:
                case MidiMsgId.NoteOn:
                case MidiMsgId.AfterTouch:
                case MidiMsgId.Controller:
                case MidiMsgId.PitchWheel:
                    return 3;
                case MidiMsgId.ProgramChange:
                case MidiMsgId.ChannelPressure:
                case MidiMsgId.QuarterFrame:
                    return 2;
                case MidiMsgId.SystemReset:
                    return 1;

                case MidiMsgId.Sysex:
                    return -1; //variable len

                default:
                    log.TraceEvent(TraceEventType.Error, 0, string.Format("Unsupported MidiMsgId {0} in MidiMsgIdEx.Len()", message));
                    return -1;
            }
        }

        public static string Desc(this MidiMsgId message)
        {
            switch (message)
            {
                case MidiMsgId.NoteOff:
                    return "NoteOff";

                case MidiMsgId.NoteOn:
                    return "NoteOn";

                case MidiMsgId.AfterTouch:
                    return "AfterTouch";

                case MidiMsgId.Controller:
                    return "Controller";

                case MidiMsgId.ProgramChange:
                    return "ProgramChange";

                case MidiMsgId.PitchWheel:
                    return "PitchWheel";

                case MidiMsgId.ChannelPressure:
                    return "ChannelPressure";

                case MidiMsgId.QuarterFrame:
                    return "QuarterFrame";

                case MidiMsgId.Sysex:
                    return "SysEx";

                case MidiMsgId.SystemReset:
                    return "SystemReset";

                default:
                    log.TraceEvent(TraceEventType.Error, 0, string.Format("Unsupported MidiMsgId {0} in MidiMsgIdEx.Desc()", message));
                    return "Unknown";
            }
        }
    }
}
