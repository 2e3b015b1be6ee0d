using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using Debugger = global::AssignerGroups.Debugger;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Singleton that owns the two debug trees and a single worker queue; tree building and node
    /// lookups only run on the worker thread, so the trees and the guid counter are not locked.
    /// </summary>
    public class GroupDebugger : Singleton<GroupDebugger>
    {
        #region Constructor

        public GroupDebugger( )
        {
        }

        #endregion

        #region Private Data

        /// <summary>
        /// One trace source shared by every instance, used for lookup failures and worker errors.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "GroupDebugger" );

        /// <summary>
        /// Each root stays null until its tree is first requested, then lives for the rest of the
        /// process.
        /// </summary>
        private Debugger.Node functionGroupRoot = null;
        private Debugger.Node controlGroupRoot = null;
        
        /// <summary>
        /// Unbounded FIFO queue; requests from the console and the service are handled one at a
        /// time, in the order they were added.
        /// </summary>
        private readonly BlockingCollection<Debugger.XmlFileInfo> workQueue = new BlockingCollection<Debugger.XmlFileInfo>( new ConcurrentQueue<Debugger.XmlFileInfo>( ) );

        /// <summary>
        /// Last guid handed out; the first node built gets 1, so 0 never names a node.
        /// </summary>
        private int lastNodeGuid = 0;

        #endregion

        /// <summary>
        /// Builds the debugging ControlGroup view from the data stored in 
        /// GroupManager
        /// </summary>
        internal void BuildControlGroupTree( )
        {
            // If data already exists, re-populating it would be TERRIBLE!
            if( controlGroupRoot != null )
            {
                // The tree is built once and never refreshed, so later changes in GroupManager do
                // not show up here.
                return;
            }

            // First tell the GUI that we're bulding the ControlGroup tree
            SendStatus( "Initialising ControlGroup tree..." );

            // Build a root node for all ControlGroups
            controlGroupRoot = new Debugger.Node( OrderStream( ) );

            // Create a set of all the IDs, so we can delete them when they get into the tree
            var groupIdItems = new HashSet<ControlGroupId>( GetRootControlGroupIds( ) );
            // Only root IDs are counted, so the percentage tracks root entries and not every
            // group.
            int controlGroupTotalCount = groupIdItems.Count;
            int controlGroupRemainingCount = controlGroupTotalCount;

            // Now run a loop until we've emptied this queue
            while( controlGroupRemainingCount > 0 )
            {
                // Calculate the percentage of build progress
                double operationProgress = ( ( controlGroupTotalCount - controlGroupRemainingCount ) / (double)controlGroupTotalCount ) * 100.0;
                // Adding 0.5 before the int cast rounds to the nearest percent; e.g. 3 of 8 done
                // is 37.5, which becomes 38. The loop only runs while items remain, so 100% is
                // never sent, and an empty set skips the division by zero.
                SendStatus( string.Format( "Creating ControlGroup tree ({0}%)...", (int)( operationProgress + 0.5 ) ) );

                // Get the name of the first element
                string groupName = groupIdItems.First( ).Name;

                // Select all the elements that have this name
                var itemsToTtreeNode = groupIdItems.Where( x => x.Name == groupName ).ToList( );

                // Now delete these IDs from the queue
                groupIdItems.RemoveWhere( x => x.Name == groupName );

                // Now work out if the item count was 1
                if( itemsToTtreeNode.Count == 1 )
                {
                    // Add it to the tree as an non-queue debug item
                    controlGroupRoot.CleanIcon
                    (
                        new Debugger.ControlGroupNode( OrderStream( ), itemsToTtreeNode[ 0 ] )
                    );
                }
                else
                {
                    // Add it to the tree as a queue debug item
                    controlGroupRoot.CleanIcon
                    (
                        new Debugger.ControlGroupListNode( OrderStream( ), itemsToTtreeNode )
                    );
                }

                // Update the number of IDs still to be added
                controlGroupRemainingCount = groupIdItems.Count;
            }

            // Tell the GUI that we've finished building this tree
            SendStatus( "Idle" );
        }

        /// <summary>
        /// Returns the root ControlGroup nodes in the ControlGroup graph.
        /// </summary>
        private static IEnumerable<ControlGroupId> GetRootControlGroupIds( )
        {
            // Get the dictionary of all the control groups
            var controlGroups = Singleton<GroupManager>.Instance.GetControlGroupDictionary( );

            // Get the set of all available IDs
            var idSet = new HashSet<ControlGroupId>( controlGroups.Values.Select( x => x.Id ) );

            // Now remove all the IDs that are current children
            foreach( ControlGroup controlGroup in controlGroups.Values )
            {
                // A group that no other group contains stays in the set, so a graph where every
                // group is contained somewhere gives an empty root set.
                foreach( ControlGroupId childId in controlGroup.GetContainedControlGroupIds( ) )
                {
                    // Delete from the used-to-be-root-node ID set
                    idSet.Remove( childId );
                }
            }

            // This is now the set of root node
            return idSet;
        }

        /// <summary>
        /// Indicates whether group debugging is enabled.
        /// </summary>
        public static bool Enabled
        {
            // Reads the option on every call, so its value is never cached here.
            get { return Options.Options.HasGroupDebugging; }
        }

        #region Events

        /// <summary>
        /// An event to signify that a group debugger status update
        /// has been sent. Bit of a hack.
        /// </summary>
        public event EventHandler<string> StatusUpdated;

        #endregion

        /// <summary>
        /// Requests the root node.
        /// </summary>
        public void RequestRootNode( RootNodeType rootNodeType )
        {
            // Requests only enqueue work and return at once; the result comes back later through
            // NodeDataUpdated on the worker thread.
            this.QueueWork( new Debugger.QueueGetRootNodeDataWork( rootNodeType ) );
        }

        /// <summary>
        /// Requests the children of node.
        /// </summary>
        public void RequestChildrenOf( RootNodeType rootNodeType, int nodeGuid )
        {
            this.QueueWork( new Debugger.QueueGetChildNodeDataWork( rootNodeType, nodeGuid ) );
        }

        /// <summary>
        /// Requests the detailed data.
        /// </summary>
        public void RequestDetailedData( RootNodeType rootNodeType, int nodeGuid )
        {
            this.QueueWork( new Debugger.QueueGetDetailedDataWork( rootNodeType, nodeGuid ) );
        }

        /// <summary>
        /// Starts the whole group debugging process
        /// </summary>
        public void Initialise( )
        {
            // Start the other worker thread
            this.StartWorker( );

            // Add the console commands
            Debugger.GroupDebuggerCommands.Initialise( Singleton<GroupManager>.Instance.GroupCmdLevel );
            // Start the GUI communication
            GroupDebuggerWcfInterface.Initialise( );
        }

        /// <summary>
        /// Send the root node.
        /// </summary>
        internal void SendRootNode( RootNodeType rootNodeType )
        {
            // Builds the tree lazily on first request, so the first root request for each type
            // pays the full build cost.
            switch( rootNodeType )
            {
                case RootNodeType.Function:
                    if( functionGroupRoot == null )
                    {
                        BuildFunctionGroupTree( );
                    }

                    // The null check stays even though the build just assigned the root.
                    if( functionGroupRoot != null )
                    {
                        SendNodeData( new GtRootNodeData( functionGroupRoot.Guid, rootNodeType ) );
                    }

                    break;

                case RootNodeType.Control:
                    if( controlGroupRoot == null )
                    {
                        BuildControlGroupTree( );
                    }

                    if( controlGroupRoot != null )
                    {
                        SendNodeData( new GtRootNodeData( controlGroupRoot.Guid, rootNodeType ) );
                    }

                    break;

                default:
                    s_trace.TraceEvent( TraceEventType.Error, 0, "Unknown root node type {0}", rootNodeType );
                    break;
            }
        }

        /// <summary>
        /// Sends the children data.
        /// </summary>
        internal void SendChildrenData( RootNodeType rootNodeType, int nodeGuid )
        {
            // Status is sent whether or not the lookup succeeds, and it always ends with Idle.
            SendStatus( "Finding children..." );

            Debugger.Node nodeRoot = null;
            switch( rootNodeType )
            {
                case RootNodeType.Function:
                    nodeRoot = functionGroupRoot;
                    break;

                case RootNodeType.Control:
                    nodeRoot = controlGroupRoot;
                    break;
            }

            // An unknown root type, or a tree not built yet, does nothing except send status; no
            // error is traced.
            if( nodeRoot != null )
            {
                // Depth-first search from the root, so each lookup costs time in proportion to the
                // tree size.
                Debugger.Node nodeToDebug = nodeRoot.CheckDialog( nodeGuid );
                if( nodeToDebug != null )
                {
                    GtNodeChildData data = nodeToDebug.ConnectSolution( );
                    
                    if( data != null )
                    {
                        SendNodeData( data );
                    }
                    else
                    {
                        s_trace.TraceEvent( TraceEventType.Error, 0, "Couldn't get child data from node with guid {0}", nodeGuid );
                    }
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "Couldn't find node with guid {0}", nodeGuid );
                }
            }

            SendStatus( "Idle" );
        }

        /// <summary>
        /// Sends the detailed data.
        /// </summary>
        internal void SendDetailedData( RootNodeType rootNodeType, int nodeGuid )
        {
            // Same flow as SendChildrenData, but it wraps the node's detailed data together with
            // the root type.
            this.SendStatus( "Finding detailed data..." );

            Debugger.Node nodeRoot = null;
            switch( rootNodeType )
            {
                case RootNodeType.Function:
                    nodeRoot = functionGroupRoot;
                    break;

                case RootNodeType.Control:
                    nodeRoot = controlGroupRoot;
                    break;
            }

            if( nodeRoot != null )
            {
                Debugger.Node nodeToDebug = nodeRoot.CheckDialog( nodeGuid );
                if( nodeToDebug != null )
                {
                    GroupTreeNodeData data = nodeToDebug.ResolveForm( );

                    if( data != null )
                    {
                        this.SendNodeData( new GtNodeDetailedData( rootNodeType, data ) );
                    }
                    else
                    {
                        s_trace.TraceEvent( TraceEventType.Error, 0, "Couldn't get detailed data from node with guid {0}", nodeGuid );
                    }
                }
                else
                {
                    s_trace.TraceEvent( TraceEventType.Error, 0, "Couldn't find node with guid {0}", nodeGuid );
                }
            }

            this.SendStatus( "Idle" );
        }

        /// <summary>
        /// Sends feedback to users
        /// </summary>
        private void SendStatus( string status )
        {
            // Thread safe execution.
            EventHandler<string> statusUpdatedLocal = StatusUpdated;
            // Copying the delegate first stops a handler that unsubscribes on another thread from
            // leaving the invoke with a null delegate.
            if( statusUpdatedLocal != null )
            {
                statusUpdatedLocal( this, status );
            }
        }

        #region Events

        /// <summary>
        /// An event to signify that a group debugging node data update
        /// has been received. Bit of a hack.
        /// </summary>
        public event EventHandler<GroupTreeNodeData> NodeDataUpdated;

        #endregion

        private void SendNodeData( GroupTreeNodeData data )
        {
            // Same local-copy pattern as SendStatus; the handlers run on the calling thread, which
            // is the worker thread.
            EventHandler<GroupTreeNodeData> nodeDataUpdatedLocal = NodeDataUpdated;
            if( nodeDataUpdatedLocal != null )
            {
                nodeDataUpdatedLocal( this, data );
            }
        }

        /// <summary>
        /// Not atomic; it relies on every tree build happening on the single worker thread. Guids
        /// are unique across both trees because they share this counter.
        /// </summary>
        internal int OrderStream( )
        {
            return ++lastNodeGuid;
        }

        internal void BuildFunctionGroupTree( )
        {
            // If data already exists, re-populating it would be TERRIBLE!
            if( functionGroupRoot != null )
            {
                return;
            }

            // First tell the GUI that we're bulding the FunctionGroup tree
            SendStatus( "Initialising FunctionGroup tree..." );

            // Build a root node for all FunctionGroups
            functionGroupRoot = new Debugger.Node( OrderStream( ) );

            // Create a set of all the IDs, so we can delete them when they get into the tree
            var groupIdItems = new HashSet<FunctionGroupId>( GetRootFunctionGroupIds( ) );
            // Mirrors BuildControlGroupTree. Root IDs that share a name become one grouped node,
            // and a unique name becomes a single node.
            int controlGroupTotalCount = groupIdItems.Count;
            int controlGroupRemainingCount = controlGroupTotalCount;

            // Now run a loop until we've emptied this queue
            while( controlGroupRemainingCount > 0 )
            {
                // Calculate the percentage of build progress
                double operationProgress = ( (double)( controlGroupTotalCount - controlGroupRemainingCount ) / controlGroupTotalCount ) * 100.0;
                // Same rounding as the ControlGroup build: 1 of 4 done gives 25%.
                SendStatus( string.Format( "Creating FunctionGroup tree ({0}%)...", (int)( operationProgress + 0.5 ) ) );

                // Get the name of the first element
                string groupName = groupIdItems.First( ).Name;

                // Select all the elements that have this name
                var itemsToTtreeNode = groupIdItems.Where( x => x.Name == groupName ).ToList( );

                // Now delete these IDs from the queue
                groupIdItems.RemoveWhere( x => x.Name == groupName );

                // Now work out if the item count was 1
                if( itemsToTtreeNode.Count == 1 )
                {
                    // Add it to the tree as an non-queue debug item
                    functionGroupRoot.CleanIcon
                    (
                        new Debugger.FunctionGroupNode( OrderStream( ), itemsToTtreeNode[ 0 ], string.Empty )
                    );
                }
                else
                {
                    // Add it to the tree as a queue debug item
                    functionGroupRoot.CleanIcon
                    (
                        new Debugger.FunctionGroupListNode( OrderStream( ), itemsToTtreeNode )
                    );
                }

                // Update the number of IDs still to be added
                controlGroupRemainingCount = groupIdItems.Count;
            }

            // Tell the GUI that we've finished building this tree
            SendStatus( "Idle" );
        }

        /// <summary>
        /// Returns the root FunctionGroup nodes in the FunctionGroup graph.
        /// </summary>
        private static IEnumerable<FunctionGroupId> GetRootFunctionGroupIds( )
        {
            // Get the dictionary of all the function groups
            var controlGroups = Singleton<GroupManager>.Instance.GetFunctionGroupDictionary( );

            // Get the set of all available IDs
            var idSet = new HashSet<FunctionGroupId>( controlGroups.Values.Select( x => x.Id ) );

            // Now remove all the IDs that are current children
            foreach( FunctionGroup controlGroup in controlGroups.Values )
            {
                // Removing a child twice is harmless, because HashSet.Remove just returns false.
                foreach( FunctionGroupId childId in controlGroup.GetContainedFunctionGroupIds( ) )
                {
                    // Delete from the used-to-be-root-node ID set
                    idSet.Remove( childId );
                }
            }

            // This is now the set of root node
            return idSet;
        }

        #region Worker Thread

        private void StartWorker( )
        {
            // Start the worker thread
            StartWorkerThread( );
        }

        /// <summary>
        /// A background thread, so it does not keep the process alive at shutdown.
        /// </summary>
        private void StartWorkerThread( )
        {
            // Start a thread to start the namelookup-like service
            var worker = new Thread( ProcessWorkQueue )
            {
                IsBackground = true,
                Name = "Group Debugger Work Queue Thread",
                Priority = ThreadPriority.Normal
            };

            // Add to thread manager
            ThreadManager.Add( worker );

            worker.Start( );
        }

        private void ProcessWorkQueue( )
        {
            // Register the thread with the thread manager
            ThreadManager.Add( (string)null );

            // The shutdown flag is only checked again after the enumeration ends or throws. While
            // the queue stays open, the loop blocks inside GetConsumingEnumerable.
            while( !LifetimeManagement.ApplicationIsShuttingDown )
            {
                // The try sits inside the loop, so after an exception the thread starts consuming
                // the same queue again.
                try
                {
                    // Throws an exception when collection closes (never currently happens)
                    foreach( Debugger.XmlFileInfo work in workQueue.GetConsumingEnumerable( ) )
                    {
                        // Return the result to the task
                        work.ResolveTreeNode( );
                    }
                }
                catch( Exception ex )
                {
                    // Log the failure, but don't throw any exceptions, as they will be thrown towards
                    // the caller, which will also be the GUI/WCF threads.
                    s_trace.TraceEvent( TraceEventType.Error, 0, "Error handling worker {0}", ex );

                    // Do not absorb exceptions if the unhandled exception handler is set to 
                    // terminate the proc - we're only absorbing them to keep the worker thread alive
                    if( ProcessUtil.UnhandledExceptionsTerminateProcess )
                    {
                        // Rethrowing here ends the worker thread, so no later request is
                        // processed.
                        throw;
                    }
                }
            }

            // Cleanup after shutdown
            ThreadManager.ClearDebugName( );
        }

        private void QueueWork( Debugger.XmlFileInfo work )
        {
            // Safe to call from any thread; it only blocks if the collection is bounded or has
            // been marked complete.
            workQueue.Add( work );
        }

        #endregion
    }
}
