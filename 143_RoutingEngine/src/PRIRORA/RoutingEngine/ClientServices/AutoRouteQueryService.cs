/*
 * Runs a per-session WCF service that keeps one subject collection and at most one current
 * AutoRouteQuerySession, and reports that session's auto-route results to the client callback.
 * StartSession stores new subjects and opens a fresh session, RestartSession reopens one from the
 * stored subjects, and StopSession closes the session and clears the subjects. Each new session
 * has its DomainsDiscovered and DomainsLost events forwarded to the callback. Once Begin succeeds,
 * an initial query runs on a thread-pool task and announces its results. The public entry points
 * catch every exception, trace it, and return false or null instead of throwing.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.Domains;
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;
using System.ComponentModel.Composition;
using PRIRORA.RemotingFramework;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Severity;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices
{
	/// <summary>
	/// Service that calculates all AutoRoutes for a set of source <see cref="Subject">Subjects</see>. The <see cref="SubjectAndAutoRoutes">Auto-Route results</see>
	/// are reported asynchronously to the registered <see cref="IAutoRouteQueryServiceCallback">callback</see>.
	/// </summary>
	[ServiceBehavior(
		InstanceContextMode = InstanceContextMode.PerSession,
		ConcurrencyMode = ConcurrencyMode.Single)]
	internal sealed class AutoRouteQueryService : ServiceWithCallback<IAutoRouteQueryServiceCallback>, IAutoRouteQueryService, ISessionContext
	{
		// Expose the public service interface to MEF.
		[Export(typeof(IDescribesService))]
		private class ServiceDescription : ServiceDescriptor<AutoRouteQueryService, IAutoRouteQueryService>
		{
		}

		/// <summary>
		/// Serialises StartSession, StopSession and RestartSession over CurrentSession and
		/// Subjects, so one call cannot swap the session while another is closing it.
		/// </summary>
		private readonly object _syncLock = new object();

		/// <summary>
		/// Static, so every session instance of this service writes to the same trace source.
		/// </summary>
		private static readonly SeverityTraceSource _trace = new SeverityTraceSource("AutoRouteQueryService");

		public SeverityTraceSource Trace { get { return _trace; } }

		public AutoRouteQueryService()
			: base("AutoRouteQueryService", _trace)
		{
		}

		private global::RoutingEngine.ClientServices.AutoRouteQuerySession CreateSession()
		{
			return new global::RoutingEngine.ClientServices.AutoRouteQuerySession(this);
		}

		/// <summary>
		/// Converts <paramref name="subject"/> to a <see cref="Domain"/>, if possible.
		/// </summary>
		public Domain ConvertSubjectToDomain(Subject subject)
		{
			// Delegates to the shared converter instance, and returns whatever it yields for the
			// subject.
			return global::RoutingEngine.ClientServices.RoutingSubjectToDomainConverter.Instance.ConvertSubjectToDomain(subject);
		}

		/// <summary>
		/// Gets the subject name, or null.
		/// </summary>
		string IAutoRouteQueryService.GetSubjectName(Subject subject)
		{
			try
			{
				// The thread's debug name lasts only for this call and is cleared in the finally
				// block on every path.
				ThreadManager.AddAndSetDebugName("AutoRouteQueryService.GetSubjectName");
				// A subject that converts to no domain gives a null name rather than an exception.
				return ConvertSubjectToDomain(subject)?.Name;
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, string.Format("GetSubjectName: Encountered exception: {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
			// Reached only when the conversion threw.
			return null;
		}

		public PRIRORA.RoutingEngine.Router RoutingContext { get { return PRIRORA.RoutingEngine.Router.Instance; } }

		/// <summary>
		/// The current auto-route session, if any.
		/// </summary>
		private global::RoutingEngine.ClientServices.AutoRouteQuerySession CurrentSession { get; set; }

		private SubjectCollection Subjects { get; set; }

		public bool StartSession(SubjectCollection subjects)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("AutoRouteQueryService.StartSession");
				lock (_syncLock)
				{
					// The previous session is closed first, so at most one session is ever
					// current.
					CloseSession();
					// Subjects are stored before the new session starts, so they stay set even if
					// it fails to begin, and a later RestartSession can retry with them.
					Subjects = subjects;
					InitNewSession();
					// True means Begin succeeded, but the initial results arrive later from
					// RunSessionQuery's task.
					return true;
				}
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, string.Format("StartSession: Encountered exception: {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
			return false;
		}

		public void StopSession()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("AutoRouteQueryService.StopSession");
				lock (_syncLock)
				{
					CloseSession();

					// CloseSession has already run, so a repeated stop only traces and changes
					// nothing.
					if (Subjects == null)
					{
						Trace.TraceEvent(TraceEventType.Verbose, 0, "StopSession: Subjects already null.");
						return;
					}
					Subjects = null;
				}
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, string.Format("StopSession: Encountered exception: {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		public bool RestartSession()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("AutoRouteQueryService.RestartSession");
				lock (_syncLock)
				{
					// Without subjects from an earlier StartSession, for example after
					// StopSession, there is nothing to restart, and the current session is left as
					// it is.
					if (Subjects == null)
					{
						return false;
					}

					CloseSession();
					InitNewSession();
					return true;
				}
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, string.Format("RestartSession: Encountered exception: {0}", ex));
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
			return false;
		}

		private void InitNewSession()
		{
			// Passing null to StartSession ends up here, throws, and makes StartSession return
			// false.
			var subjectCollection = Subjects;
			if (subjectCollection == null)
			{
				throw new InvalidOperationException("New session can not be initialised because no subjects are specified");
			}

			var newSession = CreateSession();
			CurrentSession = newSession;
			// Handlers are attached before Begin, so any events that Begin raises are already
			// forwarded to the callback.
			SubscribeToSessionEvents(newSession);
			// When Begin fails, the session stays current and subscribed, and CloseSession still
			// ends and disposes it on the next stop, restart or dispose; the throw makes
			// StartSession and RestartSession return false.
			if (!newSession.Begin(subjectCollection))
			{
				Trace.TraceEvent(TraceEventType.Error, 0, "InitNewSession failed: session failed to begin");
				throw new InvalidOperationException("New session failed to begin");
			}
			// The initial query runs only after a successful Begin.
			RunSessionQuery(newSession);
		}

		private void CloseSession()
		{
			var session = CurrentSession;
			if (session == null)
			{
				return;
			}
			// Order matters: handlers are detached and CurrentSession is cleared before End and
			// Dispose, so events raised while the session ends are not forwarded.
			UnsubscribeFromSessionEvents(session);
			CurrentSession = null;
			session.End();
			session.Dispose();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The base class is disposed even if closing the session throws.
					CloseSession();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		public void SendMessage(MsgEventArgs message)
		{
			// Forwards the message unchanged to the callback's ProcessMessage.
			MakeAnnouncement(c => c.ProcessMessage(message));
		}

		private void SubscribeToSessionEvents(global::RoutingEngine.ClientServices.AutoRouteQuerySession session)
		{
			session.DomainsDiscovered += OnSessionResultsRefreshed;
			session.DomainsLost += OnSessionResultsRemoved;
		}

		private void RunSessionQuery(global::RoutingEngine.ClientServices.AutoRouteQuerySession session)
		{
			// SortCondition is read now, on the calling thread; PrintAspect is read later, inside
			// the task.
			var subjectCollection = session.SortCondition;
			System.Threading.Tasks.Task.Run(() =>
			{
				ThreadManager.AddAndSetDebugName("Run query and make announcement");
				var resultsCachesBySubject = session.PrintAspect;
				var queryResults = GetQueryResults(subjectCollection, resultsCachesBySubject);
				// Null means there was nothing to report, so no announcement is made.
				if (queryResults != null)
				{
					MakeAnnouncement(c => c.HandleQueryResults(subjectCollection, queryResults));
				}
				ThreadManager.ClearDebugName();
			});
		}

		private static SubjectAndAutoRoutes[] GetQueryResults(SubjectCollection subjectCollection, global::RoutingEngine.ClientServices.AutoRoutesResultsTable resultsCachesBySubject)
		{
			PriroraAssert.Assert(subjectCollection != null, "subjectCollection is null");
			PriroraAssert.Assert(resultsCachesBySubject != null, "resultsCachesBySubject is null");

			// For a non-empty Function-style collection, there is one result per subject, in
			// collection order. For example, with three subjects of which only one has a cached
			// entry, the result has three items, and the two uncached ones carry an empty route
			// array and id 0.
			if (subjectCollection.Count > 0 && subjectCollection.Style == SubjectStyle.Function)
			{
				var results = new SubjectAndAutoRoutes[subjectCollection.Count];
				var resultIndex = 0;
				foreach (var subject in subjectCollection)
				{
					var autoRoutes = resultsCachesBySubject.Find(subject);
					if (autoRoutes != null)
					{
						results[resultIndex++] = new SubjectAndAutoRoutes(subject, Enumerable.ToArray(autoRoutes), autoRoutes.Id);
					}
					else
					{
						results[resultIndex++] = new SubjectAndAutoRoutes(subject, new AutoRoute[0], 0);
					}
				}
				return results;
			}
			// Any other style uses only the first table entry; an empty table gives a default pair
			// whose null Value makes the method return null.
			var first = resultsCachesBySubject.FirstOrDefault();
			var autoRoutesAndId = first.Value;
			if (autoRoutesAndId == null)
			{
				return null;
			}
			var pagedAutoRoutes = Enumerable.ToArray(autoRoutesAndId);
			// A null key is replaced by a new Subject built from the collection's IOStyle.
			return new[] { new SubjectAndAutoRoutes(first.Key ?? new Subject(subjectCollection.IOStyle), pagedAutoRoutes, autoRoutesAndId.Id) };
		}

		private void UnsubscribeFromSessionEvents(global::RoutingEngine.ClientServices.AutoRouteQuerySession session)
		{
			session.DomainsDiscovered -= OnSessionResultsRefreshed;
			session.DomainsLost -= OnSessionResultsRemoved;
		}

		private void OnSessionResultsRefreshed(object sender, SubjectAndAutoRoutesCollectionEventArgs e)
		{
			// The event's results are passed to the callback unchanged.
			MakeAnnouncement(c => c.HandleRefreshedResults(e.AutoRouteSubjectAndQueryResults));
		}

		private void OnSessionResultsRemoved(object sender, SubjectAndAutoRoutesCollectionEventArgs e)
		{
			MakeAnnouncement(c => c.HandleRemovedResults(e.AutoRouteSubjectAndQueryResults));
		}
	}
}
