namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum QueryMode
    {
        // 196's query mode view model, which makes a button for each member.
        Area,
        InPlace,
    }
}
