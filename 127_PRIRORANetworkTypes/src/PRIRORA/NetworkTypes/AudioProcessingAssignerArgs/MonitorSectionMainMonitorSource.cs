namespace PRIRORA.NetworkTypes.AudioProcessingAssignerArgs
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum MonitorSectionMainMonitorSource
    {
        // Members are added by the parts that name them.
        // The external main monitor source (196's monitor menus).
        Ext,
    }
}
