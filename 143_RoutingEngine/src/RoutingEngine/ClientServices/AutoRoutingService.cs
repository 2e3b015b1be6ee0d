using System.ComponentModel.Composition;
using System.ServiceModel;

using PRIRORA.IONet;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Routing;
using PRIRORA.Routing.Remote.Routing.Server;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.Severity;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    ///   Wcf service responsible for making automated routes.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Single)]
    internal sealed class AutoRoutingService : RoutingServiceBase, IAutoRoutingService
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("AutoRoutingService");

        /// <summary>
        ///   Initializes the AutoRoutingService instance.
        /// </summary>
        public AutoRoutingService() : base("AutoRoutingService", traceSource)
        {
        }

        protected override ActivityPaneEditor CreateSessionContext(SubjectStyle style, int sessionId)
        {
            // Auto routing ignores the requested style and always maps through its own mapper.
            return new ActivityPaneEditor(this, sessionId, new AutoRoutingSubjectsToDomainsMapper(this));
        }

        public void MakeAutoRoute(Address[] addresses, int sessionId)
        {
            if (!this.TryGetSessionContext(sessionId, out var sessionContext))
                return;

            // No routing behaviour or outcome is used here, and nothing is remembered for repeat
            // routing.
            sessionContext.PublishClient(addresses);
        }

        /// <summary>
        ///   A class descriptor.
        /// </summary>
        /// <remarks>
        ///   Specialising a generic descriptor class at service level allows Mef to discover providers in an automated way.
        /// </remarks>
        // ReSharper disable once UnusedMember.Local
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<AutoRoutingService, IAutoRoutingService>
        {
        }
    }
}
