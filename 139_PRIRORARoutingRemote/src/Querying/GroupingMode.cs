namespace PRIRORA.Routing.Remote.Querying
{
    /// <summary>
    /// How the subjects of a <see cref="SubjectCollection"/> are grouped.
    /// </summary>
    public enum GroupingMode
    {
        Logical,
    }
}
