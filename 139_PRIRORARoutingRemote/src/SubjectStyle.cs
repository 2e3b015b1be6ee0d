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
        // A subject that stands for a whole domain (196's event destinations).
        SubjectIsDomain,
    }
}
