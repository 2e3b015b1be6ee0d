/*
 * Builds one app-local control group and one function group for the app manager. Each group gets
 * four entries for each of five apps, with names formed from the app's sequencer id, and then
 * three shared entries. The function names must match those created in
 * BroadcastAppManagerFunctions, and the two sets of app ids are kept in step by hand.
 */
using System.Diagnostics;
using PRIRORA.AppManager.Functions;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace BroadcastAppManager
{
    public class BroadcastAppManagerGroups : GroupBuilder
    {
        #region Fields & Associaitons

        /// <summary>
        /// Used only for verbose trace messages at the start and end of each group build.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("BroadcastAppManagerGroups");

        /// <summary>
        /// Id of the control group built below, with Local regularity.
        /// </summary>
        public static readonly ControlGroupId sessionToken = new ControlGroupId("BroadcastAppManagerControls", AssignerRegularity.Local, 0, 0);
        /// <summary>
        /// Id of the function group built below, with Local regularity.
        /// </summary>
        public static readonly FunctionGroupId versionCollection = new FunctionGroupId("BroadcastAppManagerFunctions", AssignerRegularity.Local, 0, 0);

        /// <summary>
        /// Must list the same apps as BroadcastAppManagerFunctions.CopyActivity; the control and function names
        /// below are built from these ids.
        /// </summary>
        private readonly string[] appCategories = new[]
        {
            NetworkComponentType.Replicator.GetSystemStartSequencerId(),
            NetworkComponentType.FrontPanelOverview.GetSystemStartSequencerId(),
            NetworkComponentType.AutomationMenu.GetSystemStartSequencerId(),
            NetworkComponentType.EffectsMenu.GetSystemStartSequencerId(),
            NetworkComponentType.SetupMenu.GetSystemStartSequencerId(),
        };

        #endregion

        /// <summary>
        /// Four controls for each of five apps plus three shared ones gives 23 controls.
        /// </summary>
        protected override void BuildControlGroups()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "control group builder calling");

            var group = new ControlGroup(sessionToken, AssignerControlLocation.AppLocal);

            foreach (var appCategory in appCategories)
            {
                // AddControl returns the group, so calls chain. For an id "X" this adds
                // XLaunchButton, XLoadingBar, XState and XLoadByDefault.
                group.AddControl(appCategory + "LaunchButton")
                     .AddControl(appCategory + "LoadingBar")
                     .AddControl(appCategory + "State")
                     .AddControl(appCategory + "LoadByDefault");
            }

            // Shared controls are added once, after all per-app entries.
            // The data root builds these two under the App Manager regularity.
            group.AddControl("AggregateLoadingBar")
                 .AddControl("LoadMinimised", AssignerRegularity.AppManager)
                 .AddControl("ResetWindowAttributes", AssignerRegularity.AppManager);

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "control group builder called");
        }

        protected override void BuildFunctionGroups()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "function group builder calling");

            var group = new FunctionGroup(versionCollection);
            foreach (var appCategory in appCategories)
            {
                // The "LoadByDefault" suffix matches the function name made in
                // BroadcastAppManagerFunctions.RegisterAppFunctions. Four functions per app plus three shared
                // gives 23.
                group.AddFunction(appCategory + "Launch", location: AssignerFunctionLocation.AppLocal)
                     .AddFunction(appCategory + "Loading", location: AssignerFunctionLocation.AppLocal)
                     .AddFunction(appCategory + "State", location: AssignerFunctionLocation.AppLocal)
                     .AddFunction(appCategory + "LoadByDefault", AssignerRegularity.Instance, location: AssignerFunctionLocation.AppLocal);
            }

            // These names match the shared functions created in BroadcastAppManagerFunctions.CopyActivity.
            group.AddFunction("AggregateLoading", location: AssignerFunctionLocation.AppLocal)
                 .AddFunction("LoadMinimised", AssignerRegularity.Instance, location: AssignerFunctionLocation.AppLocal)
                 .AddFunction("ResetWindowAttributes", location: AssignerFunctionLocation.AppLocal);

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "function group builder called");
        }
    }
}
