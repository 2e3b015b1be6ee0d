namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum GpiInputAction
    {
        LatchOnHold,
        MomentaryOnHold,
        // The GPI input source's other actions (069): each active edge toggles the status (On), the status
        // follows the input (OnOff), and the action that old data (1.1 and before) holds for On (Off).
        On,
        Off,
        OnOff,
    }
}
