using System.Diagnostics;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    ///   Base class for all service contexts.
    /// </summary>
    internal abstract class ServiceSessionContext : DisposableObject
    {
        private readonly SeverityTraceSource traceSource;

        /// <summary>
        ///   Initialises the service context instance.
        /// </summary>
        /// <remarks>
        ///   Though this does not throw in this base class, child classes will throw on invalid initialisation.
        /// </remarks>
        /// <param name="sessionContext">The provided session context.</param>
        /// <param name="sessionId">The provided session id.</param>
        /// <param name="subjectsMapper">The provided SubjectsToDomainsMapper instances.</param>
        internal ServiceSessionContext(ISessionContext sessionContext, int sessionId, SubjectsToDomainsMapper subjectsMapper)
        {
            PriroraAssert.Assert(sessionContext != null, "sessionContext != null");
            PriroraAssert.Assert(subjectsMapper != null, "subjectsMapper != null");

            this.traceSource = sessionContext.Trace;
            this.Context = sessionContext;
            this.Id = sessionId;
            this.SubjectsMapper = subjectsMapper;
        }

        /// <summary>
        ///   Gets the trace source to write trace entries to.
        /// </summary>
        /// <value>The trace source instance.</value>
        protected SeverityTraceSource TraceSource => this.traceSource;

        public ISessionContext Context { get; private set; }

        /// <summary>
        ///   Gets the session identifier.
        /// </summary>
        /// <value>The session identifier.</value>
        public int Id { get; private set; }

        /// <summary>
        ///   Gets the instance used to convert subjects to corresponding domains.
        /// </summary>
        /// <value>The instance for converting subject to <see cref="Domain" />.</value>
        private SubjectsToDomainsMapper SubjectsMapper { get; set; }

        /// <summary>
        ///   Subjects associated with this session.
        /// </summary>
        /// <value>Collection of subjects.</value>
        protected SubjectCollection InputSubjects { get; private set; }

        /// <summary>
        ///   Associates subjects with corresponding domains.
        /// </summary>
        /// <value>Instance that maps subjects to domains.</value>
        protected SubjectDomainMap SubjectDomainMap { get; private set; }

        /// <summary>
        ///   Returns true is this instance contains a <see cref="SubjectCollection" />,
        ///   or false otherwise.
        /// </summary>
        internal bool HasSubjects => this.InputSubjects != null;

        /// <summary>
        ///   Gets the corresponding subjects.
        /// </summary>
        internal SubjectCollection MappedSubjects
        {
            get
            {
                lock (this.syncRoot)
                {
                    if (!this.HasSubjects)
                        return null;

                    // With no domain map, the input subjects are cloned; if that yields null, a
                    // single Subject.None stands in so the result is never empty.
                    var subjects = this.SubjectDomainMap == null
                        ? this.InputSubjects?.CloneSubjects() ?? new[] { Subject.None }
                        : this.SubjectDomainMap.Subjects;

                    if (subjects == null)
                    {
                        this.TraceSource.TraceEvent(
                            TraceEventType.Error, 0, "get_MappedSubjects: subjects is null");
                        return SubjectCollection.Empty;
                    }

                    var domainsManager = NetManager.Instance.Domains;
                    // The count is zero when no domain manager is present or no map exists.
                    var domainsCount = domainsManager == null
                        ? (ushort)0
                        : domainsManager.GetDomainsCount(this.SubjectDomainMap);
                    // Only output-style sessions can report all channels as routed.
                    var isAllChannels = AreAllChannelsRouted(this.SubjectDomainMap, this.InputSubjects.IOStyle);

                    var matchedSubjects = new SubjectCollection(subjects, this.InputSubjects.IOStyle,
                        this.InputSubjects.Style, domainsCount, isAllChannels, GroupingMode.MultipleSubjects);
                    return matchedSubjects;
                }
            }
        }

        /// <summary>
        /// True as soon as one mapped domain is fully routed: either any of its sub-domains is, or
        /// it has no sub-domains and is fully routed itself.
        /// </summary>
        private static bool AreAllChannelsRouted(SubjectDomainMap subjectDomainMap, RoutingAssignerArgs.IoStyle ioStyle)
        {
            if (ioStyle != RoutingAssignerArgs.IoStyle.Output)
                return false;

            var subjects = subjectDomainMap?.Subjects;
            if (subjects == null)
                return false;

            foreach (var subject in subjects)
            {
                var domain = subjectDomainMap.GetDomain(subject);
                // Subjects that did not map to a domain are skipped rather than counted as
                // unrouted.
                if (domain == null) continue;

                var subDomains = NetManager.Instance.Domains.GetSubDomains(domain.Address);
                if (SequenceExtensions.HasAny(subDomains, IsFullyRouted)) return true;

                if (subDomains.Length == 0 && IsFullyRouted(domain)) return true;
            }

            return false;
        }

        /// <summary>
        /// A domain that does not sum signals needs zero routed addresses, so it always counts as
        /// fully routed; a summing domain with count 2 needs at least 2 routed addresses.
        /// </summary>
        private static bool IsFullyRouted(Domain domain)
        {
            var summingCount = 0u;
            if (domain is ISumsSignals summingDomain)
                summingCount = summingDomain.SummingCount;

            return (RouteDatabase.Instance.GetRoutedAddresses(domain.Address)?.Length ?? 0) >= summingCount;
        }

        /// <summary>
        ///   Begins the session with the provided subjects.
        /// </summary>
        public virtual bool Begin(SubjectCollection subjects)
        {
            PriroraAssert.Assert(subjects != null, "subjects != null");

            // Every subject is checked before any state changes, so a rejected call leaves the
            // previous subjects and map in place.
            foreach (var subject in subjects)
            {
                if (subject == null)
                {
                    this.TraceSource.TraceEvent(TraceEventType.Error, 0, "Session.Begin: one or more provided subjects is null");
                    return false;
                }
            }

            lock (this.syncRoot)
            {
                this.InputSubjects = subjects;
                // The map is built under the lock together with the subjects, so MappedSubjects
                // never sees a map paired with other subjects.
                this.SubjectDomainMap = this.SubjectsMapper.MapSubjectsToDomains(subjects);
                return true;
            }
        }

        /// <summary>
        ///   Called when the session is to be ended.
        /// </summary>
        public virtual void End()
        {
            lock (this.syncRoot)
            {
                this.InputSubjects = null;
                this.SubjectDomainMap = null;
            }
        }

        /// <summary>
        ///   Dispose fields.
        /// </summary>
        /// <param name="canDisposeManagedResources">True if we're in the dispose call, rather than the finalize call.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            // Dispose takes the same lock as the readers, so MappedSubjects cannot run while the
            // references are being cleared.
            lock (this.syncRoot)
            {
                try
                {
                    this.InputSubjects = null;
                    this.SubjectDomainMap = null;

                    this.Context = null;
                    this.SubjectsMapper = null;
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources);
                }
            }
        }

        /// <summary>
        /// Protected and not readonly: derived types share this lock and could replace it.
        /// </summary>
        protected object syncRoot = new object();
    }
}
