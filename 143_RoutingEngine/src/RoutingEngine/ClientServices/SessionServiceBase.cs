using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    ///   Base class for all services
    /// </summary>
    /// <typeparam name="TSessionContext">The session context type.</typeparam>
    /// <typeparam name="TCallback">The callback contract type.</typeparam>
    internal abstract class SessionServiceBase<TSessionContext, TCallback> : ServiceWithCallback<TCallback>, ISessionContext
        where TSessionContext : ServiceSessionContext
        where TCallback : class
    {
        /// <summary>
        ///   Helps to avoid potential deadlock when the lock protecting session data is acquired as well as the callback channel lock.
        /// </summary>
        /// <remarks>
        ///   There is a lock hierarchy: any call or publish to delegate must be made with lock
        ///   having a lower (i.e. numerically greater) level.
        /// </remarks>
        public const Layers SessionLockLevel = Layers.Level_2;

        /// <summary>
        ///   Trace source field that can be updated after initialization
        /// </summary>
        private readonly SeverityTraceSource traceSource;

        protected SessionServiceBase(string serviceName, SeverityTraceSource traceSource)
            : base(serviceName, traceSource)
        {
            this.traceSource = traceSource;
        }

        /// <summary>
        ///   The service trace source instance.
        /// </summary>
        public SeverityTraceSource Trace => this.traceSource;

        /// <summary>
        ///   The routing context instance.
        /// </summary>
        public Router RoutingContext => Router.Instance;

        /// <summary>
        ///   Converts <paramref name="subject" /> to a corresponding domain.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <returns>The domain or null.</returns>
        public Domain ConvertSubjectToDomain(Subject subject)
        {
            return RoutingSubjectToDomainConverter.Instance.ConvertSubjectToDomain(subject);
        }

        /// <summary>
        ///   Starts a session for the provided subjects, replacing any existing session with the same id.
        /// </summary>
        /// <param name="subjects">The subject collection</param>
        /// <param name="sessionId">The session id</param>
        /// <returns>true if the session has begun</returns>
        public bool StartSession(SubjectCollection subjects, int sessionId)
        {
            lock (this.sessionLock)
            {
                // Ending the old context first means a reused id never leaves a previous context
                // live and unreachable once the map entry is overwritten.
                this.DisposeSession(sessionId);

                // The subjects must be stored before InitNewSession, which reads them back by id
                // and throws if none are found.
                this.Subjects[sessionId] = subjects;
                return this.InitNewSession(sessionId);
            }
        }

        /// <summary>
        ///   Finishes a session based on the provided session id.
        /// </summary>
        /// <param name="sessionId">The session id</param>
        public void StopSession(int sessionId)
        {
            lock (this.sessionLock)
            {
                // The context is ended and disposed before its subjects are dropped, so
                // RestartSession can never find subjects for an id whose old context is still
                // open.
                DisposeSession(sessionId);

                // A missing entry is expected when stopping an id that was never started, so it is
                // traced at Verbose level rather than treated as an error.
                if (!this.Subjects.Remove(sessionId))
                    this.Trace.TraceEvent(
                        TraceEventType.Verbose, 0, "{0}: could not remove subject for ID {1} as it does not exist.", "StopSession", sessionId);
            }
        }

        /// <summary>
        ///   Re-initialise routing service session.
        /// </summary>
        /// <param name="sessionId">The session id</param>
        /// <returns>true if session is started and completed</returns>
        public bool RestartSession(int sessionId)
        {
            lock (this.sessionLock)
            {
                // cannot retrieve subject collection for this id.
                if (!this.Subjects.ContainsKey(sessionId))
                    return false;

                this.DisposeSession(sessionId);
                return this.InitNewSession(sessionId);
            }
        }

        /// <summary>
        ///   Sends the provided message to the local UI over the service callback channel.
        /// </summary>
        /// <remarks>
        ///   As callbacks currently use the dispatcher thread, deadlock can occur if a publish is
        ///   made whilst a service lock is held. This probably wants fixing by introducing a layer
        ///   of delegation into the callback channel.
        /// </remarks>
        /// <param name="message">The message</param>
        public abstract void SendMessage(MsgEventArgs message);

        /// <summary>
        ///   Begins a new session.
        /// </summary>
        /// <param name="sessionId">The session identifier</param>
        /// <returns>false when the session failed to begin</returns>
        private bool InitNewSession(int sessionId)
        {
            if (!this.Subjects.TryGetValue(sessionId, out SubjectCollection subjects) || subjects == null)
                throw new InvalidOperationException("New session can not be initialised because no subjects are specified");

            var sessionContext = this.CreateSessionContext(subjects.Style, sessionId);
            // The context is registered before Begin and before the derived-type hook runs, so a
            // failed Begin still leaves it in the map, to be ended and disposed by a later stop,
            // restart or service dispose.
            this.CurrentSessions[sessionId] = sessionContext;

            this.OnSessionContextCreated(sessionContext);

            if (!sessionContext.Begin(subjects))
            {
                this.Trace.TraceEvent(TraceEventType.Error, 0, "InitNewSession failed: session failed to begin");
                return false;
            }

            this.OnSessionBegun(sessionContext);
            return true;
        }

        /// <summary>
        ///   Clears all current sessions.
        /// </summary>
        private void ClearSessions()
        {
            // The keys are passed through this helper first because DisposeSession removes entries
            // from the same dictionary during the loop.
            var sessionIds = SequenceExtensions.ToNewArray(this.CurrentSessions.Keys);
            foreach (var sessionId in sessionIds)
                this.DisposeSession(sessionId);
        }

        /// <summary>
        ///   Disposes resources associated with the current session based on the provided session
        ///   id and removes this id from the list of active sessions.
        /// </summary>
        /// <param name="sessionId">The session id</param>
        private void DisposeSession(int sessionId)
        {
            if (!this.CurrentSessions.TryGetValue(sessionId, out var sessionContext)) return;

            // The hook runs while the context is still registered and not yet ended, so derived
            // types can still use its state.
            this.OnSessionContextRemoving(sessionContext);
            this.CurrentSessions.Remove(sessionId);

            // End clears the subjects before Dispose releases the context and mapper references.
            sessionContext.End();
            sessionContext.Dispose();
        }

        /// <summary>
        ///   Attempts to retrieve a session context object corresponding to the provided session id
        /// </summary>
        /// <param name="sessionId">The session id</param>
        /// <param name="sessionContext">The out parameter to contain the session context, if present.</param>
        /// <returns>
        ///   true if a non-null session context exists for the session id; otherwise false.
        /// </returns>
        protected bool TryGetSessionContext(int sessionId, out TSessionContext sessionContext)
        {
            lock (this.sessionLock)
            {
                if (!this.CurrentSessions.TryGetValue(sessionId, out sessionContext)) return false;
            }

            // An id mapped to a null context counts as no session, and the client is told so; an
            // id that is absent returns false without any message.
            if (sessionContext != null) return true;

            this.Trace.TraceEvent(TraceEventType.Error, 0, "Service has no current session.");
            this.SendMessage(new ErrorMsgEventArgs("Service has no current session.", MsgAssignerArgs.StatusMessageDuration.Short));
            return false;
        }

        /// <summary>
        ///   Makes a new session context for with the provided style and id.
        /// </summary>
        /// <param name="style">The subject's style.</param>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The new session context</returns>
        protected abstract TSessionContext CreateSessionContext(SubjectStyle style, int sessionId);

        /// <summary>
        ///   Called when a new session context is instantiated and after it has been
        ///   registered with the service. May be overridden in derived types, if necessary.
        /// </summary>
        /// <param name="sessionContext">The session context.</param>
        protected virtual void OnSessionContextCreated(TSessionContext sessionContext) { }

        /// <summary>
        ///   Called after a new session has successfully begun. May be overridden in derived types, if necessary.
        /// </summary>
        /// <param name="sessionContext">The session context.</param>
        protected virtual void OnSessionBegun(TSessionContext sessionContext) { }

        /// <summary>
        ///   Called before a session context is removed from the service, ended and disposed.
        ///   May be overridden in derived types, if necessary.
        /// </summary>
        /// <param name="sessionContext">The session context.</param>
        protected virtual void OnSessionContextRemoving(TSessionContext sessionContext) { }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Sessions are only cleared on an explicit Dispose; base disposal still runs from
                // the finally block even if clearing throws.
                if (!canDisposeManagedResources) return;

                this.ClearSessions();
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// Guards both dictionaries; the SessionLockLevel rules above apply to any publish made
        /// while it is held.
        /// </summary>
        private readonly object sessionLock = new object();

        /// <summary>
        ///   Gets the mapping from session ids to service context instances.
        /// </summary>
        private Dictionary<int, TSessionContext> CurrentSessions => this.currentSessions;

        /// <summary>
        ///   Gets the mapping from session ids to the list of subjects that correspond to the service context.
        /// </summary>
        private Dictionary<int, SubjectCollection> Subjects => this.subjects;

        private readonly Dictionary<int, TSessionContext> currentSessions =
            new Dictionary<int, TSessionContext>();

        private readonly Dictionary<int, SubjectCollection> subjects =
            new Dictionary<int, SubjectCollection>();
    }
}
