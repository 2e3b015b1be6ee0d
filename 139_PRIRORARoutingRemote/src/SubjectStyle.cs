namespace PRIRORA.Routing.Remote
{
    /// <summary>
    /// What a <see cref="SubjectCollection"/> stands for.
    /// </summary>
    public enum SubjectStyle
    {
        NotSet,
        Single,
        // Subjects named in full (the XY routing grid, 140).
        FullName,
    }
}
