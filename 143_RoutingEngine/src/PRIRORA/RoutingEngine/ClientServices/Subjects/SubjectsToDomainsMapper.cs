/*
 * Abstract base whose implementations turn a SubjectCollection into a SubjectDomainMap.
 */
using PRIRORA.Routing.Remote;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    public abstract class SubjectsToDomainsMapper
    {
        public abstract SubjectDomainMap MapSubjectsToDomains(SubjectCollection subjects);
    }
}
