namespace PRIRORA.Routing.Remote
{
    /// <summary>
    /// What a <see cref="SubjectCollection"/> stands for.
    /// </summary>
    public enum SubjectStyle
    {
        NotSet,
        Single,
    }
}
