/*
 * The eight MIDI timecode quarter-frame piece types; values 0-7 equal the message-type nibble.
 */
namespace PRIRORA.MidiUtilsLib.MidiTimecode
{
    internal enum QuarterFrameMessages
    {
        FrameNumberLsb,
        FrameNumberMsb,
        SecondLsb,
        SecondMsb,
        MinuteLsb,
        MinuteMsb,
        HourLsb,
        RateAndHourMsb
    }
}
