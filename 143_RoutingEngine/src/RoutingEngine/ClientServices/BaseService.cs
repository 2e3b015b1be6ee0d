/*
 * Keeps at most one live session per integer session ID, plus the subject collection each ID was
 * started with, so that a session can later be rebuilt from the same subjects. Start, stop and
 * restart all run under one lock. Each ends any current session for the ID before creating,
 * registering and beginning a new one from the stored subjects. Derived classes supply session
 * creation and message sending, and can hook in when a session is created, has begun, or is about
 * to end. Exceptions inside these operations are traced and reported as a false result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary> Base class of services that keep one session per session ID. </summary>
    internal abstract class BaseService<TSession , TCallback> : ServiceWithCallback<TCallback> ,
                                                                         IMultipleSessionService ,
                                                                         PRIRORA.NetworkUtils.Platform.IKeepAlive ,
                                                                         ISessionContext
        where TSession : BaseSession where TCallback : class
    {
        public const PRIRORA.IONet.Layers Layer = PRIRORA.IONet.Layers.Two ;

        private readonly object syncRoot = new object() ;
        private readonly SeverityTraceSource traceSource ;

        /// <summary>
        /// Holds only sessions that are currently registered. Entries are added before Begin and
        /// removed when Begin fails or the session is ended.
        /// </summary>
        private readonly Dictionary<int , TSession> currentSessions = new Dictionary<int , TSession>() ;

        /// <summary>
        /// Subjects stay here after a session ends or fails to begin, until StopSession removes
        /// them. This is what lets RestartSession rebuild a session for the ID.
        /// </summary>
        private readonly Dictionary<int , SubjectCollection> subjects = new Dictionary<int , SubjectCollection>() ;


        protected BaseService(
            string name ,
            SeverityTraceSource traceSource) : base(name , traceSource)
        {
            this.traceSource = traceSource ;
        }


        public SeverityTraceSource Trace => traceSource ;


        public Router RoutingContext => Router.Instance ;


        public PRIRORA.IONet.Domains.Domain ConvertSubjectToDomain(
            Subject subject) =>
            RoutingSubjectToDomainConverter.Instance.ConvertSubjectToDomain(subject) ;


        private Dictionary<int , TSession> CurrentSessions => currentSessions ;


        private Dictionary<int , SubjectCollection> Subjects => subjects ;


        protected bool TryGetSession(
            int sessionId ,
            out TSession session)
        {
            lock (syncRoot)
            {
                // Only the dictionary lookup is locked. An ID that is absent returns false with no
                // trace, while a null entry is traced and reported to the client outside the lock.
                if (!CurrentSessions.TryGetValue(sessionId , out session)) return false ;
            }
            if (session != null) return true ;
            Trace.TraceEvent(
                             TraceEventType.Error ,
                             default ,
                             "Service has no current session.") ;
            SendMessage(new ErrorMsgEventArgs ("Service has no current session." , MsgAssignerArgs.StatusMessageDuration.Short)) ;
            return false ;
        }


        /// <summary>
        /// Returns true only if a session for the ID ends up registered. A missing-subjects
        /// exception from InitNewSession, or any other exception, is traced and gives false.
        /// </summary>
        public bool StartSession(
            SubjectCollection subjects ,
            int sessionId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"Service.StartSession") ;
                lock (syncRoot)
                {
                    // Any existing session for this ID is ended and disposed first, so starting
                    // twice with the same ID replaces the session rather than leaking the old one.
                    EndSession(sessionId) ;

                    // The subjects are stored before initialisation because InitNewSession reads
                    // them back from this dictionary by ID.
                    Subjects[sessionId] = subjects ;
                    
                    InitNewSession(sessionId);

                    // InitNewSession drops the session when Begin fails, so only a begun session
                    // counts as started.
                    return CurrentSessions.ContainsKey(sessionId) ;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error , default , $"{nameof(StartSession)}: Encountered exception: {ex}") ;
            }
            finally
            {
                ThreadManager.ClearDebugName() ;
            }

            return false ;
        }


        public void StopSession(int sessionId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"Service.StopSession") ;
                lock (syncRoot)
                {
                    EndSession(sessionId) ;

                    // The session is ended whether or not subjects were stored for the ID. A
                    // missing entry is only traced at verbose level and is not treated as an
                    // error.
                    if (!Subjects.Remove(sessionId))
                        Trace.TraceEvent(TraceEventType.Verbose , default ,
                                 $"{nameof(StopSession)}: could not remove subject for ID {sessionId} as it does not exist.") ;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error , default , $"{nameof(StopSession)}: Encountered exception: {ex}") ;
            }
            finally
            {
                ThreadManager.ClearDebugName() ;
            }
        }


        public bool RestartSession(int sessionId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"Service.RestartSession") ;
                lock (syncRoot)
                {
                    // Only an ID that was started and not yet stopped can be restarted. An ID
                    // whose session failed to begin still qualifies, because its subjects remain
                    // stored.
                    if (!Subjects.ContainsKey(sessionId)) return false ;

                    EndSession(sessionId) ;
                    
                    InitNewSession(sessionId);

                    return CurrentSessions.ContainsKey(sessionId) ;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error , default , $"{nameof(RestartSession)}: Encountered exception: {ex}") ;
            }
            finally
            {
                ThreadManager.ClearDebugName() ;
            }

            return false ;
        }


        private void InitNewSession(int sessionId)
        {
            // A stored null collection is treated the same as a missing one. The exception thrown
            // here is caught and traced by the public caller.
            if (!Subjects.TryGetValue(sessionId , out var subjects) ||
                subjects == null)
                throw new InvalidOperationException("New session can not be initialised because no subjects are specified") ;

            // The session is registered and OnSessionCreated runs before Begin; a failed Begin
            // removes and disposes the session without OnSessionBegun.
            var session = CreateSession(subjects.Style , sessionId) ;
            CurrentSessions[sessionId] = session ;

            OnSessionCreated(session) ;
            if (!session.Begin(subjects))
            {
                Trace.TraceEvent(TraceEventType.Error , default , $"{nameof(InitNewSession)} failed: session failed to begin") ;
                CurrentSessions.Remove(sessionId) ;
                session.Dispose() ;
                return ;
            }


            OnSessionBegun(session) ;
        }


        private void EndAllSessions()
        {
            // The keys are copied first because EndSession removes entries from the dictionary
            // being enumerated.
            foreach (var id in CurrentSessions.Keys.ToNewArray())
                EndSession(id) ;
        }


        /// <summary>
        /// Does nothing for an unknown ID. Callers hold the lock, except when it runs during
        /// disposal.
        /// </summary>
        private void EndSession(
            int sessionId)
        {
            if (!CurrentSessions.TryGetValue(sessionId , out TSession session)) return ;
            // The hook runs while the session is still registered and before End, so overrides see
            // the session fully intact.
            OnSessionEnding(session) ;
            CurrentSessions.Remove(sessionId) ;
            session.End() ;
            session.Dispose() ;
        }


        protected virtual void OnSessionCreated(TSession session)
        {
        }


        protected virtual void OnSessionBegun(TSession session)
        {
        }


        protected virtual void OnSessionEnding(TSession session)
        {
        }


        public abstract void SendMessage(MsgEventArgs message) ;

        protected abstract TSession CreateSession(SubjectStyle context , int id) ;


        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // All sessions are ended only for an explicit dispose. The base class is
                    // disposed in the finally block even if ending a session throws.
                    EndAllSessions() ;
                }
            }
            finally
            {
                base.Dispose(disposing) ;
            }
        }
    }
}
