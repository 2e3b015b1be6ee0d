namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// What a path's de-esser meter shows; the channel tiles' dynamics meters (026's tile groups) are added with it.
    /// Members are added by the parts that name them.
    /// </summary>
    public enum DeEsserMeterMode : uint
    {
        Off,
    }
}
