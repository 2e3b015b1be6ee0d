namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// The groups of soft (user) keys whose functions the operator assigns (the graphics assigner's soft key
    /// managers, 092). Tile and Menu are the names the older tile soft key groups (mute user keys and menu keys)
    /// are converted to: the same groups as MuteGroupId and MenuKeypadGroupId.
    /// </summary>
    public enum SoftKeyGroupId
    {
        None,
        MenuKeypadGroupId,
        MuteGroupId,
        ChannelViewGroupId,
        Control512GroupId,
        Master512GroupId,
        SmallScreen256GroupId,
        Ts300UserAGroupId,
        Ts300UserBGroupId,
        Ts300UserCGroupId,
        Tile = MuteGroupId,
        Menu = MenuKeypadGroupId,
    }
}
