/*
 * Maps a collection of subjects to domains through the session context, pairing each subject that
 * converts to a domain and skipping the rest. A null collection is traced as a warning and yields
 * null. An empty collection is traced as information and yields the shared empty map. Any other
 * collection always yields a new map, even when nothing converted.
 */
using PRIRORA.RoutingEngine.ClientServices.Subjects;

namespace RoutingEngine.ClientServices
{
    using System.Collections.Generic ;
    using System.Diagnostics ;
    using PRIRORA.IONet ;
    using PRIRORA.IONet.Domains ;
    using PRIRORA.NetworkTypes ;
    using PRIRORA.Routing.Remote ;
    using PRIRORA.RoutingEngine ;
    using PRIRORA.RoutingEngine.ClientServices ;
    using PRIRORA.UtilsLib ;

    /// <summary>
    /// Maps each subject of a collection to its domain, skipping subjects without a domain.
    /// </summary>
    internal sealed class ArbitrarySubjectsToDomainsMapper : SubjectsToDomainsMapper
    {
        private readonly ISessionContext context ;

        public ArbitrarySubjectsToDomainsMapper(ISessionContext context)
        {
            PriroraAssert.Assert(context != null , "context is null") ;
            this.context = context ;
        }

        public override SubjectDomainMap MapSubjectsToDomains(SubjectCollection subjectCollection)
        {
            if (subjectCollection == null)
            {
                context.Trace.TraceEvent(TraceEventType.Warning  , default ,
                                          "{0} Provided collection of subjects is invalid" , "ArbitrarySubjectsToDomainsMapper.ValidateSubjects") ;
                return null ;
            }

            if (subjectCollection.Count == 0)
            {
                context.Trace.TraceEvent(TraceEventType.Information  , default ,
                                          "{0} Provided collection of subjects is empty" , "ArbitrarySubjectsToDomainsMapper.ValidateSubjects") ;
                return SubjectDomainMap.Empty ;
            }

            // The loop runs over an array copy of the collection taken at this point, not over the
            // live collection.
            var subjects     = subjectCollection.ToNewArray() ;
            var subjectPairs = new List<KeyValuePair<Subject , Domain>>(subjectCollection.Count) ;

            foreach (var subject in subjects)
            {
                var domain = context.ConvertSubjectToDomain(subject) ;
                if (domain != null)
                {
                    subjectPairs.Add(new KeyValuePair<Subject , Domain>(subject ,
                                                                        domain )) ;
                }
            }

            // This is reached even when no subject converted, so two subjects that both convert to
            // null give a map with no pairs rather than null.
            return new SubjectDomainMap(subjectPairs) ;
        }
    }
}
