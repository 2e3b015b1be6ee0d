namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PathNumberingScheme
    {
        AutoRenumber,
        Default,
        // 196's path numbering and path collection view models.
        FORMATTED_PATH,
        PATH_LEGS,
        NoNumbers,
        UseBusNumbersForGroups,
    }
}
