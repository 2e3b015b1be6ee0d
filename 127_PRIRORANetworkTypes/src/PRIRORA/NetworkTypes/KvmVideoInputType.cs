namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The video source a KVM screen (left or right) shows; declared here because part 110
    /// (KvmCardProxy's KvmControl) names it. KvmComputer and Overlay are the console's own
    /// pictures (the default left and right screens); NamedSource2 is user PC1, NamedSource3 user
    /// PC2 and NamedSource4 the aux input. KvmControl leaves its left screen on the zero value
    /// (Overlay, as its right screen), an invalid pair, so its first update sends the fallback.
    /// </summary>
    public enum KvmVideoInputType
    {
        Overlay,
        KvmComputer,
        NamedSource2,
        NamedSource3,
        NamedSource4,
    }
}
