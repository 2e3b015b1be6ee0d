namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The screen a KVM "ReturnTo" key gives back to the console's own picture; the application
    /// view controller (003) makes one "ReturnTo" + value control for each member.
    /// </summary>
    public enum KvmInternalScreenType
    {
        Internal1,
        Internal3,
        External,
        // The KVM control (110) also makes "ReturnToNeither" (does nothing) and "ReturnToBoth"
        // (both screens back to the console's own pictures).
        Neither,
        Both,
    }
}
