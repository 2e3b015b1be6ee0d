namespace PRIRORA.NetworkTypes
{
    /// <summary>A processing stage of a signal path, in the order a path runs them.</summary>
    public enum ProcessingOrderElement
    {
        Fader,
        Pan,
        // The second fader of a path, and no stage (190 processing order view models).
        Fader2,
        NoSetting,
    }
}
