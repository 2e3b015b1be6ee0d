/*
 * The sixteen Universal MIDI Packet message-type codes, 0-15, each with a readable Description.
 */
using System.ComponentModel;

namespace PRIRORA.MidiUtilsLib.MidiV2
{
    // Note that the integer values are actually the UMP types,
    // so should be bit shifted by 28 when used

    public enum UmpMessageType
    {
        /// <summary>
        /// The text can be read at runtime through System.ComponentModel DescriptionAttribute.
        /// </summary>
        [Description("Utility Message")]
        UtilityMessage = 0,

        [Description("System Real Time and System Common Message (except System Exclusive)")]
        SystemRealTimeAndSystemCommonMessage = 1,

        /// <summary>
        /// Type 2 carries MIDI 1.0 channel voice messages inside UMP.
        /// </summary>
        [Description("MIDI 1.0 Channel Voice Message")]
        MidiV1ChannelVoiceMessage = 2,

        [Description("Data Message (including System Exclusive)")]
        DataMessageIncludingSystemExclusive = 3,

        /// <summary>
        /// Placed in the top bits of a word, as noted above, this value is 4 &lt;&lt; 28 =
        /// 0x40000000.
        /// </summary>
        [Description("MIDI 2.0 Channel Voice Message")]
        MidiV2ChannelVoiceMessage = 4,

        [Description("Data Message")]
        DataMessage = 5,

        /// <summary>
        /// Codes 6 through 15 are reserved; each Description starts with its hex code, which
        /// Reserved1 through Reserved10 do not show.
        /// </summary>
        [Description("[0x6] Reserved for future definition by MMA/AMEI Message")]
        Reserved1 = 6,

        [Description("[0x7] Reserved for future definition by MMA/AMEI Message")]
        Reserved2 = 7,

        [Description("[0x8] Reserved for future definition by MMA/AMEI Message")]
        Reserved3 = 8,

        [Description("[0x9] Reserved for future definition by MMA/AMEI Message")]
        Reserved4 = 9,

        [Description("[0xA] Reserved for future definition by MMA/AMEI Message")]
        Reserved5 = 10,

        [Description("[0xB] Reserved for future definition by MMA/AMEI Message")]
        Reserved6 = 11,

        [Description("[0xC] Reserved for future definition by MMA/AMEI Message")]
        Reserved7 = 12,

        [Description("[0xD] Reserved for future definition by MMA/AMEI Message")]
        Reserved8 = 13,

        [Description("[0xE] Reserved for future definition by MMA/AMEI Message")]
        Reserved9 = 14,

        [Description("[0xF] Reserved for future definition by MMA/AMEI Message")]
        Reserved10 = 15
    }
}
