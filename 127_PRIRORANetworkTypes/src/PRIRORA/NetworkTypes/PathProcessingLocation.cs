namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PathProcessingLocation
    {
        // Members are added by the parts that name them.
        // No location (031 processing order view: a drop on what is no location), and the path's own processing order,
        // where a processing element taken off a location goes back.
        Undefined = 0,
        ProcessOrderInProcessing = 1,
    }
}
