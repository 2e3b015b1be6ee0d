/*
 * Maps subjects to domains through the session context and keeps only the subjects that resolve to
 * a domain. It returns null, not an empty map, when none of them resolve.
 */
using PRIRORA.IONet ;
using PRIRORA.IONet.Domains ;
using PRIRORA.NetworkTypes ;
using PRIRORA.Routing.Remote ;
using PRIRORA.RoutingEngine ;
using PRIRORA.RoutingEngine.ClientServices ;
using PRIRORA.UtilsLib ;
using System.Collections.Generic ;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    /// <summary>
    /// Maps subjects to domains, returning null when no subject has a domain.
    /// </summary>
    public sealed class AutoRoutingSubjectsToDomainsMapper : SubjectsToDomainsMapper
    {
        private readonly ISessionContext clientContext ;

        public AutoRoutingSubjectsToDomainsMapper(ISessionContext context)
        {
            clientContext = context ;
        }

        public override  SubjectDomainMap MapSubjectsToDomains(SubjectCollection subjects)
        {
            var subjectDomainPairs = new Dictionary<Subject, Domain>() ;

            foreach (var subject in subjects)
            {
                var domain = clientContext.ConvertSubjectToDomain(subject) ;
                if (domain != null)
                {
                    // The pairs are keyed by subject, so a subject that appears twice in the
                    // collection ends up as one entry holding its last converted domain.
                    subjectDomainPairs[subject] = domain ;
                }
            }

            // Null tells the caller that nothing resolved: for example, three subjects that all
            // convert to null give null here.
            return subjectDomainPairs.Count > 0 ?
                new SubjectDomainMap(subjectDomainPairs) :
                null ;
        }
    }
}
