using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.UtilsLib;
using Route = PRIRORA.RoutingEngine.Route;
using RouteDatabase = PRIRORA.RoutingEngine.RouteDatabase;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
namespace RoutingEngine.ClientServices {
	
	/// <summary>
	/// Provides properties and methods for presenting the results of routing engine forms queries in communication service clients.
	/// </summary>
	internal abstract class QuerySessionBase : BaseSession, IHandlesRoutingServerUpdates, IHandlesUpdates, IHandlesDomainManagerUpdates {
		
		/// <summary>
		/// The queried results from the previous query
		/// </summary>
		private QueryResultsTable lastQueryResults;
		
		private QuerySessionMaintainer maintainer;
		
		/// <summary>
		/// The grouping mode to use for composite addresses
		/// </summary>
		private GroupingMode groupingMode;
		
		/// <summary>
		/// The tags to filter routes by
		/// </summary>
		private string[] tagFilters;
		
		/// <summary>
		/// The signals of the routes to query for
		/// </summary>
		private Signals signals;
		
		/// <summary>
		/// The layers of the routes to query for
		/// </summary>
		private Layers layers;
		
		#region Query Methods

		/// <summary>
		/// Returns the addresses of known routes that target any subjects in the SubjectAndMessageRoutes list.
		/// </summary>
		/// <returns>the addresses of the known routes that target any Subjects in the SubjectAndMessageRoutes list</returns>
		protected abstract List<SubjectAndQueryResults> GetResultsForRoutesMade(IEnumerable<Route> routes, out List<SubjectAndQueryResults> listeningResults);

		/// <summary>
		/// Finds the known top-level addresses that are reachable through subjects in the SubjectAndMessageRoutes list.
		/// </summary>
		/// <returns>the known top-level addresses that are reachable through subjects in the SubjectAndMessageRoutes list</returns>
		protected abstract List<SubjectAndQueryResults> GetResultsForRoutesUnmade(IEnumerable<Route> routes, out List<SubjectAndQueryResults> listeningResults);

		protected abstract Query CreateQuery(QuerySubjects querySubjects);

		#endregion Query Methods

		#region Internal Properties and Methods

		private AddressingScope addressingScope = AddressingScope.Any;

		/// <summary>
		/// Initializes an instance of the QuerySessionBase class.
		/// </summary>
		/// <param name="context">the session context</param>
		/// <param name="id">the id of this session</param>
		/// <param name="subjectDomainMap">mapping of subjects to domains</param>
		internal QuerySessionBase(ISessionContext context, int id, SubjectsToDomainsMapper subjectDomainMap) : base(context, id, subjectDomainMap) {
		}

		/// <summary>
		/// Determines whether the object is associated with any subjects.
		/// </summary>
		/// <remarks>
		/// If this returns false, then it is appropriate to delete the instance of this object.
		/// </remarks>
		/// <returns>true if associated with at least one subject; else false</returns>
		public bool HasValidProcessingData {
			get {
				return HasSubjects; }
		}

		/// <summary>
		/// Gets the previously queried results
		/// </summary>
		protected QueryResultsTable LastQueryResults {
			get { return lastQueryResults; }
			private set {
				lastQueryResults = value;
			}
		}
		
		private QuerySessionMaintainer Maintainer {
			get { return maintainer; }
			set {
				maintainer = value;
			}
		}
		
		/// <summary>
		/// The addressing scope of the routes to query for
		/// </summary>
		internal AddressingScope AddressingScope {
			get { return addressingScope; }
			set {
				addressingScope = value;
			}
		}
		
		/// <summary>
		/// The grouping mode to use for composite addresses
		/// </summary>
		internal GroupingMode GroupingMode {
			get { return groupingMode; }
			set {
				groupingMode = value;
			}
		}
		
		/// <summary>
		/// The tags to filter routes by
		/// </summary>
		internal string[] TagFilters {
			get { return tagFilters; }
			set {
				tagFilters = value;
			}
		}
		
