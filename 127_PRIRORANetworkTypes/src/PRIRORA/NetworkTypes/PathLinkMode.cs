namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PathLinkMode
    {
        // Members are added by the parts that name them.
        // Named by the graphics assigner (092).
        Disabled,
        BusFeedCopy,
        LayerMetadata,
        SourcePath,
        // The strip switch combiner (196): select links the selected path.
        Select,
        // The overview screen (132): no link (the mode's starting value) and the mode in which selecting a strip links
        // its path (it sends the strip's select on, as 196 does in Select).
        Unlinked = Disabled,
        Link = Select,
    }
}
