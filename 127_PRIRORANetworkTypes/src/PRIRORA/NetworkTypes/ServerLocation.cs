namespace PRIRORA.NetworkTypes
{
    /// <summary>Where an assigner runs: in this process, or in a server reached over the network.</summary>
    public enum ServerLocation
    {
        Local,
        Remote,
        LocationManager,
    }
}
