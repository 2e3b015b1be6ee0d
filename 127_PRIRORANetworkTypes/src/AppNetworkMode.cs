namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Values follow declaration order from 0; adding or reordering members shifts the stored or
    /// sent numbers.
    /// </summary>
    public enum AppNetworkMode
    {
        Local,
        Remote,
        StandAlone,
        AppControlled
    }
}
