/*
 * Keeps query settings that clients send per session id and passes session activity back to
 * clients. The Set* methods store values in sessionSettings, possibly before a session exists.
 * OnSessionCreated copies any stored values into the new session and subscribes to four session
 * events. OnSessionEnding removes those subscriptions again. OnSessionBegun and the event handlers
 * wrap their data in small notification objects whose Invoke method is handed to
 * base.MakeAnnouncement as a delegate taking an IQueryServiceCallback. The setters log any
 * exception instead of throwing it, so a caller is not told when a setting failed.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
   /// <summary>
   /// Base class for the query services.  Handles the bulk of the service logic.
   /// </summary>
   internal abstract class QueryServiceBase<T> : BaseService<T, IQueryServiceCallback>, IQueryService, IKeepAlive
      where T : QuerySessionBase
   {
      /// <summary>
      /// Settings stored by session id until OnSessionCreated reads them; every setter creates an
      /// entry on first use, so settings can arrive before or after one another in any order.
      /// </summary>
      readonly Dictionary<int, SessionSettings> sessionSettings = new Dictionary<int, SessionSettings>();
      /// <summary>
      /// A static field in a generic class exists once per constructed type, so each session type T
      /// gets its own trace source, whose name includes T.
      /// </summary>
      private static readonly SeverityTraceSource log = new SeverityTraceSource("QueryService." + typeof(T));

      protected QueryServiceBase(string name, SeverityTraceSource traceSource)
         : base(name, traceSource) {}

      #region IQueryService Members

      /// <summary>
      /// Overwrites the scope stored for the session; a null scope trips the assert, and any
      /// exception is caught and logged here, never rethrown to the caller.
      /// </summary>
      public void SetAddressingScope(AddressingScope addressingScope, int sessionId) {
         try {
            ThreadManager.AddAndSetDebugName("QueryService.SetAddressingScope");

            PriroraAssert.Assert(addressingScope != null, "addressingScope == null");

            // A new entry starts from the SessionSettings defaults, so setting one field keeps the
            // defaults for the others.
            if (!sessionSettings.ContainsKey(sessionId)) {
               sessionSettings[sessionId] = new SessionSettings();
            }

            sessionSettings[sessionId].AddressingScope = addressingScope;
         } catch (Exception ex) {
            log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("SetAddressingScope: Encountered exception: {0}", ex));
         } finally {
            ThreadManager.ClearDebugName();
         }
      }

      /// <summary>
      /// Same create-then-overwrite pattern as SetAddressingScope, without an argument check.
      /// </summary>
      public void SetResultsGroupingMode(GroupingMode groupingMode, int sessionId) {
         try {
            ThreadManager.AddAndSetDebugName("QueryService.SetResultsGroupingMode");

            if (!sessionSettings.ContainsKey(sessionId)) {
               sessionSettings[sessionId] = new SessionSettings();
            }

            sessionSettings[sessionId].GroupingMode = groupingMode;
         } catch (Exception ex) {
            log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("SetResultsGroupingMode: Encountered exception: {0}", ex));
         } finally {
            ThreadManager.ClearDebugName();
         }
      }

      /// <summary>
      /// The array is stored as given, and null is accepted and later copied into the session
      /// unchanged.
      /// </summary>
      public void SetTagFilters(string[] tags, int sessionId) {
         try {
            ThreadManager.AddAndSetDebugName("QueryService.SetTagFilters");

            if (!sessionSettings.ContainsKey(sessionId)) {
               sessionSettings[sessionId] = new SessionSettings();
            }

            sessionSettings[sessionId].TagFilters = tags;
         } catch (Exception ex) {
            log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("SetTagFilters: Encountered exception: {0}", ex));
         } finally {
            ThreadManager.ClearDebugName();
         }
      }

      /// <summary>
      /// Stored layers replace the Layers.Performance default of the entry.
      /// </summary>
      public void SetRoutingLayers(Layers layers, int sessionId) {
         try {
            ThreadManager.AddAndSetDebugName("QueryService.SetRoutingLayers");

            if (!sessionSettings.ContainsKey(sessionId)) {
               sessionSettings[sessionId] = new SessionSettings();
            }

            sessionSettings[sessionId].Layers = layers;
         } catch (Exception ex) {
            log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("SetRoutingLayers: Encountered exception: {0}", ex));
         } finally {
            ThreadManager.ClearDebugName();
         }
      }

      /// <summary>
      /// Last call for a session wins; earlier values are overwritten.
      /// </summary>
      public void SetSignals(Signals signals, int sessionId) {
         try {
            ThreadManager.AddAndSetDebugName("QueryService.SetSignals");

            if (!sessionSettings.ContainsKey(sessionId)) {
               sessionSettings[sessionId] = new SessionSettings();
            }

            sessionSettings[sessionId].Signals = signals;
         } catch (Exception ex) {
            log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("SetSignals: Encountered exception: {0}", ex));
         } finally {
            ThreadManager.ClearDebugName();
         }
      }

      #endregion

      #region IReceivesMessages Members

      /// <summary>
      /// Notifies this object that <paramref name="message"/> was sent to it via the central Routing Engine.
      /// </summary>
      public override void SendMessage(MsgEventArgs message) {
         // The anonymous delegate captures message, so the same event args go to every callback
         // MakeAnnouncement invokes.
         base.MakeAnnouncement(delegate(IQueryServiceCallback conn) {
            conn.ProcessMessage(message);
         });
      }

      #endregion

      #region QueryEngine.QueryEngine Members

      /// <summary>
      /// A session with no stored settings gets only Layers set, to Layers.Performance, matching
      /// the SessionSettings default; its other properties stay as the session created them.
      /// </summary>
      protected override void OnSessionCreated(T session) {
         SessionSettings sessionInfo;

         if (sessionSettings.TryGetValue(session.Id, out sessionInfo)) {
            session.AddressingScope = sessionInfo.AddressingScope;
            session.GroupingMode = sessionInfo.GroupingMode;
            session.TagFilters = sessionInfo.TagFilters;
            session.Signals = sessionInfo.Signals;
            session.Layers = sessionInfo.Layers;
         } else {
            session.Layers = Layers.Performance;
         }

         // These four subscriptions must match the four removals in OnSessionEnding, or the
         // service keeps receiving events for ended sessions.
         session.nodeCount += OnRefreshResults;
         session.currentColor += OnRemovePendingResults;
         session.childLock += OnRemoveSubjects;
         session.logSet += OnIsBusyChanged;
      }

      /// <summary>
      /// Sends the session's initial results, built from its mapped subjects and its PrintAspect
      /// table; nothing is announced when GetQueryResults returns null.
      /// </summary>
      protected override void OnSessionBegun(T session) {
         QueryResultsNotification ctx = new QueryResultsNotification();
         ctx.session = session;
         ctx.subjects = session.MappedSubjects;
         ctx.results = GetQueryResults(ctx.subjects, ctx.session.PrintAspect);

         if (ctx.results != null) {
            base.MakeAnnouncement(ctx.Invoke);
         }
      }

      /// <summary>
      /// Returns null when either input is null. For a non-empty Function-style collection it
      /// returns one entry per subject in enumeration order; otherwise it returns a single entry
      /// built from the first pair picked out of the table.
      /// </summary>
      static SubjectAndQueryResults[] GetQueryResults(SubjectCollection subjects, QueryResultsTable graphs) {
         if (subjects == null || graphs == null) {
            return null;
         }

         // An empty collection fails the Count test and falls to the else branch even when its
         // style is Function.
         if (subjects.Count > 0 && subjects.Style == SubjectStyle.Function) {
            SubjectAndQueryResults[] results = new SubjectAndQueryResults[subjects.Count];
            var i = 0;

            foreach (var subject in subjects) {
               var rtGraph = graphs.Find(subject);
               if (rtGraph != null) {
                  // Example: with three subjects and a graph found only for the second, the array
                  // is [no results with id 0, that graph's results with its Id, no results with id
                  // 0].
                  results[i++] = new SubjectAndQueryResults(subject, SequenceExtensions.ToNewArray<RoutingQueryResult>(rtGraph), rtGraph.Id);
               } else {
                  results[i++] = new SubjectAndQueryResults(subject, new RoutingQueryResult[0], 0);
               }
            }

            return results;
         } else {
            // The table is treated as a sequence of subject/results pairs, and FirstNonDefault
            // picks the pair used for the single entry.
            var firstPair = SequenceExtensions.FirstNonDefault<KeyValuePair<Subject, QueryResults>>((IEnumerable<KeyValuePair<Subject, QueryResults>>)graphs);
            var firstRtGraph = firstPair.Value;
            // A pair with a null value, as a default pair has, yields no results at all, so
            // OnSessionBegun announces nothing.
            if (firstRtGraph == null) {
               return null;
            }

            // A null key is replaced by a new Subject built from the collection's IOStyle, so the
            // entry always carries a subject.
            return new[] {
                            new SubjectAndQueryResults(firstPair.Key ?? new Subject(subjects.IOStyle), SequenceExtensions.ToNewArray<RoutingQueryResult>(firstRtGraph), firstRtGraph.Id)
                         };
         }
      }

      /// <summary>
      /// The removals sit in try so that base.OnSessionEnding still runs if one of them throws.
      /// </summary>
      protected override void OnSessionEnding(T session) {
         try {
            session.nodeCount -= OnRefreshResults;
            session.currentColor -= OnRemovePendingResults;
            session.childLock -= OnRemoveSubjects;
            session.logSet -= OnIsBusyChanged;
         } finally {
            base.OnSessionEnding(session);
         }
      }

      /// <summary>
      /// Copies the event args into a notification, whose Invoke passes the refreshed results and
      /// the session id from the args to a callback.
      /// </summary>
      void OnRefreshResults(object sender, SubjectsAndQueryResultsBySessionEventArgs e) {
         RefreshedResultsNotification ctx = new RefreshedResultsNotification();
         ctx.args = e;

         base.MakeAnnouncement(ctx.Invoke);
      }

      /// <summary>
      /// Same as OnRefreshResults, but the callback receives them through HandleRemovedResults.
      /// </summary>
      void OnRemovePendingResults(object sender, SubjectsAndQueryResultsBySessionEventArgs e) {
         RemovedResultsNotification ctx = new RemovedResultsNotification();
         ctx.args = e;

         base.MakeAnnouncement(ctx.Invoke);
      }

      /// <summary>
      /// The session id comes from the sender, not the args, so a sender that is not a BaseSession
      /// fails the assert and nothing is announced.
      /// </summary>
      void OnRemoveSubjects(object sender, SubjectCollectionEventArgs e) {
         RefreshedSubjectsNotification ctx = new RefreshedSubjectsNotification();
         ctx.args = e;
         ctx.session = sender as BaseSession;

         if (ctx.session == null) {
            PriroraAssert.Fail("Cannot determine session.");
            return;
         }

         base.MakeAnnouncement(ctx.Invoke);
      }

      /// <summary>
      /// Like OnRemoveSubjects, the session id comes from the sender, which must be a BaseSession,
      /// or the assert fails and nothing is sent.
      /// </summary>
      void OnIsBusyChanged(object sender, BoolValueEventArgs e) {
         BusyChangedNotification ctx = new BusyChangedNotification();
         ctx.args = e;
         ctx.session = sender as BaseSession;

         if (ctx.session == null) {
            PriroraAssert.Fail("Cannot determine session.");
            return;
         }

         base.MakeAnnouncement(ctx.Invoke);
      }

      #endregion

      /// <summary>
      /// Defaults are AddressingScope.Any and Layers.Performance; the grouping mode and signals
      /// keep their type defaults, and tag filters stay null until set.
      /// </summary>
      class SessionSettings
      {
         private AddressingScope addressingScope = AddressingScope.Any;
         private GroupingMode groupingMode;
         private string[] tagFilters;
         private Layers layers = Layers.Performance;
         private Signals signals;

         public AddressingScope AddressingScope {
            get { return addressingScope; }
            set { addressingScope = value; }
         }

         public GroupingMode GroupingMode {
            get { return groupingMode; }
            set { groupingMode = value; }
         }

         public string[] TagFilters {
            get { return tagFilters; }
            set { tagFilters = value; }
         }

         public Layers Layers {
            get { return layers; }
            set { layers = value; }
         }

         public Signals Signals {
            get { return signals; }
            set { signals = value; }
         }
      }

      /// <summary>
      /// Each notification class holds the data for one announcement, so that its Invoke can be
      /// passed as a method-group delegate with a single callback parameter.
      /// </summary>
      sealed class QueryResultsNotification
      {
         public T session;
         public SubjectCollection subjects;
         public SubjectAndQueryResults[] results;

         internal void Invoke(IQueryServiceCallback callback) {
            // Unlike the other notifications, this one reads the id from the typed session
            // captured in OnSessionBegun.
            callback.HandleQueryResults(subjects, results, session.Id);
         }
      }

      sealed class RefreshedResultsNotification
      {
         public SubjectsAndQueryResultsBySessionEventArgs args;

         internal void Invoke(IQueryServiceCallback callback) {
            // The args already carry the session id, so no session reference is needed.
            callback.HandleRefreshedResults(args.SubjectsAndQueryResults, args.SessionId);
         }
      }

      sealed class RemovedResultsNotification
      {
         public SubjectsAndQueryResultsBySessionEventArgs args;

         internal void Invoke(IQueryServiceCallback callback) {
            callback.HandleRemovedResults(args.SubjectsAndQueryResults, args.SessionId);
         }
      }

      sealed class RefreshedSubjectsNotification
      {
         public SubjectCollectionEventArgs args;
         public BaseSession session;

         internal void Invoke(IQueryServiceCallback callback) {
            // session is never null here, because OnRemoveSubjects returns before announcing when
            // the cast fails.
            callback.HandleRefreshedSubjects(args.Subjects, session.Id);
         }
      }

      sealed class BusyChangedNotification
      {
         public BoolValueEventArgs args;
         public BaseSession session;

         internal void Invoke(IQueryServiceCallback callback) {
            // args.BoolValue is the session's new busy state, sent together with the id of the
            // session that raised the event.
            callback.HandleIsSessionBusyChanged(args.BoolValue, session.Id);
         }
      }
   }
}
