namespace PRIRORA.NetworkTypes
{
    /// <summary>What an LED shows: off, lit or flashing.</summary>
    public enum LedStatus
    {
        Off,
        On,
        Flash,
        // No status given.
        Unknown,
        Heartbeat,
        FixedOn = On,
        Repeated = On,
        LedOn = On,
        LedSteadilyOff = Off,
        Valid = On,
        LedOff = Off,
        SolidOn = On,
        Flashing = Flash,
    }
}
