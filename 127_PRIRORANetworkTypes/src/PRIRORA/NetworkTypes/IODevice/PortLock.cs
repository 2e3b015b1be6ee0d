namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>Whether a port is locked to its incoming signal.</summary>
    public enum PortLock
    {
        Unlocked,
        Locked,
    }
}
