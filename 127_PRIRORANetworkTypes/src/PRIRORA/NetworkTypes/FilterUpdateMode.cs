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
        // The automation menu's filters (015) under their other names: the three modes its update mode toggle steps
        // through in this order, and the two its group lights test (the whole scene list, and the selected cue's group).
        Relative = SingleScene,
        Sub = GroupScenes,
        Absolute = AllScenes,
        Always = AllScenes,
        GroupSync = GroupScenes,
        PROGRESS = AllScenes,
        EDIT = GroupScenes,
    }
}
