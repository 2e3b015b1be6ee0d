namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum FilterUpdateMode
    {
        SingleScene,
        GroupScenes,
        AllScenes,
        // The automation filter view models (196): a store/recall filter edited as one, the crossfade filter.
        Identical,
        Automation,
    }
}
