namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PhysicalPortMode
    {
        // Members are added by the parts that name them.
        None,
        BlackLight,
        Dante,
        // The physical modes of 017's port functions: a MADI port, a hybrid DSP port, and an XLight port.
        Madi = 3,
        HybridDsp = 4,
        XLighting = 5,
    }
}