		/// <summary>
		/// The signals of the routes to query for
		/// </summary>
		internal Signals Signals {
			get { return signals; }
			set {
				signals = value;
			}
		}
		
		/// <summary>
		/// The layers of the routes to perform queries for.
		/// </summary>
		internal Layers Layers {
			get { return layers; }
			set {
				layers = value;
			}
		}

		private Dictionary<Subject, QuerySubjects> QuerySubjectsBySubject {
			get {
				var subject = new Subject(InputSubjects.IOStyle);
				SubjectDomainMap subjectDomainMap = SubjectDomainMap;
				// With no domain map, a single placeholder subject gets an empty query, so
				// RunQuery still has an entry to try.
				if (subjectDomainMap == null) {
					return new Dictionary<Subject, QuerySubjects>
							{ { subject, QuerySubjects.GetEmpty(subject.IOStyle) } };
				}

				if (subjectDomainMap.SubjectsList.Count > 0) {
					var subjects = subjectDomainMap.SubjectsList;
					List<Domain> domains = subjectDomainMap.DomainsList;
					// In Multiple style each subject is paired with the domain at the same index.
					// This relies on DomainsList being at least as long as SubjectsList.
					if (InputSubjects.Style == SubjectStyle.Multiple) {
						var result = new Dictionary<Subject, QuerySubjects>();
						for (var i = 0; i < subjects.Count; i++) {

							Subject currSubject = subjects[i];
							
							QuerySubjects querySubjects = QuerySubjects.BuildFromDomain(domains[i])
							                              ?? QuerySubjects.GetEmpty(currSubject.IOStyle);
							result.Add(currSubject, querySubjects);
						}
						return result;
					}

					// In any other style, all domains are merged into one query that is keyed by
					// the first subject.
					Subject firstSubject = subjects[0];
					QuerySubjects querySubjectsValue = QuerySubjects.BuildFromDomains(domains)
					                                   ?? QuerySubjects.GetEmpty(firstSubject.IOStyle);

					return new Dictionary<Subject, QuerySubjects> { { firstSubject, querySubjectsValue } };
				}

				QuerySubjects querySubjectsValue2 = QuerySubjects.BuildFromDomain(subjectDomainMap.GetDomain(subject))
				                                    ?? QuerySubjects.GetEmpty(subject.IOStyle);

				return new Dictionary<Subject, QuerySubjects> { { subject, querySubjectsValue2 } };
			}
		}

		/// <summary>
		/// Gets the results from the previous query. Will perform the query if no previous query was done
		/// or if something has invalidated it
		/// </summary>
		internal QueryResultsTable PrintAspect {
			get {
				// Every public entry point takes this same lock, so reading, re-running and
				// clearing LastQueryResults never interleave between threads.
				lock (syncRoot) {
					if (!HasSubjects) {
						return null;
					}

					// A null result means either no query has run yet or something cleared it, so
					// the first reader after a change pays for the re-query.
					if (LastQueryResults == null) {
						RunQuery();
					}

					return LastQueryResults;
				}
			}
		}

		/// <summary>
		/// Clears LastQueryResults first, so if no subject yields a query the result stays null
		/// rather than keeping stale results. Listeners see QueryInProgress true, then false,
		/// around the whole run.
		/// </summary>
		private QueryResultsTable RunQuery() {
			RaiseQueryInProgress(true);
			LastQueryResults = null;

			var r = new Dictionary<Subject, QueryResults>();
			foreach (KeyValuePair<Subject, QuerySubjects> kvp in QuerySubjectsBySubject) {
				Query query = CreateQuery(kvp.Value);
				if (query != null) {
					r.Add(kvp.Key, new QueryResults(query, Id));
				}
			}

			// The per-subject queries are independent and run in parallel, but ForEach returns
			// only after all of them finish, so the results object below is built from completed
			// queries.
			Parallel.ForEach(r.Values, v => v.RunQuery());

			// With no queries built, for example when every CreateQuery call returned null,
			// LastQueryResults stays null and callers treat it as "no results".
			if (r.Count > 0) {
				LastQueryResults = new QueryResultsTable(r);
			}

			RaiseQueryInProgress(false);
			return LastQueryResults;
		}

