/*
 * Analogue input mode choice, with Mic as value 0 and Line as value 1.
 */
namespace PRIRORA.NetworkTypes
{
    public enum AnalogueInputMode
    {
        Mic,
        Line
    }
}
