using System;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Provides an event-based interface to send all messages to clients.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(
         InstanceContextMode = System.ServiceModel.InstanceContextMode.PerSession,
         ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Single)]
    internal sealed class AutoRoutingSessionService
        : BaseService<AutoRoutingSessionContext, PRIRORA.Routing.Remote.Routing.IRoutingServiceCallback>,
          PRIRORA.Routing.Remote.Routing.IAutoRoutingService,
          PRIRORA.Routing.Remote.Routing.IRoutingService,
          PRIRORA.Routing.Remote.IMultipleSessionService,
          PRIRORA.NetworkUtils.Platform.IKeepAlive,
          PRIRORA.RemotingFramework.ISubscribesServiceCallbacks
    {
        /// <summary>
        /// The trace source
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource traceSource =
            new PRIRORA.Severity.SeverityTraceSource("AutoRoutingService");

        /// <summary>
        /// Initializes a new instance of the <see cref = "AutoRoutingSessionService" /> class.
        /// </summary>
        public AutoRoutingSessionService()
            : base("AutoRoutingService", traceSource)
        {
        }

        /// <summary>
        /// Receives and processes a message from a remote client type.
        /// </summary>
        /// <param name="message">The message to be sent to remote client types.</param>
        public override void SendMessage(PRIRORA.NetworkTypes.MsgEventArgs message)
        {
            // The message is captured in a small object so its Send method can be passed as the
            // per-callback action; each subscribed client callback receives the same message
            // instance.
            var messageBroadcast = new MessageBroadcast {Message = message};
            // Broadcasting goes through the base class, which decides which client callbacks are
            // reached.
            MakeAnnouncement(messageBroadcast.Send);
        }

        /// <summary>
        /// Called by the base class to create the context for a new session; the subject style is
        /// not used here, since auto routing always maps subjects through the auto routing mapper.
        /// </summary>
        protected override AutoRoutingSessionContext CreateSession(
            PRIRORA.Routing.Remote.SubjectStyle subjectStyle,
            int sessionId)
        {
            // The context receives this service so it can send status messages back to clients and
            // reach the routing context.
            var autoRoutingSessionContext = new AutoRoutingSessionContext(
                this,
                sessionId,
                new PRIRORA.RoutingEngine.ClientServices.Subjects.AutoRoutingSubjectsToDomainsMapper(this));
            return autoRoutingSessionContext;
        }

        #region IAutoRoutingService Members

        /// <summary>
        /// Makes the auto routes.
        /// </summary>
        /// <param name="autoRoutes">The auto routes.</param>
        /// <param name="sessionId">The session id.</param>
        public void MakeAutoRoute(PRIRORA.Routing.Remote.Querying.AutoRoute[] autoRoutes, int sessionId)
        {
            // Exceptions are logged and swallowed so a failing request never faults the
            // per-session WCF channel; the client receives no result from this call.
            try
            {
                // The debug name is set for the duration of the call and always cleared in the
                // finally block, so a pooled thread never keeps a stale name.
                PRIRORA.UtilsLib.ThreadManager.AddAndSetDebugName("AutoRoutingService.MakeAutoRoute");
                AutoRoutingSessionContext sessionContext;
                // An unknown session id is silently ignored; no message is sent to the client.
                if (TryGetSession(sessionId, out sessionContext))
                {
                    // The boolean result is discarded; failures reach the client only as status
                    // messages raised inside the context.
                    sessionContext.MakeAutoRoutes(autoRoutes);
                }
            }
            catch (Exception ex)
            {
                ((System.Diagnostics.TraceSource)traceSource).TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    string.Format("MakeAutoRoute: Encountered exception: {0}", ex));
            }
            finally
            {
                // Runs on every path, including after an exception, to pair with the name set at
                // the start.
                PRIRORA.UtilsLib.ThreadManager.ClearDebugName();
            }
        }

        #endregion

        /// <summary>
        /// The auto routing service descriptor
        /// </summary>
        [System.ComponentModel.Composition.Export(typeof (PRIRORA.RemotingFramework.IDescribesService))]
        private class AutoRoutingServiceDescriptor : PRIRORA.RemotingFramework.ServiceDescriptor
                                                    <
                                                        AutoRoutingSessionService,
                                                        PRIRORA.Routing.Remote.Routing.IAutoRoutingService
                                                    >
        {
        }

        /// <summary>
        /// Holds the message for a single broadcast so the callback delegate needs no closure over
        /// the method argument.
        /// </summary>
        private sealed class MessageBroadcast
        {
            public PRIRORA.NetworkTypes.MsgEventArgs Message;

            /// <summary>
            /// Sends the message to the specified callback.
            /// </summary>
            /// <param name="callback">The client callback.</param>
            internal void Send(PRIRORA.Routing.Remote.Routing.IRoutingServiceCallback callback)
            {
                // Called once per client callback by the broadcast; an exception from one callback
                // is handled by the caller of this delegate, not here.
                callback.ProcessMessage(this.Message);
            }
        }
    }
}
