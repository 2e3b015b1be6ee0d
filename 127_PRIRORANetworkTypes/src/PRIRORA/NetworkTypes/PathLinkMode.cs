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
        // The channel view's side bar (031), numbered clear of the values above: the path link button's quick link
        // (Auto) and fast setup (Manual) modes, the path copy button's select-and-link and fast setup modes, and the
        // copy panel's select-and-copy and fast setup copy modes.
        Auto = 100,
        Manual = 101,
        SelectAndLink = 102,
        FastSetup = 103,
        SelectAndCopy = 104,
        FastSetupCopy = 105,
    }
}
