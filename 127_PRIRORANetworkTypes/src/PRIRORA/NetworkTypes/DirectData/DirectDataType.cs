namespace PRIRORA.NetworkTypes.DirectData
{
    /// <summary>
    /// The kind of data an assigner service hands straight to a client (AssignerClient's callback handler keeps one
    /// handler per kind). Declared here because part 006 names it; members are added by the parts that name them.
    /// </summary>
    public enum DirectDataType
    {
    }
}
