namespace PRIRORA.Routing.Remote
{
    /// <summary>
    /// Holds the subjects that routes are made to or from, and whether they are routed.
    /// </summary>
    public interface IProvidesSubjects
    {
        SubjectCollection SubjectCollection { get; }

        bool SubjectsAreRouted { get; }
    }
}