		/// <summary>
		/// Sets the subjects to query with and clears the old query.
		/// </summary>
		/// <param name="subjects">the subjects</param>
		public override bool Begin(SubjectCollection subjects) {
			lock (syncRoot) {
				if (!base.Begin(subjects)) {
					return false;
				}

				LastQueryResults = null;

				if (Maintainer == null) {
					Maintainer = new QuerySessionMaintainer(this, this, Context);
				}

				return true;
			}
		}

		/// <summary>
		/// Clears the subjects, query information, and results.
		/// </summary>
		public override void End() {
			lock (syncRoot) {
				try {
					if (Maintainer != null) {
						Maintainer.Dispose();
						Maintainer = null;
					}

					LastQueryResults = null;
				}
				finally {
					base.End();
				}
			}
		}

		protected override void Dispose(bool canDisposeManagedResources) {
			lock (syncRoot) {
				try {

					if (canDisposeManagedResources && Maintainer != null) {
						Maintainer.Dispose();
						Maintainer = null;
					}

					LastQueryResults = null;
					// Dropping the event delegates during disposal stops subscribers from being
					// called, and from being kept alive, through this object.
					nodeCount = null;
					currentColor = null;
					childLock = null;
				}
				finally {
					base.Dispose(canDisposeManagedResources);
				}
			}
		}


		public bool RefreshResults() {
			QueryResultsTable previousResults;
			QueryResultsTable refreshedResults;
			// The previous and refreshed results are captured together under the lock, but
			// listeners are notified outside it, so event handlers cannot hold the lock while they
			// run.
			lock (syncRoot) {
				if (!HasSubjects) {
					return false;
				}

				previousResults = LastQueryResults;
				refreshedResults = RunQuery();
			}
			// NotifyResultChanges reports entries that vanished as removed before reporting the
			// refreshed set. If the new query produced nothing, only removals are raised.
			NotifyResultChanges(previousResults, refreshedResults);
			return true;
		}
		
		public bool HandleDomainUnregistered(Address deregisteredAddress) {
			SubjectDomainMap subjectDomainMap = SubjectDomainMap;
			// Only a domain that this session's map refers to tears the session down. End
			// clears the subjects, results and maintainer.
			if (subjectDomainMap != null && subjectDomainMap.Domains.Any(domain => domain.Address.Equals(deregisteredAddress))) {
				End();
				return true;
			}

			return false;
		}
		
		protected Dictionary<Subject, RoutingQueryResult[]> GetDesiredState() {
			if (LastQueryResults == null) {
				return null;
			}

			// This re-runs the query and replaces LastQueryResults, so the copy below reflects the
			// current state rather than the cached one. It returns null if no query was ever
			// cached, or if the re-run builds none.
			if (RunQuery() == null) {
				return null;
			}
			var desiredState = new Dictionary<Subject, RoutingQueryResult[]>();
			foreach (KeyValuePair<Subject, QueryResults> kvp in LastQueryResults) {
				desiredState[kvp.Key] = kvp.Value.ToNewArray();
			}

			return desiredState;
		}
		
		private void NotifyResultChanges(QueryResultsTable previousResults, QueryResultsTable refreshedResults) {
			if (refreshedResults == null) {
				if (previousResults != null) {
					RaiseResultsRemoved(previousResults.ToSubjectAndQueryResults());
				}

				return;
			}

			if (previousResults != null) {
				RaiseResultsRemoved(previousResults.ToSubjectAndQueryResultsDelta(refreshedResults));
			}

			RaiseResultsRefreshed(refreshedResults.ToSubjectAndQueryResults());
		}
		
