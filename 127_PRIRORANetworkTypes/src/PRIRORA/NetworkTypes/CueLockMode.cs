namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum CueLockMode
    {
        // Members are added by the parts that name them.
        // The cue list details (196): no cue locked, every cue locked.
        Unlocked,
        Locked,
        // The automation menu's cue list (015): every cue locked (Locked under its other name), every cue editable,
        // and the mode it reports while no cue list has come.
        LockAll = Locked,
        EditAll = 2,
        PanelOnly = 3,
    }
}
