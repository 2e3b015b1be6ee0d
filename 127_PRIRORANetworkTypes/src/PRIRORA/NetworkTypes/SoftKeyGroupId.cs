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
        // The KVM and mouse control key groups, for which 150's soft key function menu (SelectFunctionView) disables
        // its KVM functions.
        KVMControlKeys = 100,
        EthernetOrKVMMouseControlKeys = 101,
        MouseControlKeys = 102,
        MouseSpeedControlKeys = 103,
        Tile = MuteGroupId,
        Menu = MenuKeypadGroupId,
    }
}