		private bool RaiseResultsRefreshed(IEnumerable<SubjectAndQueryResults> refreshedResults) {
			PriroraAssert.Assert(refreshedResults != null, "refreshedResults != null");

			SubjectAndQueryResults[] refreshedClone = refreshedResults.ToNewArray();
			if (refreshedClone.Length == 0) {
				return false;
			}

			SubjectAndQueryResults[] previousClone;
			lock (syncRoot) {
				if (!HasSubjects) {
					return false;
				}

				// The event carries what the current cached results hold for the refreshed
				// entries. When nothing cached matches, or the session has lost its subjects, no
				// event fires.
				previousClone = (LastQueryResults != null) ? LastQueryResults.FilterCurrent(refreshedClone) : null;
				if (previousClone == null || previousClone.Length == 0) {
					return false;
				}
			}

			OnResultsRefreshed(new SubjectsAndQueryResultsBySessionEventArgs(previousClone, Id));
			return true;
		}
		
		private bool RaiseResultsRemoved(IEnumerable<SubjectAndQueryResults> removedResults) {
			PriroraAssert.Assert(removedResults != null, "removedResults != null");

			SubjectAndQueryResults[] removedClone = removedResults.ToNewArray();
			if (removedClone.Length == 0) {
				return false;
			}

			SubjectAndQueryResults[] remainingClone;
			lock (syncRoot) {
				if (!HasSubjects) {
					return false;
				}

				// Removal events are likewise limited to entries that still overlap the cached
				// results. An empty overlap raises nothing. With no cached results (the re-run
				// built no query) every removal is raised.
				remainingClone = (LastQueryResults != null) ? LastQueryResults.FilterCurrent(removedClone) : removedClone;
				if (remainingClone == null || remainingClone.Length == 0) {
					return false;
				}
			}

			OnResultsRemoved(new SubjectsAndQueryResultsBySessionEventArgs(remainingClone, Id));
			return true;
		}
		
		private void RaiseSubjectsChanged(SubjectCollection subjects) {
			OnSubjectsChanged(new SubjectCollectionEventArgs((SubjectCollection)subjects.DeepClone()));
		}
		
		private void RaiseQueryInProgress(bool inProgress) {
			OnQueryInProgressChanged(new BoolValueEventArgs(inProgress));
		}
		
		protected bool IsOnLayers(Route route) {
			return Layers.HasBitFlag(route.Layer);
		}

		/// <summary>
		/// When a domain manager is done sending individual unregistration notifications
		/// </summary>
		public virtual void HandleDomainUnregistrationsFinished() { }

		/// <summary>
		/// Handles domain name changed notifications received from the domain manager.
		/// </summary>
		public void HandleDomainNamesChanged(List<NameChangedEventArgs<Address>> nameChangedEventArgs) {
			List<SubjectAndQueryResults> refreshedResults;
			lock (syncRoot) {
				if (!HasSubjects) {
					return;
				}

				if (LastQueryResults == null) {
					return;
				}
				refreshedResults = new List<SubjectAndQueryResults>();
				foreach (KeyValuePair<Subject, QueryResults> kvp in LastQueryResults) {
					var eventArgsCollection = new List<RoutingQueryResult>();
					QueryResults curr = kvp.Value;

					foreach (NameChangedEventArgs<Address> renamedArgs in nameChangedEventArgs) {
						// Only results that match the renamed id are edited in place. Subjects
						// with no matching result are left out of the event entirely.
						RoutingQueryResult args = curr.FindResult(renamedArgs.Id);
						if (args != null) {
							args.DisplayName = renamedArgs.NewName;
							eventArgsCollection.Add(args);
						}
					}

					if (eventArgsCollection.Count > 0) {
						refreshedResults.Add(new SubjectAndQueryResults(kvp.Key, eventArgsCollection.ToArray(), curr.Id));
					}
				}
			}

			if (refreshedResults.Count > 0) {
				RaiseResultsRefreshed(refreshedResults);
			}
		}


