/*
 * Builds the access-control assigner groups for a screen and keeps its function group in step with
 * the application's network mode. The constructor reads the current mode into a regularity and
 * connection index and subscribes to mode changes. BuildFunctionGroups creates one function group
 * per remote-client and local-client index and records each id in a lookup keyed by regularity and
 * index. It then attaches the group that matches the current mode at a named swap point. On a mode
 * change the mode is re-read and that swap point is switched to the newly matching group, or to a
 * shared standalone group when none matches.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.AccessControl.AssignerConfig
{
    public abstract class AccessControlGroupBuilder : GroupBuilder
    {
        /// <summary>
        /// Control groups use Global regularity and function groups use Local, both with zero
        /// indices; subclasses derive their top-level ids from these.
        /// </summary>
        protected static readonly ControlGroupSpecifier s_controlGroupSpecifier = new ControlGroupSpecifier(AssignerRegularity.Global, 0, 0);
        protected static readonly FunctionGroupSpecifier s_functionGroupSpecifier = new FunctionGroupSpecifier(AssignerRegularity.Local, 0, 0);

        /// <summary>
        /// BuildFunctionGroups and SwapFunctionGroup must use this same name so that the swap
        /// replaces the group attached at build time.
        /// </summary>
        private static string s_swapPointName = "accessControlLocalRemoteClientSwapPoint";

        private readonly ControlGroupId controlGroupId;
        /// <summary>
        /// Assigned only in BuildControlGroups, so it holds its default value until that has run.
        /// </summary>
        private ControlGroupId childControlGroupId;
        private readonly FunctionGroupId functionGroupId;
        /// <summary>
        /// Fallback for Standalone mode and for any regularity and index pair that has no built
        /// group.
        /// </summary>
        private static readonly FunctionGroupId s_standaloneFunctionGroupId = s_functionGroupSpecifier.ToFunctionGroupId("AccessControlStandaloneFunctions");

        /// <summary>
        /// Together with connectionIndex, this holds the mode last read by UpdateNetworkMode and
        /// selects which function group is attached.
        /// </summary>
        private AssignerRegularity regularity;
        private int connectionIndex;

        /// <summary>
        /// Stays empty until BuildFunctionGroups runs, so any earlier lookup returns the standalone
        /// group.
        /// </summary>
        private readonly Dictionary<RegularAndRegularity, FunctionGroupId> functionGroupIds = new Dictionary<RegularAndRegularity, FunctionGroupId>();

        private ControlGroupId ControlGroupId
        {
            get
            {
                return controlGroupId;
            }
        }

        private ControlGroupId ChildControlGroupId
        {
            get
            {
                return childControlGroupId;
            }
            set
            {
                childControlGroupId = value;
            }
        }

        private FunctionGroupId FunctionGroupId
        {
            get
            {
                return functionGroupId;
            }
        }

        protected string GroupPrefix { get; set; }

        protected AccessControlGroupBuilder(ControlGroupId ctrlId, FunctionGroupId fnId)
        {
            controlGroupId = ctrlId;
            functionGroupId = fnId;

            // Later mode changes re-read the mode and swap the attached function group.
            AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ValueChanged += OnAppModeChanged;
            // The initial mode is read here so that BuildFunctionGroups attaches the matching
            // group.
            UpdateNetworkMode();
        }

        static AccessControlGroupBuilder()
        {
            // The static constructor runs once per type, so this single group, holding only
            // NoFunctionId, is shared by every builder instance.
            var fp = new FunctionGroup(s_standaloneFunctionGroupId);
            fp.AddFunction(NoFunctionId);
        }

        private void OnAppModeChanged(object sender, EventArgs e)
        {
            UpdateNetworkMode();
            SwapFunctionGroup();
        }

        private void UpdateNetworkMode()
        {
            var modeData = AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ModeDataValue;
            // Without mode data the previous regularity and index are kept; on the first call they
            // stay at their defaults.
            if (modeData == null)
            {
                return;
            }

            // A missing connection index becomes 0.
            connectionIndex = modeData.ConnectionIndex.GetValueOrDefault();

            switch (modeData.Mode)
            {
                case AppNetworkMode.Local:
                    regularity = AssignerRegularity.LocalClient;
                    break;

                case AppNetworkMode.Remote:
                    regularity = AssignerRegularity.RemoteClient;
                    break;

                case AppNetworkMode.StandAlone:
                // Unrecognised modes are treated as standalone. Only RemoteClient and LocalClient
                // groups are built, so this regularity always resolves to the standalone group.
                default:
                    regularity = AssignerRegularity.Standalone;
                    break;
            }
        }

        protected override void BuildControlGroups()
        {
            // The prefix is set by the subclass constructor after the base constructor, so it must
            // be in place before this build step runs.
            PriroraAssert.Assert(!string.IsNullOrEmpty(GroupPrefix));

            // For the setup screen this gives "AccessControl.ChildScreenControls".
            ChildControlGroupId = s_controlGroupSpecifier.ToControlGroupId(GroupPrefix + "ChildScreenControls");

            var ctrl = new ControlGroup(ControlGroupId, AssignerControlLocation.OnScreen);
            var ctrlD = new ControlGroup(ChildControlGroupId, AssignerControlLocation.OnScreen);

            // The child group's single control shares the prefix, for example
            // "AccessControlClient.CurrentAccessLevel".
            ctrlD.AddControl(GroupPrefix + "CurrentAccessLevel");

            ctrl.AddControlGroup(ctrlD);
        }

        protected override void BuildFunctionGroups()
        {
            var fg = new FunctionGroup(FunctionGroupId);

            // Min and Max bound the range inclusively: if they are 0 and 2, indices 0, 1 and 2
            // each get their own group.
            for (var local = AssignerRegularityHelper.Min(AssignerRegularity.RemoteClient); local <= AssignerRegularityHelper.Max(AssignerRegularity.RemoteClient); local++)
            {
                BuildRegularityFunctionGroup(AssignerRegularity.RemoteClient, local);
            }

            for (var local = AssignerRegularityHelper.Min(AssignerRegularity.LocalClient); local <= AssignerRegularityHelper.Max(AssignerRegularity.LocalClient); local++)
            {
                BuildRegularityFunctionGroup(AssignerRegularity.LocalClient, local);
            }

            // The group for the current mode is attached under the swap-point name; in standalone
            // mode this is the shared standalone group.
            fg.AddFunctionGroup(GetFunctionGroupId(regularity, connectionIndex), s_swapPointName);
        }

        private void BuildRegularityFunctionGroup(AssignerRegularity regularity, int index)
        {
            // The index goes into the specifier, so each index yields a distinct group id even
            // though the name is the same.
            var fp = new FunctionGroupSpecifier(AssignerRegularity.Local, index, 0);
            // The name is the prefix followed by the regularity's string form and "Functions".
            var fg = new FunctionGroup(fp.ToFunctionGroupId(GroupPrefix + regularity + "Functions"));

            fg.AddFunction("CurrentAccessLevel", regularity, index, 0, AssignerFunctionLocation.WithinView);

            // The indexer overwrites any existing entry, so building a key twice keeps the later
            // id.
            functionGroupIds[new RegularAndRegularity(regularity, index)] = fg.Id;
        }

        private FunctionGroupId GetFunctionGroupId(AssignerRegularity regularity, int index)
        {
            var key = new RegularAndRegularity(regularity, index);

            // Unknown pairs, including any Standalone pair, fall back to the standalone group.
            if (!functionGroupIds.TryGetValue(key, out var id))
            {
                return s_standaloneFunctionGroupId;
            }

            return id;
        }

        private void SwapFunctionGroup()
        {
            var groupId = GetFunctionGroupId(regularity, connectionIndex);
            // This relies on the top-level group having been built with the swap point, and
            // replaces whatever group is currently attached there.
            Singleton<GroupManager>.Instance.FindFunctionGroup(FunctionGroupId).Swap(s_swapPointName, groupId);
        }
    }
}
