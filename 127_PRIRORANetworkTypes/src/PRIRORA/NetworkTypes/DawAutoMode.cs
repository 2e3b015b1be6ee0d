namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum DawAutoMode
    {
        // Members are added by the parts that name them.
        // The automation modes a HUI channel strip reports (059 HuiControllerMessageProcessor).
        Read,
        Write,
        Trim,
        Touch,
    }
}
