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
        // The styles the routing engine's client services (143) map subjects by: a contiguous
        // range of subjects, and an arbitrary set of addressed subjects.
        Range,
        AddressRange,
        // Subjects answered one by one: the query services (143) report each subject's results
        // in its own entry, and query each subject's domain on its own.
        Function,
        Multiple,
    }
}
