namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The state of the resources of a redundant pair: all working, one of them lost, or none left.
    /// </summary>
    public enum RedundantResourcesStatus
    {
        Ok = 0,
        Degraded,
        Faulty
    }
}
