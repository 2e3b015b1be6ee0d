/*
 * Connects the group debugger to the command interpreter. Initialise attaches console printers to
 * the GroupDebugger singleton's node-data and status events, then registers a Debugging command
 * level under the given group level. The EnableTerminalOutput command sets a shared static flag
 * that both printers check before writing. The two root-node commands only queue a request on the
 * singleton, so their results are printed later through the same events.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace AssignerGroups.Debugger
{
    internal static class GroupDebuggerCommands
    {
        #region Code

        /// <summary>
        /// Events are hooked before the commands are added, so a root-node command run right after
        /// registration already has a printer attached. Calling this twice attaches each handler
        /// twice, and every message is then printed twice.
        /// </summary>
        public static void Initialise( CmdLevel groupCmdLevel )
        {
            HookUpEvents( );
            AddCommands( groupCmdLevel );
        }

        #endregion

        #region CommandHandling

        private static void AddCommands( CmdLevel groupCmdLevel )
        {
            // Register ourselves with the command-level system
            CmdLevel debuggingCommandLevel = new CmdLevel( "Debugging", "Commands to debug groups and the group manager." );

            // Add the enabled command
            debuggingCommandLevel.AddCmd
            (
                new Cmd
                (
                    "EnableTerminalOutput",
                    "Enables/disables command feedback output printing to the terminal.",
                    EnableTerminalOutput,
                    new MandatoryArgument( "Enabled", "Whether output should be enabled or not." ) 
                )
            );

            // Add the debug FG data getting command
            debuggingCommandLevel.AddCmd
            (
                new Cmd
                (
                    "GetRootFGNode",
                    "Returns the root FunctionGroup node",
                    GetRootFunctionGroupNode )
            );

            // Add the debug CG data getting command
            debuggingCommandLevel.AddCmd
            (
                new Cmd
                (
                    "GetRootCGNode",
                    "Returns the root ControlGroup node",
                    GetRootControlGroupNode )
            );
            

            // Add this level to the top level
            groupCmdLevel.AddCmd( debuggingCommandLevel );
        }

        #endregion

        /// <summary>
        /// Shared by both event handlers. It starts false, so nothing reaches the console until
        /// EnableTerminalOutput sets it to true.
        /// </summary>
        static bool Enabled = false;

        static void HookUpEvents( )
        {
            // Hook up the event generator from the GroupDebugger to the Console output
            Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.NodeDataUpdated += OnNodeDataUpdated;
            Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.StatusUpdated += OnStatusUpdated;
        }

        static void OnNodeDataUpdated( object sender, PRIRORA.AssignerGroups.GroupTreeNodeData e )
        {
            if( Enabled )
                System.Console.WriteLine( e );
        }

        static void OnStatusUpdated( object sender, string e )
        {
            if( Enabled )
                System.Console.WriteLine( e );
        }

        static void EnableTerminalOutput( UserArgumentValues arguments )
        {
            bool enabled;
            // If the Enabled argument can't be read as a bool, the flag keeps its previous value
            // instead of being reset.
            if( arguments.GetBoolValueForArgument( "Enabled", out enabled ) )
                Enabled = enabled;
        }

        static void GetRootFunctionGroupNode( )
        {
            // This returns as soon as the work is queued. The root node data is printed later by
            // OnNodeDataUpdated, and only when terminal output is enabled.
            Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.RequestRootNode( PRIRORA.AssignerGroups.RootNodeType.Function );
        }

        static void GetRootControlGroupNode( )
        {
            Singleton<PRIRORA.AssignerGroups.GroupDebugger>.Instance.RequestRootNode( PRIRORA.AssignerGroups.RootNodeType.Control );
        }
    }
}
