namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum QueryMode
    {
        // Members are added by the parts that name them.
        // Named by the graphics assigner (092).
        Compressed,
        Expanded,
        // 196's query mode view model.
        Area,
        InPlace,
    }
}
