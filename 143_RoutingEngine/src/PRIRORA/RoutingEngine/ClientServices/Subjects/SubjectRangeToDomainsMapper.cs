using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RoutingEngine.ClientServices;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices.Subjects;

namespace PRIRORA.RoutingEngine.ClientServices.Subjects
{
    /// <summary>
    /// Where the client provides a range of subjects to route (either a range of anything implied or a range of <see cref="AddressedSubject"/>s).
    /// </summary>
    public class SubjectRangeToDomainsMapper : SubjectsToDomainsMapper
    {
        private readonly ISessionContext _context;

        #region Methods

        /// <summary>
        /// Creates a new mapper for the given context.
        /// </summary>
        /// <param name="context">Context for this instance.</param>
        public SubjectRangeToDomainsMapper(ISessionContext context)
        {
            UtilsLib.PriroraAssert.Assert(context != null);
            _context = context;
        }

        /// <summary>
        /// As documented by <see cref="SubjectsToDomainsMapper"/>.
        /// </summary>
        public override SubjectDomainMap MapSubjectsToDomains(SubjectCollection subjects)
        {
            if (subjects == null)
            {
                _context.Trace.TraceEvent(TraceEventType.Error, 0, "Null subject collection");
                return null;
            }

            // An empty collection is traced and returns null, not the empty map.
            if (!SequenceExtensions.HasAny<Subject>(subjects))
            {
                _context.Trace.TraceEvent(TraceEventType.Error, 0, "Empty subject collection");
                return null;
            }

            var routingSubjects = new List<RoutingSubject>(subjects.Count);
            var addressedSubjects = new List<AddressedSubject>(subjects.Count);
            // Subjects are split by type; any other subject type is silently dropped.
            foreach (var s in subjects)
            {
                if (s is RoutingSubject r)
                {
                    routingSubjects.Add(r);
                }
                else if (s is AddressedSubject a)
                {
                    addressedSubjects.Add(a);
                }
                // There should be no other possibilities
            }

            // Routing subjects take priority: when any are present, addressed subjects in the same
            // collection are ignored.
            if (routingSubjects.Count != 0)
            {
                if (!routingSubjects.ValidateImpliedRange(_context.Trace, "SubjectRangeValidator"))
                {
                    return null;
                }

                var result = new Dictionary<Subject, IONet.Domains.Domain>();
                {
                    // This enumerator is "implied," so 1 to 2 is a contiguous list (there are no 2 values only between 1 & 2).
                    // We need to convert the implied range to a list before we extract the domain of each subject in the subjects range.

                    foreach (var subject in RoutingSubjectRangeHelpers.BuildContiguousRangeOfSubjects(SequenceExtensions.FirstNonDefaultOrThrow<RoutingSubject>(routingSubjects),
                                                                           SequenceExtensions.LastItem<RoutingSubject>(routingSubjects)))
                    {
                        var d = _context.ConvertSubjectToDomain(subject);
                        // Subjects with no known domain are left out of the map altogether.
                        if (d == null)
                        { continue; }
                        // Subjects with IO style Off stay in the map with a null domain, so the
                        // caller can see they were covered.
                        result[subject] = subject.IOStyle == NetworkTypes.RoutingAssignerArgs.IoStyle.Off ? null : d;
                    }
                }
                return new SubjectDomainMap(result);
            }

            if (addressedSubjects.Count != 0)
            {
                var addresses = addressedSubjects.ExtractAddresses(_context.Trace, "SubjectRangeValidator");
                if (addresses == null)
                {
                    return null;
                }


                // Only the extracted address values are validated; the map keys stay the original
                // addressed subjects.
                if (!addresses.Values.ValidateRange(_context.Trace, "SubjectRangeValidator"))
                {
                    return null;
                }

                // At this point we know we have a valid range of addresses.

                var result = new Dictionary<Subject, IONet.Domains.Domain>(addresses.Count);
                foreach (var pair in addresses)
                {
                    // A null domain from conversion is kept here, unlike the routing path, which
                    // skips such subjects.
                    result[pair.Key] = _context.ConvertSubjectToDomain(pair.Key);
                }
                return new SubjectDomainMap(result);
            }

            // Reached only when no subject was a routing or addressed subject.
            _context.Trace.TraceEvent(TraceEventType.Error, 0, "Unsupported subject type");
            return null;
        }

        #endregion
    }
}
