namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum IoStyle
    {
        None,
        Source,
        Destination,
        Input,
        Output,
        System,
    }
}
