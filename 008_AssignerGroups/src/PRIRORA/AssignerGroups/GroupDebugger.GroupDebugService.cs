/*
 * Exposes the GroupDebugger singleton to clients over WCF, with one service instance per session.
 * Subscribe captures the caller's operation context and attaches handlers to the debugger's status
 * and node-data events. Each handler fetches that client's callback channel and forwards the
 * update. This is how answers to the Request calls come back, since those calls only queue work on
 * the debugger. Unsubscribe, a closed or faulted channel, or the finalizer detaches the handlers.
 * GroupDebuggerWcfInterface opens the service.
 */
using System;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.NetworkUtils.Platform;
using System.ServiceModel;
using PRIRORA.NetworkServiceManagerLib;
using System.ServiceModel.Channels;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// PerSession gives each client channel its own instance, so each instance holds exactly one
    /// client's context. Events from the shared singleton are forwarded to every subscribed session
    /// separately.
    /// </summary>
    [ServiceBehavior( InstanceContextMode=InstanceContextMode.PerSession ) ]
    internal class GroupDebugService : KeepAliveService, IGroupDebugService
    {
        #region Fields

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "GroupDebugService" );

        /// <summary>
        /// Null means not subscribed. It is set by Subscribe and cleared by Unsubscribe under
        /// m_operationContextLock, and read by handlers that run on the debugger's work-queue
        /// thread.
        /// </summary>
        private OperationContext m_operationContext = null;
        private readonly object m_operationContextLock = new object( );

        private const int CurrentVersion = 1;

        #endregion

        #region IGroupDebugService Members

        #region GetVersion

        public int GetVersion( )
        {
            return CurrentVersion;
        }

        #endregion

        #region Subscribe

        public void Subscribe( )
        {
            // Get the client thread's operation context for our callbacks
            lock ( m_operationContextLock )
            {
                // This must run inside a service operation, because OperationContext.Current is
                // only set on a thread that is handling a WCF request.
                m_operationContext = OperationContext.Current;

                // Drop the handlers when the session's channel closes or faults.
                m_operationContext.Channel.Closed += ChannelEnded;
                m_operationContext.Channel.Faulted += ChannelEnded;

                // Start listening for status updates
                Singleton<GroupDebugger>.Instance.StatusUpdated +=
                    GroupDebuggerStatusUpdated;

                // Start listening for node data updates
                Singleton<GroupDebugger>.Instance.NodeDataUpdated +=
                    GroupDebuggerNodeDataUpdated;
            }
        }

        #endregion

        #region Unsubscribe

        public void Unsubscribe( )
        {
            lock ( m_operationContextLock )
            {
                // Stop listening for node data updates
                Singleton<GroupDebugger>.Instance.NodeDataUpdated -=
                    GroupDebuggerNodeDataUpdated;

                // Stop listening for status updates
                Singleton<GroupDebugger>.Instance.StatusUpdated -=
                    GroupDebuggerStatusUpdated;

                // Clearing the context makes Subscribed false, so later updates find no callback
                // channel and are dropped. Removing handlers that aren't attached does nothing, so
                // calling Unsubscribe twice only leaves the context null.
                m_operationContext = null;
            }
        }

        #endregion

        #region RequestRootNode

        public void RequestRootNode( RootNodeType rootNodeType )
        {
            Singleton<GroupDebugger>.Instance.RequestRootNode( rootNodeType );
        }
        #endregion

        #region RequestChildrenOf

        public void RequestChildrenOf( RootNodeType rootNodeType, int nodeGuid )
        {
            Singleton<GroupDebugger>.Instance.RequestChildrenOf( rootNodeType, nodeGuid );
        }
        #endregion

        #region RequestDetailedData

        public void RequestDetailedData( RootNodeType rootNodeType, int nodeGuid )
        {
            Singleton<GroupDebugger>.Instance.RequestDetailedData( rootNodeType, nodeGuid );
        }
        #endregion

        #endregion

        #region Private Methods

        private bool Subscribed
        {
            get { return m_operationContext != null; }
        }

        /// <summary>
        /// Runs when the session channel closes or faults, so a client that disconnects without
        /// calling Unsubscribe stops receiving forwarded events.
        /// </summary>
        private void ChannelEnded( object sender, EventArgs e )
        {
            Unsubscribe( );
        }

        #endregion

        #region Destructor

        ~GroupDebugService( )
        {
            lock ( m_operationContextLock )
            {
                // Unsubscribe takes the same lock again. A C# lock is reentrant on the same
                // thread, so this nested acquisition does not block.
                if ( Subscribed )
                {
                    Unsubscribe( );
                }
            }
        }

        #endregion

        #region Callback helpers

        private void GroupDebuggerStatusUpdated( object sender, string e )
        {
            try
            {
                IGroupDebugCallbackService groupDebugCallbackService = GetCallbackService( );
                if ( groupDebugCallbackService != null )
                {
                    groupDebugCallbackService.HandleStatusData( e );
                }
            }
            catch ( CommunicationException ex )
            {
                // A communication failure, such as a client that has gone away, is traced at
                // information level only, and the update is dropped for this session. Other
                // exceptions are logged as errors. Neither kind is rethrown into the debugger's
                // event raising.
                s_trace.TraceInformation( "GroupDebuggerStatusUpdated failed with {0}", ex );
            }
            catch ( Exception ex )
            {
                s_trace.TraceEvent(
                        TraceEventType.Error, 0, "GroupDebuggerStatusUpdated failed with {0}", ex );
            }
        }

        private void GroupDebuggerNodeDataUpdated( object sender, GroupTreeNodeData e )
        {
            try
            {
                IGroupDebugCallbackService groupDebugCallbackService = GetCallbackService( );
                if ( groupDebugCallbackService != null )
                {
                    groupDebugCallbackService.HandleNodeData( e );
                }
            }
            catch ( CommunicationException ex )
            {
                s_trace.TraceInformation( "GroupDebuggerNodeDataUpdated failed with {0}", ex );
            }
            catch ( Exception ex )
            {
                s_trace.TraceEvent(
                        TraceEventType.Error, 0, "GroupDebuggerNodeDataUpdated failed with {0}", ex );
            }
        }

        private IGroupDebugCallbackService GetCallbackService( )
        {
            if ( !Subscribed )
            {
                return null;
            }

            // The channel is fetched from the context captured in Subscribe on every update,
            // rather than being cached.
            IGroupDebugCallbackService callbackService = m_operationContext.GetCallbackChannel<IGroupDebugCallbackService>( );
            if ( callbackService == null )
            {
                return null;
            }

            // Every forwarded status or node-data message first makes a GetVersion round trip to
            // the client. A client reporting any other version is skipped without error.
            if ( callbackService.GetVersion( ) != CurrentVersion )
            {
                return null;
            }

            return callbackService;
        }

        #endregion
    }

    /// <summary>
    /// Provides a WCF interface to the group debugger.
    /// </summary>
    public class GroupDebuggerWcfInterface : Singleton<GroupDebuggerWcfInterface>
    {
        #region Constructor
        public GroupDebuggerWcfInterface( ) { }
        #endregion

        #region Private Data
        private PerSessionManagedService currentManager;
        #endregion

        /// <summary>
        /// Starts the remoting of the GroupDebugger.
        /// </summary>
        public static void Initialise( )
        {
            Singleton<GroupDebuggerWcfInterface>.Instance.StartService( );
        }

        private void StartService( )
        {
            // Registers GroupDebugService as the per-session implementation of IGroupDebugService.
            // It offers a single named-pipe binding built for large messages.
            currentManager = new PerSessionManagedService
            (
                typeof( GroupDebugService ),
                typeof( IGroupDebugService ),
                    new Binding[ ]
                    {
                        DefaultBindings.MakeLargeMessageNetPipeBinding( )
                    }
            );

            // Clients can open sessions only after this call. GroupDebugger.Initialise calls it
            // after starting the worker thread, so queued requests already have a consumer.
            currentManager.OpenService( );
        }
    }
}
