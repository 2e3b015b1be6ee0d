/*
 * Maps a subject collection to domains by resolving only its first subject through the session
 * context, returning a SubjectDomainMap with one entry. Each failure is traced and returns null,
 * while an empty collection yields the shared empty map, so callers can tell a rejected input from
 * one with nothing to map.
 */
using RoutingEngine.ClientServices;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices.Subjects;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    public sealed class SingleSubjectToDomainsMapper : SubjectsToDomainsMapper
    {
        /// <summary>
        /// Supplies the trace source for every message and the subject-to-domain conversion; set
        /// once in the constructor.
        /// </summary>
        private readonly ISessionContext _context;

        public SingleSubjectToDomainsMapper(ISessionContext context)
        {
            UtilsLib.PriroraAssert.Assert(context != null);
            _context = context;
        }

        public override SubjectDomainMap MapSubjectsToDomains(SubjectCollection subjectCollection)
        {
            if (subjectCollection == null)
            {
                _context.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning,
                                          0,
                                          "{0} Provided collection of subjects is invalid",
                                          "SingleSubjectValidator.ValidateSubjects");
                return null;
            }
            // An empty collection is not an error here: it returns the shared
            // SubjectDomainMap.Empty rather than null.
            if (subjectCollection.Count == 0)
            {
                _context.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                                          0,
                                          "{0} Provided collection of subjects is empty",
                                          "SingleSubjectValidator.ValidateSubjects");
                return SubjectDomainMap.Empty;
            }

            // Copies the collection to an array and keeps only index 0, so a collection of three
            // subjects maps just the first and the other two are ignored.
            var subjects = SequenceExtensions.ToNewArray<Subject>(subjectCollection)[0];

            // A subject whose I/O style is Off is rejected before any conversion is tried,
            // returning null instead of a map.
            if (subjects is null || subjects.IOStyle.Equals(NetworkTypes.RoutingAssignerArgs.IoStyle.Off))
            {
                _context.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                                          0,
                                          "{0} First provided subject \"{1}\" is invalid",
                                          "SingleSubjectValidator.ValidateSubjects",
                                          subjects?.ToString() ?? "null");
                return null;
            }

            var domain = _context.ConvertSubjectToDomain(subjects);
            if (domain is null)
            {
                _context.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                                          0,
                                          "{0} Provided subject \"{1}\" has no known domain",
                                          "SingleSubjectValidator.ValidateSubjects",
                                          subjects);
                return null;
            }

            return new SubjectDomainMap(new System.Collections.Generic.Dictionary<Subject, IONet.Domains.Domain> { { subjects, domain } });
        }
    }
}
