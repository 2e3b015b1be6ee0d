namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>Whether a port is locked to its incoming signal.</summary>
    public enum PortLock
    {
        Unlocked,
        Locked,
        /// <summary>The port is not in use, so there is no signal to lock to (030's lock LED).</summary>
        Inactive,
        /// <summary>Lock to the incoming signal has been lost (030's names for Unlocked).</summary>
        Lost = Unlocked,
    }
}