		/// <summary>
		/// Handles status changed notifications received from the domain manager.
		/// </summary>
		public void HandleDomainStatusChanged(List<NetworkStatusEventArgs<Address>> networkStatusEventArgs) {
			List<SubjectAndQueryResults> refreshedResults;
			lock (syncRoot) {
				if (!HasSubjects) {
					return;
				}

				if (LastQueryResults == null) {
					return;
				}
				refreshedResults = new List<SubjectAndQueryResults>();
				foreach (KeyValuePair<Subject, QueryResults> kvp in LastQueryResults) {
					var changedArgsCollection = new List<RoutingQueryResult>();
					QueryResults curr = kvp.Value;

					foreach (NetworkStatusEventArgs<Address> changedArgs in networkStatusEventArgs) {
						RoutingQueryResult args = curr.FindResult(changedArgs.Id);
						if (args != null) {
							// Any status other than Online is shown as offline.
							args.IsOnline = (changedArgs.NewStatus == NetworkStatus.Online);
							changedArgsCollection.Add(args);
						}
					}

					if (changedArgsCollection.Count > 0) {
						refreshedResults.Add(new SubjectAndQueryResults(kvp.Key, changedArgsCollection.ToArray(), curr.Id));
					}
				}
			}

			if (refreshedResults.Count > 0) {
				RaiseResultsRefreshed(refreshedResults);
			}
		}

		/// <summary>
		/// Handles route-made notifications received from the routing server. 
		/// </summary>
		public virtual void HandleRoutesMade(List<Route> routes) {

			// The check lets the formatting be skipped unless verbose tracing is switched on.
			if (TraceSource.Switch.ShouldTrace(System.Diagnostics.TraceEventType.Verbose)) {
				TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "HandleRoutesMade processing {0} routes", routes.Count);
			}
			bool subjectsChanged = false;
			SubjectCollection copy = null;
			List<SubjectAndQueryResults> refreshedResults, listeningResults;
			lock (syncRoot) {
				if (!HasSubjects) {
					return;
				}
				// Filter on layers first.
				var copyRoutes = new List<Route>(routes.Count);
				for (var i = 0; i < routes.Count; i++) {
					Route route = routes[i];
					if (IsOnLayers(route)) {
						copyRoutes.Add(route);
					}
				}

				if (!copyRoutes.HasAny()) {
					return;
				}

				// Subjects are only reported as changed for a bidirectional input, and only when
				// at least one route touches an address routed to a subject's domain or one of its
				// sub-domains.
				if (InputSubjects.Count > 0 && InputSubjects.FirstNonDefault().IOStyle == IoStyle.Bidirectional) {
					if (copyRoutes.HasAny(route => IsEndpointRoute(route))) {
						copy = MappedSubjects;
						subjectsChanged = true;
					}
				}
				// GetResultsForRoutesMade runs inside the lock so it sees the same subjects and cached
				// results that were just checked. Its outputs are raised after the lock is
				// released.
				refreshedResults = GetResultsForRoutesMade(copyRoutes, out listeningResults);
			}
			if (refreshedResults != null && refreshedResults.Count != 0) {
				RaiseResultsRefreshed(refreshedResults);
			}
			if (listeningResults != null && listeningResults.Count != 0) {
				RaiseResultsRefreshed(listeningResults);
			}

			if (subjectsChanged && copy != null) {
				RaiseSubjectsChanged(copy);
			}
		}

		protected virtual bool GenerateClient => false;
		
		/// <summary>
		/// Handles route-unmade notifications received from the routing server.
		/// </summary>
		public virtual void HandleRoutesUnmade(List<Route> routes) {
			
			TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "HandleRoutesUnmade processing {0} routes", routes.CountItems());

