namespace PRIRORA.NetworkTypes.Enums.DawControl
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PluginHost
    {
        // Members are added by the parts that name them.
    }
}
