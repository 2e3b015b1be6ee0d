/*
 * Per-session WCF service that makes and removes routes for a client, handing each request to the
 * ActivityPaneEditor found by session id and doing nothing, or returning false, when that session
 * does not exist. Each successful route request is remembered under the signal type of its first
 * address. MakeRoutesToMostRecentAddresses then replays the last remembered addresses for the
 * signal type carried by the domain of the session's first mapped subject. Session contexts get a
 * subjects mapper chosen from the session's subject style.
 */
using System.ComponentModel.Composition;
using System.ServiceModel;
using System.Collections.Generic;

using PRIRORA.IONet;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Routing;
using PRIRORA.Routing.Remote.Routing.Server;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.Severity;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    ///   Wcf service responsible for making and unmaking routes.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Single)]
    internal sealed class ManualRoutingService : RoutingServiceBase, IManualRoutingService
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ManualRoutingService");

        /// <summary>
        ///   Initializes a new ManualRoutingService instance.
        /// </summary>
        public ManualRoutingService() : base("ManualRoutingService", traceSource)
        {
            // The history belongs to one service instance, so with per-session instancing each
            // client session keeps its own; with Single concurrency mode only one call at a time
            // touches it.
            this.lastAddressesBySignals = new Dictionary<Signals, Address[]>();
        }

        protected override ActivityPaneEditor CreateSessionContext(SubjectStyle style, int sessionId)
        {
            // The subject style picks the mapper; a style of None makes this throw, and the
            // exception leaves the session start that called it.
            return new ActivityPaneEditor(this, sessionId, style.CreateSubjectsMapper(this));
        }

        public bool MakeRoutes(Address[] addresses, bool replace, int operationId, bool makeAffinityRoute, int sessionId)
        {
            if (!this.TryGetSessionContext(sessionId, out var sessionContext)) 
                return false;

            // The replace flag selects ReplaceRoutesToSource instead of Default, and failed routes
            // use the QueueTask failure policy.
            bool succeeded = sessionContext.PublishClient(addresses,
                new RoutingBehaviour(RoutesFailurePolicy, replace ? ReplaceMode.ReplaceRoutesToSource : ReplaceMode.Default, makeAffinityRoute));

            // Only addresses whose publish succeeded become the replay target for their signal
            // type.
            if (succeeded)
                this.RememberAddresses(addresses);
            return succeeded;
        }

        public bool MakeRoutesToMostRecentAddresses(int operationId, int sessionId)
        {
            if (!this.TryGetSessionContext(sessionId, out var sessionContext)) 
                return false;

            // MappedSubjects is null when the session has no subjects, as for a session that
            // ended or never began.
            if (sessionContext.MappedSubjects == null || sessionContext.MappedSubjects.Count == 0)
                return false;

            // Only the first subject decides which signal type is replayed, whatever the other
            // subjects carry.
            var subject = sessionContext.MappedSubjects.CloneSubjects()[0];
            var domain = RoutingSubjectToDomainConverter.Instance.ConvertSubjectToDomain(subject);

            if (domain == null)
                return false;

            // A domain that carries no signals, or whose signal type has no remembered addresses,
            // yields false without routing anything.
            if (domain is ICarriesSignals signalCarrier)
            {
                var signals = signalCarrier.CarriedSignals;
                // The replay runs with replace and affinity off; when it succeeds,
                // RememberAddresses stores the same array again.
                if (this.lastAddressesBySignals.TryGetValue(signals, out var lastAddresses))
                    return this.MakeRoutes(lastAddresses, false, operationId, false, sessionId);                
            }

            return false;
        }

        public void UnmakeAllSubjectRoutes(int sessionId)
        {
            if (!this.TryGetSessionContext(sessionId, out var sessionContext)) 
                return;

            sessionContext.DisableCommand();
        }

        public void UnmakeSubjectRoutes(Address[] addresses, bool unmakeAffinityRoutes, int sessionId)
        {
            if (!this.TryGetSessionContext(sessionId, out var sessionContext)) return;

            sessionContext.CopyRegistry(addresses, unmakeAffinityRoutes);
        }

        public void UnmakeRoutes(Address[] addresses, int sessionId)
        {
            if (!this.TryGetSessionContext(sessionId, out var sessionContext)) return;

            sessionContext.DisableStub(addresses);
        }

        private void RememberAddresses(Address[] addresses)
        {
            // An empty request is skipped, so it cannot overwrite the addresses remembered
            // earlier.
            if (addresses.Length == 0) return;

            // The first address alone keys the whole array, and a key of Signals.None is never
            // stored; a later success with the same signal type replaces the earlier entry.
            var signals = addresses[0].SignalOfAddress();
            if (signals != Signals.None)
                this.lastAddressesBySignals[signals] = addresses;
        }

        /// <summary>
        ///   A class descriptor.
        /// </summary>
        /// <remarks>
        ///   Specialising a generic descriptor class at service level allows Mef to discover providers in an automated way.
        /// </remarks>
        // ReSharper disable once UnusedMember.Local
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<ManualRoutingService, IManualRoutingService>
        {
        }

        private readonly Dictionary<Signals, Address[]> lastAddressesBySignals;
        private const FailurePolicy RoutesFailurePolicy = FailurePolicy.QueueTask;

    }
}
