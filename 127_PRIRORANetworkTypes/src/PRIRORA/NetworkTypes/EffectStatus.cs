namespace PRIRORA.NetworkTypes
{
    /// <summary>Whether an effect of a rack type is free to be put on a channel.</summary>
    public enum EffectStatus
    {
        EffectUnallocated,
        EffectAllocated,
    }
}
