using System;
using System.Collections.Generic;

using PRIRORA.IONet.Domains;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    ///   An implementation of <see cref="SubjectsToDomainsMapper" /> that converts
    ///   <see cref="Subject" /> to corresponding <see cref="Domain" /> base on provided <see cref="ISessionContext" />
    /// </summary>
    internal sealed class ArbitrarySubjectsToDomainsMapper : SubjectsToDomainsMapper
    {
        /// <summary>
        ///   Initialises the ArbitrarySubjectsToDomainsMapper instance.
        /// </summary>
        /// <param name="context"> Context provides an access to the router instance. </param>
        public ArbitrarySubjectsToDomainsMapper(ISessionContext context)
        {
            PriroraAssert.Assert(context != null, "context is null");
            this.context = context;
        }

        /// <summary>
        ///   Maps <paramref name="subjectCollection" /> to corresponding <see cref="Domain" />.
        /// </summary>
        /// <param name="subjectCollection">The subject collection.</param>
        /// <returns>
        ///   The subject to corresponding domain map or empty if subject cannot be associated with any <see cref="Domain" />.
        /// </returns>
        public override SubjectDomainMap MapSubjectsToDomains(SubjectCollection subjectCollection)
        {
            // Provided collection of subjects must be valid.
            if (subjectCollection == null)
            {
                // A null collection gives a null map, unlike an empty one, which gives
                // SubjectDomainMap.Empty.
                this.context.Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Warning, 0,
                    "{0} Provided collection of subjects is invalid",
                    "ArbitrarySubjectsToDomainsMapper.ValidateSubjects");
                return null;
            }

            if (subjectCollection.Count == 0)
            {
                this.context.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "{0} Provided collection of subjects is empty",
                    "ArbitrarySubjectsToDomainsMapper.ValidateSubjects");
                return SubjectDomainMap.Empty;
            }

            // The subjects are cloned, so the map does not share instances with the caller's
            // collection.
            var subjects = subjectCollection.CloneSubjects();
            var subjectDomainPairs = new List<KeyValuePair<Subject, Domain>>(subjectCollection.Count);

            foreach (var subject in subjects)
            {
                var domain = this.context.ConvertSubjectToDomain(subject);
                // Subjects with no matching domain are left out, so the map can hold fewer pairs
                // than there were subjects.
                if (domain != null)
                    subjectDomainPairs.Add(new KeyValuePair<Subject, Domain>(subject, domain));
            }
            return new SubjectDomainMap(subjectDomainPairs);
        }

        private readonly ISessionContext context;
    }
}
