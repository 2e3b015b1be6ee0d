namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PhysicalPortMode
    {
        // Members are added by the parts that name them.
        None,
        BlackLight,
        Dante,
    }
}
