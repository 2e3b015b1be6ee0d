/*
 * Declares the control and function groups of the broadcast app manager. Both overrides walk the
 * same five screen ids, adding four names per screen and then three shared names, so each group
 * ends with 23 entries. The names must match those the functions were created with in DiskHelper,
 * such as the id followed by "LoadByDefault".
 */
namespace BroadcastAppManager
{
    using PRIRORA.AssignerGroups;
    using PRIRORA.NetworkDatabaseLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using System.Diagnostics;

    public class DockingPaneEventArgs : GroupBuilder
    {
    	private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BroadcastAppManagerGroups");

        /// <summary>
        /// Shared read-only ids that identify the two groups built below.
        /// </summary>
        public static readonly ControlGroupId ControlGroupId = new ControlGroupId("BroadcastAppManagerControls");
        public static readonly FunctionGroupId FunctionGroupId = new FunctionGroupId("BroadcastAppManagerFunctions");

        /// <summary>
        /// These are the same five screens, in the same order, as in DiskHelper and DiskContext. A
        /// screen added there needs an id here for its controls and functions to be grouped.
        /// </summary>
        private readonly string[] m_componentIds = new[] { NetworkComponentType.Broadcast_ChannelView_1.GetSystemStartSequencerId(),
            NetworkComponentType.Broadcast_OverviewScreen.GetSystemStartSequencerId(),
        	NetworkComponentType.Broadcast_AutomationMenu.GetSystemStartSequencerId(),
			NetworkComponentType.Broadcast_EffectsMenu.GetSystemStartSequencerId(),
			NetworkComponentType.Broadcast_SetupMenu.GetSystemStartSequencerId()
        };

        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, (int)TraceId.General, "control group builder calling");

            var controlGroup = new ControlGroup(ControlGroupId, AssignerControlLocation.Control);

        	foreach (var componentId in m_componentIds)
        	{
        		// The first two names differ from the function names: "LaunchButton" and
        		// "LoadingBar" here, against "Launch" and "Loading" in BuildFunctionGroups.
        		controlGroup.AddControl(componentId + "LaunchButton")
					.AddControl(componentId + "LoadingBar")
					.AddControl(componentId + "State")
					.AddControl(componentId + "LoadByDefault");
        	}

			controlGroup.AddControl("AggregateLoadingBar")
				.AddControl("LoadMinimised")
				.AddControl("ResetWindowAttributes");

            s_trace.TraceEvent(TraceEventType.Verbose, (int)TraceId.General, "control group builder called");
        }

        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, (int)TraceId.General, "function group builder calling");
			var functionGroup = new FunctionGroup(FunctionGroupId);

			foreach (var componentId in m_componentIds)
			{
				functionGroup.AddFunction(componentId + "Launch")
					.AddFunction(componentId + "Loading")
					.AddFunction(componentId + "State")
					.AddFunction(componentId + "LoadByDefault");
			}

			functionGroup.AddFunction("AggregateLoading")
				.AddFunction("LoadMinimised")
				.AddFunction("ResetWindowAttributes");

			s_trace.TraceEvent(TraceEventType.Verbose, (int)TraceId.General, "function group builder called");
        }
    }
}
