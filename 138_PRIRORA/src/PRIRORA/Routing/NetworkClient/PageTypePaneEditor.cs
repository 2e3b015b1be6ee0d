/*
 * Drives an auto-route trigger switch. On construction it queues a connection to a remote query
 * service and a remote routing service, each registered with a callback that reports back into
 * this editor. Query results arriving through those callbacks store a subject and its routable
 * addresses, then either switch the legends to an auto-route label or show the inactive legends.
 * Pressing the trigger sends the stored addresses to the routing service. Remote calls made by
 * TriggerInput, HandleQueryResults and StartAutoRouteQuery go through one action queue, and
 * TriggerInput and HandleQueryResults do nothing until both connections are configured.
 */
namespace PRIRORA.Routing.NetworkClient
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using AssignerLib;
    using IONet;
    using NetworkTypes;
    using RemotingFramework;
    using Routing.Remote;
    using Routing.Remote.Querying;
    using Routing.Remote.Routing;
    using Severity;
    using UtilsLib;

    internal sealed class PageTypePaneEditor : TriggerSwitchAssignerFunction
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("ViewModel.Routing.AutoRoutingTriggerSwitchAssignerFunction");

        private const string AutoRouteShortLegend = "AuRt";

        private const string AutoRouteString = "Auto-route";

        /// <summary>
        /// Short and long legends shown when no auto-route is available, in the same pair order as
        /// the active legends.
        /// </summary>
        private static readonly string[] autoRouteOff = {"None", "No auto-route"};

        private IAccessesService<IAutoRouteQueryService> autoRouteQueryService;

        private IAccessesService<IAutoRoutingService> autoRoutingService;

        private readonly PcActionQueue autoRoutePcActionQueue;

        /// <summary>
        /// Stays false if ConnectToServices throws, which leaves TriggerInput and
        /// HandleQueryResults permanently inert for this instance.
        /// </summary>
        private bool autoRoutingEnabled;

        public PageTypePaneEditor(string valuesDisposed)
            : base(valuesDisposed, AssignerRegularity.NonVolatile, 0, 0, LedStatus.Blue, LedStatus.Yellow, null)
        {
            IncludeRoutingSubjectNameInLegend = true;

            // Connecting is queued rather than done inline, so the constructor does not block on
            // remote setup and later queued calls share the same queue.
            autoRoutePcActionQueue = new PcActionQueue($"AutoRouting({Id})", TraceSource, ThreadPriority.Normal);
            autoRoutePcActionQueue.EnqueueTask(ConnectToServices);
        }

        /// <summary>
        /// Returns true for any non-null collection holding at least one subject, not only for
        /// exactly one.
        /// </summary>
        private static bool IsSingleSubject(SubjectCollection subjectCollection)
        {
            return subjectCollection != null && subjectCollection.Count > 0;
        }

        private void ConnectToServices()
        {
            try
            {
                autoRouteQueryService = ServiceConnector.ConfigureConnectionToRemoteService<IAutoRouteQueryService,
                    IQueryServiceCallback, QueryServiceCallback>(new QueryServiceCallback(this));

                autoRoutingService = ServiceConnector.ConfigureConnectionToRemoteService<IAutoRoutingService,
                    IRoutingServiceCallback, RoutingServiceCallback>(new RoutingServiceCallback(this));

                // Set only after both connections are configured, so a failure in either leaves
                // the flag false.
                autoRoutingEnabled = true;
            }
            catch (Exception ex)
            {
                // The failure is only traced; the editor keeps running with auto-routing disabled.
                TraceSource.TraceEvent(TraceEventType.Error, 0, "ConnectToServices: {0}",ex);
            }
        }

        private Subject AutoRoutingSubject { get; set; }

        private Address[] AutoRoutableAddresses { get; set; }

        public bool IncludeRoutingSubjectNameInLegend { get; set; }

        protected override void TriggerInput()
        {
            if (!autoRoutingEnabled)
            {
                return;
            }

            // Taking a local copy means a later AutoRouteQueryRemoved, which nulls the property,
            // cannot change what the queued task sends.
            var addresses = AutoRoutableAddresses;
            if (addresses != null)
            {
                // ToArray copies the addresses again, so the remote call gets its own array.
                autoRoutePcActionQueue.EnqueueTask(() => autoRoutingService.AccessService(_ => _.MakeAutoRoute(addresses.ToArray(), int.MinValue)));
            }
        }

        public void HandleQueryResults(SubjectCollection subjectCollection)
        {
            if (!autoRoutingEnabled)
            {
                return;
            }

            autoRoutePcActionQueue.EnqueueTask(
                () =>
                    {
                        // A null or empty collection shows the inactive legends and opens no
                        // session.
                        if (!IsSingleSubject(subjectCollection))
                        {
                            SetUiToInactiveState();
                            return;
                        }

                        try
                        {
                            // A false result from the query session stops here, so the routing
                            // session is only started after the query session has started.
                            if (!autoRouteQueryService.AccessService(
                                _ =>
                                {
                                    if (!_.StartSession(subjectCollection, int.MinValue))
                                    {
                                        SetUiToInactiveState();
                                        return false;
                                    }

                                    return true;
                                }))
                            {
                                return;
                            }

                            autoRoutingService.AccessService(
                                _ =>
                                {
                                    // A failed routing session start also shows the inactive
                                    // legends, even though the query session is already running.
                                    if (!_.StartSession(subjectCollection, int.MinValue))
                                    {
                                        SetUiToInactiveState();
                                    }
                                });
                        }
                        catch (Exception ex)
                        {
                            // Only the exception message is traced, not the stack trace.
                            TraceSource.TraceEvent(TraceEventType.Error, 0, "ProcessInputSubjects: {0}", ex.Message);
                        }
                    });
        }

        private void StartAutoRouteQuery()
        {
            // The subject is read before queueing, so the task uses the subject current at call
            // time even if it is replaced before the task runs.
            var autoRoutingSubject = AutoRoutingSubject;
            if (autoRoutingSubject == null)
            {
                return;
            }

            autoRoutePcActionQueue.EnqueueTask(
                () => autoRouteQueryService.AccessService(
                    _ =>
                    {
                        var subjectName = _.GetSubjectName(autoRoutingSubject);
                        // With no name the legends and validity are left as they are.
                        if (subjectName == null)
                        {
                            TraceSource.TraceEvent(TraceEventType.Error, 0,
                                "Session has started, but auto-routing function could not be enabled.");
                            return false;
                        }

                        var legendCompactor = new AutoRoutingLegendCompactor(subjectName);
                        // IncludeRoutingSubjectNameInLegend is set true in the constructor, so by
                        // default the long legend is "Auto-route" followed by a space and the
                        // compactor's text.
                        var legend = IncludeRoutingSubjectNameInLegend
                            ? string.Format("{0} {1}", AutoRouteString, legendCompactor)
                            : AutoRouteString;
                        SetValidity(true);
                        // The pair is the short legend "AuRt" and the long legend, matching the
                        // two entries of autoRouteOff.
                        ReplaceLegends(new[] {AutoRouteShortLegend, legend}, true);
                        return true;
                    }));
        }

        private void SetUiToInactiveState()
        {
            SetValidity(false);
            ReplaceLegends(autoRouteOff, true);
        }

        private void AutoRouteQueryResults(Subject subject, IEnumerable<Address> addresses)
        {
            // The subject is stored even when null, so a later StartAutoRouteQuery returns early
            // until a real subject arrives.
            AutoRoutingSubject = subject;

            if (subject == null)
            {
                SetUiToInactiveState();
                return;
            }

            AutoRouteQueryResults(addresses);
        }

        private void AutoRouteQueryResults(IEnumerable<Address> addresses)
        {
            // ToArray throws on a null sequence, so after this line the array is non-null and only
            // the empty check can hit.
            AutoRoutableAddresses = addresses.ToArray();
            if (AutoRoutableAddresses == null || AutoRoutableAddresses.Length == 0)
            {
                SetUiToInactiveState();
                return;
            }

            // Reuses the stored AutoRoutingSubject, so refreshed results, which pass no subject,
            // relabel using the subject from the last full result.
            StartAutoRouteQuery();
        }

        private void AutoRouteQueryRemoved()
        {
            // Clearing the addresses makes TriggerInput send nothing until new results arrive.
            AutoRoutableAddresses = null;
            SetUiToInactiveState();
        }

        #region Nested type: QueryServiceCallback

        private class QueryServiceCallback : ServiceCallback<IAutoRouteQueryService>, IQueryServiceCallback
        {
            private readonly PageTypePaneEditor parent;

            public QueryServiceCallback(PageTypePaneEditor parent)
            {
                this.parent = parent;
            }

            void IQueryServiceCallback.ProcessMessage(MsgEventArgs args)
            {
                parent.SendMessage(args);
            }

            void IQueryServiceCallback.HandleQueryResults(SubjectCollection subjectCollection,
                SubjectAndQueryResults[] subjectAndQueryResultsArray, int id)
            {
                // Pairs result i with subject i of a fresh clone of the collection, so both must
                // be in the same order and the collection must have at least as many subjects as
                // there are results.
                for (var i = 0; i < subjectAndQueryResultsArray.Length; i++)
                {
                    // Each pair overwrites the stored subject and addresses, so with several
                    // results the last pair decides the final state; this runs on the callback's
                    // own thread, not the action queue.
                    parent.AutoRouteQueryResults(subjectCollection.CloneSubjects()[i],
                        subjectAndQueryResultsArray[i].QueryResults.GetAddresses());
                }
            }

            void IQueryServiceCallback.HandleRefreshedResults(SubjectAndQueryResults[] subjectAndQueryResultsArray, int id)
            {
                // Only the first refreshed result is used; an empty array changes nothing.
                var subject = subjectAndQueryResultsArray.FirstOrDefault();
                if (subject != null)
                {
                    parent.AutoRouteQueryResults(subject.QueryResults.GetAddresses());
                }
            }

            void IQueryServiceCallback.HandleRemovedResults(SubjectAndQueryResults[] subjectAndQueryResultsArray, int id)
            {
                // The removed results are not inspected; any removal clears the addresses and
                // shows the inactive legends.
                parent.AutoRouteQueryRemoved();
            }

            void IQueryServiceCallback.HandleRefreshedSubjects(SubjectCollection subjects, int id)
            {
            }

            void IQueryServiceCallback.HandleIsSessionBusyChanged(bool isBusy, int id)
            {
            }
        }

        #endregion

        #region Nested type: RoutingServiceCallback

        private class RoutingServiceCallback : ServiceCallback<IAutoRoutingService>, IRoutingServiceCallback
        {
            private readonly PageTypePaneEditor parent;

            public RoutingServiceCallback(PageTypePaneEditor parent)
            {
                this.parent = parent;
            }

            void IRoutingServiceCallback.ProcessMessage(MsgEventArgs args)
            {
                // Service messages are forwarded unchanged through the editor's own SendMessage.
                parent.SendMessage(args);
            }
        }

        #endregion
    }
}
