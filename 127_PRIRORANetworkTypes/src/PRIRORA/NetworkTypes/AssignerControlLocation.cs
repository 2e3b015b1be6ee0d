namespace PRIRORA.NetworkTypes
{
    /// <summary>Where an assigner control lives.</summary>
    public enum AssignerControlLocation
    {
        Local,
        Main,
        PhysicalLedButton,
        // The two channel view programs (ChannelView1 and ChannelView2) and their controls.
        ChannelView1,
        ChannelView2,
        // Where the TSL UMD protocol setting (187) is assigned to the control that follows it.
        S1,
        // A control in another process, assigned through the network (190).
        Remote,
        Assigner = Local,
    }
}
