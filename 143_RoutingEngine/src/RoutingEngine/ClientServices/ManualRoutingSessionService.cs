using System;
using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Provides the client functions relating to manual routes.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(
         InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession,
         ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Single)]
    internal sealed class ManualRoutingSessionService
        : ManualRoutingSessionServiceBase,
          PRIRORA.Routing.Remote.Routing.IManualRoutingService,
          PRIRORA.Routing.Remote.Routing.IRoutingService,
          PRIRORA.Routing.Remote.IMultipleSessionService,
          PRIRORA.NetworkUtils.Platform.IKeepAlive,
          PRIRORA.RemotingFramework.ISubscribesServiceCallbacks
    {
        /// <summary>
        /// The most recent addresses per signal type.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<PRIRORA.IONet.Signals, PRIRORA.IONet.Address[]> mostRecentAddresses;

        /// <summary>
        /// Used for every manual route request, so one failing route does not stop the others in
        /// the same request.
        /// </summary>
        private const PRIRORA.RoutingEngine.FailurePolicy DefaultFailurePolicy =
            PRIRORA.RoutingEngine.FailurePolicy.Abort;

        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource traceSource =
            new PRIRORA.Severity.SeverityTraceSource("ManualRoutingService");

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualRoutingSessionService"/> class.
        /// </summary>
        public ManualRoutingSessionService()
            : base("ManualRoutingService", traceSource)
        {
            // Filled only by successful MakeRoutes calls and lives for the lifetime of this
            // per-session service instance; access is single-threaded because of
            // ConcurrencyMode.Single.
            this.mostRecentAddresses = new System.Collections.Generic.Dictionary<PRIRORA.IONet.Signals, PRIRORA.IONet.Address[]>();
        }

        #endregion

        #region Public Methods and Operators

        #region IManualRoutingService Members

        /// <summary>
        /// Creates the per-session context, mapping subjects to domains according to the session's
        /// subject style.
        /// </summary>
        protected override ManualRoutingSessionContext CreateSession(
            PRIRORA.Routing.Remote.SubjectStyle subjectStyle,
            int sessionId)
        {
            var manualRoutingSessionContext = new ManualRoutingSessionContext(
                this,
                sessionId,
                SubjectStyleExtensions.CreateSubjectsToDomainsMapper(subjectStyle, this));
            return manualRoutingSessionContext;
        }

        /// <summary>
        /// Makes the specified routes to the provided <paramref name="addresses"/>.
        /// </summary>
        /// <param name="addresses">The domains.</param>
        /// <param name="replace">if set to <c>true</c> [replace].</param>
        /// <param name="operationId">The operation id.</param>
        /// <param name="makeAffinityRoute">if set to <c>true</c> [make affinity route].</param>
        /// <param name="sessionId">The session id.</param>
        /// <returns><c>true</c> if all routes made, <c>false</c> otherwise.</returns>
        public bool MakeRoutes(
            PRIRORA.IONet.Address[] addresses,
            bool replace,
            int operationId,
            bool makeAffinityRoute,
            int sessionId)
        {
            // Exceptions are logged and swallowed; the method then returns false, as for an
            // unknown session.
            try
            {
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("ManualRoutingService.MakeRoutes");
                ManualRoutingSessionContext autoRoutingSessionContext;
                // A session id with no context returns false without any message to the client.
                if (this.TryGetSession(sessionId, out autoRoutingSessionContext))
                {
                    // The replace flag selects between Replace and Satisfy; affinity routing is
                    // passed through as given.
                    var success = autoRoutingSessionContext.MakeRoutes(
                        addresses,
                        new PRIRORA.RoutingEngine.RoutingBehaviour(
                            DefaultFailurePolicy,
                            replace
                                ? PRIRORA.RoutingEngine.ReplaceMode.All
                                    : PRIRORA.RoutingEngine.ReplaceMode.None,
                            makeAffinityRoute));

                    // Addresses are remembered only after a fully successful request, so a later
                    // reuse never repeats a target set that failed.
                    if (success)
                    {
                        // A null addresses array would throw here and be logged, turning a success
                        // into a false result.
                        this.StoreMostRecentAddresses(addresses);
                    }

                    return success;
                }
            }
            catch (Exception ex)
            {
                ((System.Diagnostics.TraceSource)traceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    string.Format("MakeRoutes: Encountered exception: {0}", ex));
            }
            finally
            {
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
            // Reached on an unknown session and after a logged exception.
            return false;
        }

        /// <summary>
        /// Makes the routes between the provided subject and the domains previously provided
        /// to routing engine.
        /// </summary>
        /// <param name="operationId">The operation id.</param>
        /// <param name="sessionId">The ID of client model (AutoRouter, WidgetCode, etc) singleton.</param>
        /// <returns></returns>
        public bool MakeRoutesToMostRecentAddresses(int operationId, int sessionId)
        {
            // Same handling as MakeRoutes: exceptions are logged and the result is false.
            try
            {
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("ManualRoutingService.MakeRoutesToMostRecentAddresses");
                ManualRoutingSessionContext autoRoutingSessionContext;
                if (this.TryGetSession(sessionId, out autoRoutingSessionContext))
                {
                    // Without at least one subject there is no signal type to look up, so nothing
                    // is routed.
                    if (autoRoutingSessionContext.MappedSubjects.Count == 0)
                    {
                        return false;
                    }
                    // Only the first subject decides the signal type used to find the remembered
                    // addresses.
                    PRIRORA.Routing.Remote.Subject subject =
                        SequenceExtensions.ToNewArray<PRIRORA.Routing.Remote.Subject>(
                            autoRoutingSessionContext.MappedSubjects)[0];
                    PRIRORA.IONet.Domains.Domain domain =
                        RoutingSubjectToDomainConverter.Instance.ConvertSubjectToDomain(subject);

                    // A subject with no domain, or one whose domain carries no signals, cannot be
                    // matched to stored addresses and returns false.
                    if (domain == null)
                    {
                        return false;
                    }
                    var signalsDomain = domain as PRIRORA.IONet.ICarriesSignals;

                    if (signalsDomain != null)
                    {
                        PRIRORA.IONet.Signals signals = signalsDomain.CarriedSignals;
                        // Addresses are looked up by the signal type of the subject's domain,
                        // matching how StoreMostRecentAddresses keyed them by the first address's
                        // signal.
                        if (this.mostRecentAddresses.TryGetValue(signals, out PRIRORA.IONet.Address[] domains))
                        {
                            // Reuse always satisfies rather than replaces and never makes affinity
                            // routes, whatever the earlier request asked for; a success stores the
                            // same addresses again.
                            return this.MakeRoutes(domains, false, operationId, false, sessionId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ((System.Diagnostics.TraceSource)traceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    string.Format("MakeRoutesToMostRecentAddresses: Encountered exception: {0}", ex));
            }
            finally
            {
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
            // Reached when the session is unknown, no stored addresses exist for the signal type,
            // or an exception was logged.
            return false;
        }

        // Unroute all routes from the subject managed by the indicated instance of RoutingEngine.
        /// <summary>
        /// Unmakes all the routes from the subject managed by the indicated instance of routing engine.
        /// </summary>
        /// <param name="sessionId">The ID of client model (AutoRouter, WidgetCode, etc) singleton.</param>
        public void UnmakeAllSubjectRoutes(int sessionId)
        {
            // Same pattern as the other commands: unknown sessions are ignored and exceptions are
            // logged without reaching the client.
            try
            {
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("ManualRoutingService.UnmakeAllSubjectRoutes");
                ManualRoutingSessionContext autoRoutingSessionContext;
                if (this.TryGetSession(sessionId, out autoRoutingSessionContext))
                {
                    autoRoutingSessionContext.UnmakeAllSubjectRoutes();
                }
            }
            catch (Exception ex)
            {
                ((System.Diagnostics.TraceSource)traceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    string.Format("UnmakeAllSubjectRoutes: Encountered exception: {0}", ex));
            }
            finally
            {
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
        }

        #endregion

        #region Service methods

        // Unroute all routes indicated by the input addresses(as modified by RoutingEngine.MaskedTokenUnion() and RoutingEngine.MaskedMaskUnion()) from the subject managed
        // by indicated instance of RoutingEngine.

        /// <summary>
        /// Unmakes the subject routes.
        /// </summary>
        /// <param name="addresses">The addresses.</param>
        /// <param name="unmakeAffinityRoutes">if set to <c>true</c> [unmake affinity routes].</param>
        /// <param name="sessionId">The ID of client model (AutoRouter, WidgetCode, etc) singleton.</param>
        public void UnmakeSubjectRoutes(PRIRORA.IONet.Address[] addresses, bool unmakeAffinityRoutes, int sessionId)
        {
            // Exceptions are logged and swallowed; the client receives no result from this call.
            try
            {
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("ManualRoutingService.UnmakeSubjectRoutes");
                ManualRoutingSessionContext autoRoutingSessionContext;
                if (this.TryGetSession(sessionId, out autoRoutingSessionContext))
                {
                    autoRoutingSessionContext.UnmakeSubjectRoutes(addresses, unmakeAffinityRoutes);
                }
            }
            catch (Exception ex)
            {
                ((System.Diagnostics.TraceSource)traceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    string.Format("UnmakeSubjectRoutes: Encountered exception: {0}", ex));
            }
            finally
            {
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
        }

        // Unroute the one route indicated by the input address(as modified by RoutingEngine.MaskedTokenUnion() and RoutingEngine.MaskedMaskUnion()).

        /// <summary>
        /// Unmakes the routes.
        /// </summary>
        /// <param name="addresses">The addresses.</param>
        /// <param name="sessionId">The session id.</param>
        public void UnmakeRoutes(PRIRORA.IONet.Address[] addresses, int sessionId)
        {
            // Exceptions are logged and swallowed; the client receives no result from this call.
            try
            {
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("ManualRoutingService.UnmakeRoutes");
                ManualRoutingSessionContext autoRoutingSessionContext;
                if (this.TryGetSession(sessionId, out autoRoutingSessionContext))
                {
                    autoRoutingSessionContext.UnmakeRoutes(addresses);
                }
            }
            catch (Exception ex)
            {
                ((System.Diagnostics.TraceSource)traceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    string.Format("UnmakeRoutes: Encountered exception: {0}", ex));
            }
            finally
            {
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
        }

        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// Keeps one address set per signal type; a newer successful request for the same type
        /// overwrites the older one.
        /// </summary>
        private void StoreMostRecentAddresses(PRIRORA.IONet.Address[] addresses)
        {
            // An empty array has no first address to take the signal type from, so nothing is
            // stored.
            if (addresses.Length == 0)
            {
                return;
            }

            // Only the first address decides the key, so all addresses in one request are treated
            // as one signal type.
            PRIRORA.IONet.Signals network = addresses[0].SignalOfAddress();
            // Addresses whose signal type is Illegal are never stored, so they cannot be reused
            // later.
            if (network != PRIRORA.IONet.Signals.None)
            {
                // The caller's array is stored by reference, not copied.
                this.mostRecentAddresses[network] = addresses;
            }
        }

        #endregion

        /// <summary>
        /// The manual routing service descriptor
        /// </summary>
        [System.ComponentModel.Composition.Export(typeof(PRIRORA.RemotingFramework.IDescribesService))]
        private class ManualRoutingServiceDescriptor : PRIRORA.RemotingFramework.ServiceDescriptor
                                                         <ManualRoutingSessionService, PRIRORA.Routing.Remote.Routing.IManualRoutingService>
        {
        }
    }
}
