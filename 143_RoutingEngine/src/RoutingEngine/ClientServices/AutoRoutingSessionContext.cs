/*
 * Makes auto routes for one session. MakeAutoRoutes splits each auto route into a subject and a
 * target, then checks under the session lock that the session has subjects and that the targets
 * pass AreDomainsValid. It then builds the routes outside the lock through an AddressRouter. If
 * any route fails, it takes the lock again and hands the results to ReportFailedResults. That
 * method writes each failure to the trace source and to Context as a client message.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.RoutingEngine;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Methods associated with an auto routing session context.
    /// </summary>
    internal sealed class AutoRoutingSessionContext : BaseSession
    {
        /// <summary>
        /// Every trace line and client message written by this class begins with this prefix.
        /// </summary>
        private const string FailedToMakeRoutesMessage = "Failed to make route(s)";

        internal AutoRoutingSessionContext(
            PRIRORA.RoutingEngine.ClientServices.ISessionContext context,
            int sessionId,
            PRIRORA.RoutingEngine.ClientServices.Subjects.SubjectsToDomainsMapper subjectsToDomainsMapper)
            : base(context, sessionId, subjectsToDomainsMapper)
        {
        }

        #region Command Methods

        /// <summary>
        /// Makes the specified auto routes.
        /// </summary>
        /// <param name="autoRoutes">The auto routes.</param>
        /// <returns><c>true</c> if all routes were made, <c>false</c> otherwise.</returns>
        public bool MakeAutoRoutes(PRIRORA.Routing.Remote.Querying.AutoRoute[] autoRoutes)
        {
            // Subjects and targets are parallel arrays: subjects[i] and targets[i] come from the
            // same auto route, so their order must stay matched.
            PRIRORA.IONet.Address[] subjects = autoRoutes.Select(autoRoute => autoRoute.Subject).ToArray();
            PRIRORA.IONet.Address[] targets = autoRoutes.Select(autoRoute => autoRoute.Target).ToArray();
            PRIRORA.RoutingEngine.Router router;

            lock (syncRoot)
            {
                if (!HasSubjects)
                {
                    return false;
                }
                if (!AreDomainsValid(targets, FailedToMakeRoutesMessage))
                {
                    return false;
                }

                // The router is read under the lock so that the routing below can run without
                // holding syncRoot.
                router = Context.RoutingContext;
            }
            var result = new List<PRIRORA.RoutingEngine.Result>();

            using (var addressRouter = new PRIRORA.RoutingEngine.ClientServices.Routing.AddressRouter(targets, router))
            {
                result.AddRange(addressRouter.MakeRoutes(subjects, null));
            }
            // An empty result list counts as success, because Any returns false on no elements.
            bool anyFailed = result.Any(r => r != PRIRORA.RoutingEngine.Result.Ok);

            if (anyFailed)
            {
                lock (syncRoot)
                {
                    // The lock was released while routing ran, so subjects are checked again
                    // before failures are reported against this session.
                    if (HasSubjects)
                    {
                        ReportFailedResults(FailedToMakeRoutesMessage, result);
                    }
                }
            }
            return !anyFailed;
        }

        /// <summary>
        /// Determines whether the specified domains are valid.
        /// </summary>
        /// <param name="domains">The domains.</param>
        /// <param name="message">The error message prefix.</param>
        /// <returns>True if domains are valid, false otherwise.</returns>
        private bool AreDomainsValid(PRIRORA.IONet.Address[] domains, string message)
        {
            // A null or empty domain list is traced and sent to the client as an error; a fully
            // masked domain is only rejected by the check at the end.
            if (domains == null)
            {
                string text = message + ": provided domains are invalid";
                ((System.Diagnostics.TraceSource)TraceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    text);
                Context.SendMessage(
                    new PRIRORA.NetworkTypes.ErrorMsgEventArgs(
                        text,
                        PRIRORA.NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Moderate));
                return false;
            }
            if (domains.Length == 0)
            {
                string text = message + ": no domains provided for routing";
                ((System.Diagnostics.TraceSource)TraceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    text);
                Context.SendMessage(
                    new PRIRORA.NetworkTypes.ErrorMsgEventArgs(
                        text,
                        PRIRORA.NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Moderate));
                return false;
            }

            // Any domain equal to Address.FullyMasked makes the whole set invalid, and this
            // returns false without a message.
            return domains.All(address => !address.Equals(PRIRORA.IONet.Address.FullyMasked));
        }

        /// <summary>
        /// Checks result for invalid results.
        /// </summary>
        /// <param name="message">
        /// Error message to be packaged with invalid results.
        /// </param>
        /// <param name="results">Routing results.</param>
        private void ReportFailedResults(string message, IEnumerable<PRIRORA.RoutingEngine.Result> results)
        {
            var resultCounts = new Dictionary<PRIRORA.RoutingEngine.Result, int>();
            // The tally is kept per result value, so each failing result gets its own message
            // rather than one summary.
            foreach (PRIRORA.RoutingEngine.Result r in results.WhereNotOk())
            {
                if (resultCounts.ContainsKey(r))
                {
                    ++resultCounts[r];
                }
                else
                {
                    resultCounts[r] = 1;
                }

                // The count is the running tally at this point. For example, results [Ok, X, X]
                // give two messages for X, "count 1" and then "count 2".
                string text = string.Format("{0}: {1} (count {2})", message, r, resultCounts[r]);
                ((System.Diagnostics.TraceSource)TraceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    text);
                Context.SendMessage(
                    new PRIRORA.NetworkTypes.ErrorMsgEventArgs(
                        text,
                        PRIRORA.NetworkTypes.MsgAssignerArgs.StatusMessageDuration.Moderate));
            }
        }

        #endregion
    }
}
