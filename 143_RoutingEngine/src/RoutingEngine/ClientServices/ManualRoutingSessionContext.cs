/*
 * Carries out manual make and unmake route requests for a session, turning the domains in the
 * session's subject-to-domain map into calls on AddressRouter. Each public method reads session
 * state and the routing context under syncRoot and does the routing outside the lock. It then
 * takes the lock again to report failures, but only while the session still has subjects. Affinity
 * handling uses two helpers. GetAffinitySubjects looks up affinity domains for the input subjects,
 * and GetAutoRoutableAddresses asks a query which of their domains can be auto-routed. Those
 * targets are then routed to, or unrouted from, the affinity subjects' addresses. Every Result
 * that is not Ok goes through ReportFailures, which sends one trace event and one client message
 * per failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Routing;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
   /// <include file='docs.xml' path='docs/ClientServices/ManualRoutingSessionContext/AddinPlugin/*'/>
   internal sealed class ManualRoutingSessionContext : BaseSession
   {
      /// <summary>
      /// Prefixes for trace and client error text; the unmake prefix is shared by all three unmake
      /// methods.
      /// </summary>
      private const string MakeRoutesFailed = "Failed to make route(s)";
      private const string UnmakeRoutesFailed = "Failed to unmake route(s)";

      /// <include file='docs.xml' path='docs/ClientServices/ManualRoutingSessionContext/AddinPlugin/*'/>
      internal ManualRoutingSessionContext(ISessionContext context, int id, SubjectsToDomainsMapper mapper)
          : base(context, id, mapper)
      {
      }

      /// <include file='docs.xml' path='docs/ClientServices/ManualRoutingSessionContext/MakeRoutes/*'/>
      public bool MakeRoutes(Address[] addresses, RoutingBehaviour behaviour = null)
      {
         // The caller's array is used only for validation and as the router's subject list; the
         // route destinations come from the session's domain map.
         Address[] subjectAddresses = addresses;
         List<Address> affinityDomains;
         // affinityUnmake stays null unless an affinity pass is wanted and has targets, and the
         // second routing step below keys on that.
         List<Address> affinitySubjects = null;
         List<Address> affinityUnmake = null;
         Router router;
         List<Result> results;
         bool result;

         // All reads of HasSubjects, SubjectDomainMap, InputSubjects and Context are taken under this
         // lock, while the routing calls below run outside it so that slow route work does not
         // hold the lock.
         lock (syncRoot)
         {
            if (!HasSubjects)
            {
               return false;
            }

            // A null or empty array reports an error and returns false. An array containing
            // Address.FullyMasked also returns false, but sends no message.
            if (!ValidateAddresses(subjectAddresses,
                                   MakeRoutesFailed))
            {
               return false;
            }

            SubjectDomainMap currentMap = SubjectDomainMap;
            if (currentMap == null)
            {
               return false;
            }

            // Despite its name, this list holds the address of every domain in the current map,
            // not affinity domains.
            affinityDomains = new List<Address>(currentMap.Domains.Length);

            foreach (Domain domain in currentMap.Domains)
            {
               affinityDomains.Add(domain.Address);
            }

            // Replace is requested whenever the behaviour's ReplaceMode is anything other than
            // None.
            if (behaviour != null &&
                behaviour.MakeAffinityRoute)
            {
               AddressedSubject[] affinitySubjectsArray = GetAffinitySubjects().ToArray();

               // GetAutoRoutableAddresses runs an AutoRoutablesQuery, so this query executes while
               // the lock is held.
               affinitySubjects = new List<Address>(GetAutoRoutableAddresses(affinitySubjectsArray,
                                                                             behaviour.ReplaceMode != ReplaceMode.None));

               if (affinitySubjects.Count > 0)
               {
                  // These are the affinity subjects' own addresses; they become the destinations
                  // when the auto-routable targets are routed in the second pass.
                  affinityUnmake = new List<Address>(affinitySubjectsArray.Length);

                  foreach (AddressedSubject previousSubject in affinitySubjectsArray)
                  {
                     affinityUnmake.Add(previousSubject.Address);
                  }
               }
            }

            // The router is captured under the lock so both routing passes below use the same
            // routing context even if Context changes meanwhile.
            router = Context.RoutingContext;
         }

         results = new List<Result>();

         // The first pass routes the caller's addresses to every mapped domain using the caller's
         // behaviour, which may be null here.
         using (AddressRouter addressRouter = new AddressRouter(subjectAddresses, router))
         {
            results.AddRange(addressRouter.MakeRoutes(affinityDomains,
                                                      behaviour));
         }

         if (affinityUnmake != null)
         {
            using (AddressRouter addressRouter = new AddressRouter(affinitySubjects, router))
            {
               // behaviour is non-null here because affinityUnmake is only assigned inside the
               // behaviour != null branch. The copy keeps the failure policy and replace mode but
               // passes false as its third argument.
               RoutingBehaviour bias = new RoutingBehaviour(behaviour.FailurePolicy,
                                                     behaviour.ReplaceMode,
                                                     false);

               results.AddRange(addressRouter.MakeRoutes(affinityUnmake,
                                                         bias));
            }
         }

         // result is true when at least one route call failed, so the method returns its negation:
         // true means every call returned Ok.
         result = results.Any(r => r != Result.Ok);

         if (result)
         {
            // HasSubjects is checked again after routing because it may have changed while the lock
            // was released; failures are reported only while it still holds.
            lock (syncRoot)
            {
               if (HasSubjects)
               {
                  ReportFailures(MakeRoutesFailed,
                                 results);
               }
            }
         }

         // Returns true only if no Result was a failure. For example, results [Ok, Ok] return
         // true, and [Ok, a failure] reports that failure and returns false.
         return !result;
      }

      /// <include file='docs.xml' path='docs/ClientServices/ManualRoutingSessionContext/UnmakeRoutes/*'/>
      public void UnmakeRoutes(Address[] addresses)
      {
         Router router;
         List<Result> results;

         lock (syncRoot)
         {
            if (!HasSubjects)
            {
               return;
            }

            if (!ValidateAddresses(addresses,
                                   UnmakeRoutesFailed))
            {
               return;
            }

            // Unlike MakeRoutes, no domain map is needed; the validated addresses alone decide
            // what is unrouted.
            router = Context.RoutingContext;
         }

         results = new List<Result>();

         using (AddressRouter addressRouter = new AddressRouter(addresses, router))
         {
            // UnmakeAllRoutes yields one Result array per subject; they are flattened into a
            // single list so ReportFailures can count across all subjects.
            Result[][] subjectResults = addressRouter.UnmakeAllRoutes().ToArray();

            foreach (Result[] subjResults in subjectResults)
            {
               foreach (Result result in subjResults)
               {
                  results.Add(result);
               }
            }
         }

         // Failures are reported under the lock and only if the session still has subjects after
         // routing.
         if (results.Any(r => r != Result.Ok))
         {
            lock (syncRoot)
            {
               if (HasSubjects)
               {
                  ReportFailures(UnmakeRoutesFailed,
                                 results);
               }
            }
         }
      }

      /// <include file='docs.xml' path='docs/ClientServices/ManualRoutingSessionContext/UnmakeSubjectRoutes/*'/>
      public void UnmakeSubjectRoutes(Address[] addresses, bool unmakeAffinity)
      {
         // The caller's array is checked and used as the router's subject list, but is then
         // replaced by the map's domain addresses as the destinations to unroute from.
         Address[] domainAddresses = addresses;
         Address[] affinityAddresses = null;
         Address[] unmakeAffinityAddresses = null;
         Router router;
         List<Result> results;

         lock (syncRoot)
         {
            if (!HasSubjects)
            {
               return;
            }

            if (!ValidateAddresses(domainAddresses,
                                   UnmakeRoutesFailed))
            {
               return;
            }

            SubjectDomainMap map = SubjectDomainMap;
            if (map == null)
            {
               return;
            }

            // One destination per mapped domain, in map order.
            domainAddresses = new Address[map.Domains.Length];
            for (int maskIdx = 0; maskIdx < domainAddresses.Length; maskIdx++)
            {
               domainAddresses[maskIdx] = map.Domains[maskIdx].Address;
            }

            if (unmakeAffinity)
            {
               AddressedSubject[] affinitySubjects = GetAffinitySubjects().ToArray();

               // Replace is always true here, unlike MakeRoutes, where it follows the behaviour's
               // replace mode.
               affinityAddresses = GetAutoRoutableAddresses(affinitySubjects,
                                                            true).ToArray();

               if (affinityAddresses.Length != 0)
               {
                  // Pairs with affinityAddresses: the affinity subjects' addresses are the
                  // destinations the auto-routable targets are unrouted from. It stays null when
                  // the query found no targets, which skips the second pass.
                  unmakeAffinityAddresses = new Address[affinitySubjects.Length];
                  for (int maskIdx = 0; maskIdx < affinitySubjects.Length; maskIdx++)
                  {
                     unmakeAffinityAddresses[maskIdx] = affinitySubjects[maskIdx].Address;
                  }
               }
            }

            router = Context.RoutingContext;
         }

         results = new List<Result>();

         // The string argument is a label passed to UnmakeRoutes, distinguishing this pass from
         // the affinity pass below.
         using (AddressRouter addressRouter = new AddressRouter(addresses,
                                                                router))
         {
            foreach (Result[] subjResults in addressRouter.UnmakeRoutes(domainAddresses,
                                                                        "UnmakeSubjectRoutes"))
            {
               results.AddRange(subjResults);
            }
         }

         if (unmakeAffinityAddresses != null)
         {
            // affinityAddresses is non-null whenever unmakeAffinityAddresses is, because the
            // latter is only assigned after the former is filled.
            using (AddressRouter addressRouter = new AddressRouter(affinityAddresses,
                                                                   router))
            {
               foreach (Result[] subjResults in addressRouter.UnmakeRoutes(unmakeAffinityAddresses,
                                                                           "unmaking affinity route"))
               {
                  results.AddRange(subjResults);
               }
            }
         }

         // The results of both passes are reported together under the same unmake prefix.
         if (results.Any(r => r != Result.Ok))
         {
            lock (syncRoot)
            {
               if (HasSubjects)
               {
                  ReportFailures(UnmakeRoutesFailed,
                                 results);
               }
            }
         }
      }

      /// <include file='docs.xml' path='docs/ClientServices/ManualRoutingSessionContext/UnmakeAllSubjectRoutes/*'/>
      public void UnmakeAllSubjectRoutes()
      {
         Address[] subjectAddresses;
         IList<RoutingQueryResult> subjectResults;
         Router router;
         List<Result> results;

         lock (syncRoot)
         {
            if (!HasSubjects)
            {
               return;
            }

            Domain[] domains = SubjectDomainMap?.Domains;
            if (domains == null)
            {
               return;
            }

            // The routes query runs inside the lock, so the lock is held for the whole query.
            using (RoutesQuery routesQuery = new RoutesQuery(QuerySubjects.BuildFromDomains(domains),
                                                             Context.RoutingContext))
            {
               subjectResults = routesQuery.Run();
            }

            List<RoutingQueryResult> resultsFiltered = new List<RoutingQueryResult>();

            // The query result is a tree. It is walked parent before child, and only entries whose
            // subject is routed are kept, so nested routed subjects are unrouted as well.
            foreach (RoutingQueryResult subjResult in PRIRORA.Routing.Remote.EnumerableExtensions.RoutingEnumerableExtensions.DeepTraverseParentToChild(subjectResults, r => r.SafeEnumerableOfNested))
            {
               if (subjResult.SubjectIsRouted)
               {
                  resultsFiltered.Add(subjResult);
               }
            }

            subjectResults = resultsFiltered;

            // Nothing is routed, so there is nothing to unmake and no message is sent.
            if (subjectResults.Count == 0)
            {
               return;
            }

            // Every mapped domain is a destination, so each routed subject is unrouted from all of
            // them.
            subjectAddresses = new Address[domains.Length];
            for (int maskIdx = 0; maskIdx < domains.Length; maskIdx++)
            {
               subjectAddresses[maskIdx] = domains[maskIdx].Address;
            }

            router = Context.RoutingContext;
         }

         results = new List<Result>();

         // The router's subjects are the addresses of the routed query results, not caller input.
         using (AddressRouter addressRouter = new AddressRouter(subjectResults.GetAddresses(),
                                                                 router))
         {
            foreach (Result[] subjResults in addressRouter.UnmakeRoutes(subjectAddresses,
                                                                        "UnmakeAllSubjectRoutes"))
            {
               results.AddRange(subjResults);
            }
         }

         if (results.Any(r => r != Result.Ok))
         {
            lock (syncRoot)
            {
               if (HasSubjects)
               {
                  ReportFailures(UnmakeRoutesFailed,
                                 results);
               }
            }
         }
      }

      /// <summary>
      /// Returns false, with a trace event and a client message, for a null or empty array. For a
      /// non-empty array it returns false if any element equals Address.FullyMasked, and true
      /// otherwise.
      /// </summary>
      private bool ValidateAddresses(Address[] addresses,
                                     string operation)
      {
         if (addresses == null)
         {
            string eventString = operation + ": provided domains are invalid";

            TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                   0,
                                   eventString);

            Context.SendMessage(new ErrorMsgEventArgs(eventString,
                                                      MsgAssignerArgs.StatusMessageDuration.Many));
            return false;
         }

         if (addresses.Length == 0)
         {
            string eventString = operation + ": no domains provided for routing";

            TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                   0,
                                   eventString);

            Context.SendMessage(new ErrorMsgEventArgs(eventString,
                                                      MsgAssignerArgs.StatusMessageDuration.Many));
            return false;
         }

         // All short-circuits at the first masked address; an array with none returns true.
         return addresses.All(address => !address.Equals(Address.FullyMasked));
      }


      /// <summary>
      /// Sends one message per failed Result rather than one summary. The count in each message is
      /// a running tally for that Result value, not the final total.
      /// </summary>
      private void ReportFailures(string operation,
                                  IEnumerable<Result> results)
      {
         Dictionary<Result, int> resultCounts = new Dictionary<Result, int>();
         foreach (Result result in results.WhereNotOk())
         {
            if (resultCounts.ContainsKey(result))
            {
               ++resultCounts[result];
            }
            else
            {
               resultCounts[result] = 1;
            }

            // For example, two equal failures followed by a different one produce messages with
            // counts 1, 2 and then 1.
            string eventString = $"{operation}: {result} (count {resultCounts[result]})";

            TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error,
                                   0,
                                   eventString);

            Context.SendMessage(new ErrorMsgEventArgs(eventString,
                                                      MsgAssignerArgs.StatusMessageDuration.Many));
         }
      }

      /// <summary>
      /// Returns one AddressedSubject per input subject, in input order, each built from the
      /// address of the affinity domain the registry returns for that subject. It returns an empty
      /// array when there are no input subjects.
      /// </summary>
      private IEnumerable<AddressedSubject> GetAffinitySubjects()
      {
         if (InputSubjects.Count > 0)
         {
            List<Domain> domains = new List<Domain>(InputSubjects.Count);

            foreach (AddressedSubject subject in InputSubjects)
            {
               // The shared registry is read once per subject. Callers invoke this under syncRoot
               // so InputSubjects stays stable while it is enumerated.
               domains.Add(NetManager.Instance.Domains.AffinityRegistry.Lookup(subject.Address));
            }

            if (domains.Count == 0)
            {
               return new AddressedSubject[0];
            }

            AddressedSubject[] addresses = new AddressedSubject[domains.Count];
            for (int indx = 0; indx < addresses.Length; indx++)
            {
               addresses[indx] = new AddressedSubject(domains[indx].Address);
            }

            if (addresses.Length != 0)
            {
               return addresses;
            }
         }

         return new AddressedSubject[0];
      }

      private IEnumerable<Address> GetAutoRoutableAddresses(AddressedSubject[] subjects,
                                                            bool replace)
      {
         if (subjects.Length != 0)
         {
            // The subjects are mapped to domains with the session's input IO style and style and
            // the GlobalCheckTransferPriority grouping mode, rather than the session's own mapper.
            SubjectDomainMap mainMap = new AutoRoutingSubjectsToDomainsMapper(Context).MapSubjectsToDomains(new SubjectCollection(subjects,
                                                                                                                                        InputSubjects.IOStyle,
                                                                                                                                        InputSubjects.Style,
                                                                                                                                        0,
                                                                                                                                        false,
                                                                                                                                        GroupingMode.GlobalCheckTransferPriority));
            List<Domain> domainCollection = new List<Domain>(subjects.Length);
            for (int indx = 0; indx < subjects.Length; indx++)
            {
               // Domains are collected in the same order as the subjects, one per subject, to
               // build the query's subject set.
               domainCollection.Add(mainMap.GetDomain(subjects[indx]));
            }

            // The replace flag is passed straight to the query. MakeRoutes sets it from its
            // ReplaceMode, while UnmakeSubjectRoutes always passes true.
            AutoRoutablesQuery query = new AutoRoutablesQuery(QuerySubjects.BuildFromDomains(domainCollection),
                                                              Context.RoutingContext,
                                                              replace);

            // Only each route's Target is kept, and these become the router subjects in the
            // callers' affinity passes. An empty result returns an empty array, which callers
            // treat as nothing to do.
            Address[] addresses = query.Run().Select(route => route.Target).ToArray();
            if (addresses.Length != 0)
            {
               return addresses;
            }
         }

         return new Address[0];
      }
   }
}
