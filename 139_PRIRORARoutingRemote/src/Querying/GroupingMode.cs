namespace PRIRORA.Routing.Remote.Querying
{
    /// <summary>
    /// How the subjects of a <see cref="SubjectCollection"/> are grouped.
    /// </summary>
    public enum GroupingMode
    {
        Logical,
        // Asked for by the routing view models (140).
        Linear,
        Explicit,
        CommonPathPrefix,
        // Asked for by the routing view models of 196: subjects grouped by type (the default), or each
        // subject on its own.
        ByType,
        BySubjectId,
        // All the connected routes of the subjects in one response (196's event destinations).
        ConnectedGroupingMode,
        // How the routing engine's routing query (143) arranges the routables: the domains as
        // they are, or the local domain and one group per top-level tag.
        None,
        OneLevel,
        // The grouping of the subjects the manual routing session (143) finds affinity routes
        // for.
        GlobalCheckTransferPriority,
    }
}
