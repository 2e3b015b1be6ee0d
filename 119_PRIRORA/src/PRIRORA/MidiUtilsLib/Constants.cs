/*
 * MIDI identifiers: status bytes for channel and system messages, port modes and system-exclusive
 * categories.
 */
namespace PRIRORA.MidiUtilsLib
{
    public enum MidiMsgId
    {
        Invalid = 0x00,

        NoteOff = 0x80,
        NoteOn = 0x90,
        AfterTouch = 0xA0,
        Controller = 0xB0,
        ProgramChange = 0xC0,
        ChannelPressure = 0xD0,
        PitchWheel = 0xE0,

        QuarterFrame = 0xF1,

        Sysex = 0xF0,

        SystemReset = 0xFF,

        /// <summary>
        /// 0xFFFF is beyond any single status byte, so this value cannot match a received status
        /// byte.
        /// </summary>
        PriroraTxDelay = 0xFFFF
    }

    public enum MidiPortMode
    {
        None,
        Daw,
        Timecode
    }

    public enum SysexType
    {
        RealtimeSysex,
        PriroraSysex,
        DawSysex,
        Unset
    }
}
