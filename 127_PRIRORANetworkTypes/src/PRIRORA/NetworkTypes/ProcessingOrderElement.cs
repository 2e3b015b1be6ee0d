namespace PRIRORA.NetworkTypes
{
    /// <summary>A processing stage of a signal path, in the order a path runs them.</summary>
    public enum ProcessingOrderElement
    {
        Fader,
        Pan,
    }
}
