/*
 * UMP System Exclusive status: a complete single packet, or the start, continuation or end of a
 * multi-packet message.
 */
namespace PRIRORA.MidiUtilsLib.MidiV2
{
    public enum UmpSysExStatus
    {
        Complete = 0,
        Start = 1,
        Continue = 2,
        End = 3
    }
}