			bool subjectsChanged = false;
			SubjectCollection copy = null;
			List<SubjectAndQueryResults> refreshedResults, listeningResults;
			lock (syncRoot) {
				if (!HasSubjects) {
					return;
				}
				// Filter on layers first.
				var copyRoutes = new List<Route>(routes.Count);
				for (var i = 0; i < routes.Count; i++) {
					Route route = routes[i];
					if (IsOnLayers(route)) {
						copyRoutes.Add(route);
					}
				}

				if (!copyRoutes.HasAny()) {
					return;
				}

				// Unlike HandleRoutesMade, any unmade route that passes the layer filter flags the
				// subjects as changed for a bidirectional input, with no endpoint check.
				if (InputSubjects.HasAny() && InputSubjects.FirstNonDefaultOrThrow().IOStyle == IoStyle.Bidirectional) {
					copy = MappedSubjects;
					subjectsChanged = true;
				}

				refreshedResults = GetResultsForRoutesUnmade(copyRoutes, out listeningResults);
			}
			bool hasRefreshed = refreshedResults != null && refreshedResults.Count != 0;
			bool hasListening = listeningResults != null && listeningResults.Count != 0;
			
			// Derived classes that override GenerateClient to true report unmade routes as
			// removals. Otherwise the affected results are sent as refreshes.
			if (GenerateClient) {
				if (hasRefreshed) {
					RaiseResultsRemoved(refreshedResults);
				}
				if (hasListening) {
					RaiseResultsRemoved(listeningResults);
				}
			} else {
				if (hasRefreshed) {
					RaiseResultsRefreshed(refreshedResults);
				}
				if (hasListening) {
					RaiseResultsRefreshed(listeningResults);
				}
			}

			if (subjectsChanged && copy != null) {
				RaiseSubjectsChanged(copy);
			}
		}
		
		/// <summary>
		/// Checks if the route makes the host an endpoint of a subject.
		/// </summary>
		private bool MakesHostEndpoint(IEnumerable<Subject> subjects, Route route) {
			foreach (Subject subject in subjects) {
				if (subject != null) {
					Domain domain = (SubjectDomainMap != null) ? SubjectDomainMap.GetDomain(subject) : null;
					if (domain != null) {
						Address[] witness;

						// Sub-domains are checked before the domain itself, and the first routed
						// address the route uses returns true. A null subject, or one with no
						// mapped domain, is skipped.
						Domain[] subDomains = NetManager.Instance.Domains.GetSubDomains(domain.Address, IoStyle.None);
						foreach (Domain subDomain in subDomains) {
							Address[] currWitness = RouteDatabase.Instance.GetRoutedAddresses(subDomain.Address);
							if (currWitness != null && currWitness.HasAny(route.UsesAddress)) {
								return true;
							}
						}

						witness = RouteDatabase.Instance.GetRoutedAddresses(domain.Address);
						if (witness != null && witness.HasAny(route.UsesAddress)) {
							return true;
						}
					}
				}
			}
			return false;
		}
		
		public event EventHandler<SubjectsAndQueryResultsBySessionEventArgs> nodeCount;
		
		private void OnResultsRefreshed(SubjectsAndQueryResultsBySessionEventArgs e) {
			if (nodeCount != null) {
				nodeCount(this, e);
			}
		}
		
		public event EventHandler<SubjectsAndQueryResultsBySessionEventArgs> currentColor;
		
		private void OnResultsRemoved(SubjectsAndQueryResultsBySessionEventArgs e) {
			if (currentColor != null) {
				currentColor(this, e);
			}
		}
		
		public event EventHandler<SubjectCollectionEventArgs> childLock;
		
		private void OnSubjectsChanged(SubjectCollectionEventArgs e) {
			if (childLock != null) {
				childLock(this, e);
			}
		}
		
		public event EventHandler<BoolValueEventArgs> logSet;
		
		private void OnQueryInProgressChanged(BoolValueEventArgs e) {
			if (logSet != null) {
				logSet(this, e);
			}
		}
		
		private bool IsEndpointRoute(Route route) {
			return MakesHostEndpoint(InputSubjects, route);
		}

		#endregion Internal Properties and Methods
	}
}
