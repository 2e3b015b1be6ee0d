/*
 * Base for a session that holds the subjects it was begun with, together with the
 * subject-to-domain map produced from them by the injected mapper. Begin checks the subjects and
 * then stores both values under the session lock. End and Dispose clear them, and Dispose also
 * drops the context and mapper. MappedSubjects rebuilds a subject collection from the current map,
 * or from the input when no map was produced.
 */
using System.Diagnostics;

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
    /// <summary> Base class of a client session holding the subjects it works on. </summary>
    internal abstract class BaseSession : DisposableObject
    {
        protected readonly object syncRoot = new object() ;
        
        private readonly SeverityTraceSource traceSource ;

        public ISessionContext Context { get; private set ; }

        public int Id { get; private set ; }

        /// <summary>
        /// A mapper may return null, for example when no subject resolves, so SubjectDomainMap can
        /// be null even after a successful Begin.
        /// </summary>
        private SubjectsToDomainsMapper SubjectsMapper { get; set ; }

        protected SeverityTraceSource TraceSource => traceSource ;


        internal BaseSession(
            ISessionContext context ,
            int id ,
            SubjectsToDomainsMapper subjectsMapper)
        {
            PriroraAssert.Assert(context != null , "sessionContext != null") ;
            PriroraAssert.Assert(subjectsMapper != null , "subjectsMapper != null") ;
            
            traceSource = context.Trace ;
            Context = context ;
            Id      = id ;
            SubjectsMapper = subjectsMapper ;
        }

        protected SubjectCollection InputSubjects { get ; private set ; }

        protected SubjectDomainMap SubjectDomainMap { get ; private set ; }

        /// <summary>
        /// Reads the property without taking the lock. It becomes false again after End or Dispose.
        /// </summary>
        internal bool HasSubjects => InputSubjects != null ;

        internal SubjectCollection MappedSubjects
        {
            get
            {
                lock (syncRoot)
                {
                    if (!HasSubjects) return null ;

                    var subjectDomainMap = SubjectDomainMap ;
                    // Mapped subjects are preferred. When the mapper produced no map, a copy of
                    // the input subjects is used instead.
                    var subjects = subjectDomainMap != null ? subjectDomainMap.Subjects : InputSubjects?.ToNewArray() ?? new[] {Subject.None} ;
                    if (subjects == null)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error , default , $"get_{nameof(MappedSubjects)}: subjects is null") ;
                        return SubjectCollection.Empty ;
                    }

                    // The depth falls back to 0 when the network manager has no domain collection.
                    ushort depth = PRIRORA.IONet.NetManager.Instance.Domains?.
                                         GetDomainsCount(subjectDomainMap) ??
                                   0 ;
                    // Returns false when the map is null or the IO style is not Output, because
                    // the extension method checks for both.
                    bool requiresLocalHostAlias = subjectDomainMap.RequiresLocalHostAlias(InputSubjects.IOStyle) ;

                    // The new collection keeps the IO style and style of the input subjects but
                    // always uses GroupingMode.None, whatever grouping the input had.
                    return new SubjectCollection(subjects ,
                        InputSubjects.IOStyle ,
                        InputSubjects.Style ,
                        depth ,
                        requiresLocalHostAlias ,
                        GroupingMode.None) ;
                }
            }
        }

        public virtual bool Begin(SubjectCollection subjects)
        {
            PriroraAssert.Assert(subjects != null , nameof(subjects) + " != null") ;

            // The null check runs before the lock is taken, so a rejected call leaves any earlier
            // subjects and map untouched.
            foreach (var subject in subjects)
                if (subject == null)
                {
                    TraceSource.TraceEvent(TraceEventType.Error , default , $"Session.{nameof(Begin)}: one or more provided subjects is null") ;
                    return false ;
                }


            lock (syncRoot)
            {
                InputSubjects    = subjects ;
                // Mapping happens under the lock, so MappedSubjects never sees new subjects paired
                // with the previous map.
                SubjectDomainMap = SubjectsMapper.MapSubjectsToDomains(subjects) ;

                return true ;
            }
        }

        public virtual void End()
        {
            lock (syncRoot)
            {
                // Clearing the subjects makes HasSubjects false and MappedSubjects return null.
                InputSubjects    = null ;
                SubjectDomainMap = null ;
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            lock (syncRoot)
            {
                try
                {
                    InputSubjects    = null ;
                    SubjectDomainMap = null ;
                    // After disposal, Context and the mapper are null, so a later Begin would fail
                    // when it calls the mapper.
                    Context          = null ;
                    SubjectsMapper   = null ;
                }
                finally
                {
                    base.Dispose(canDisposeManagedResources) ;
                }
            }
        }
    }
}
