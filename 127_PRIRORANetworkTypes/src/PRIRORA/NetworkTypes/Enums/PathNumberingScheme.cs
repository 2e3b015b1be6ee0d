namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PathNumberingScheme
    {
        AutoRenumber,
        Default,
    }
}
