/*
 * Describes the status strip to the assigner framework in two matching trees. BuildControlGroups
 * builds a root control group of fixed controls with four nested control subgroups.
 * BuildFunctionGroups builds a root function group, under the id held in m_FunctionGroupId, whose
 * fixed functions and nested function groups follow the same order and sizes. Three nested
 * function groups have alternates: the time display pair goes to a
 * StatusBarTimeDisplayFunctionSwapper, while the connection-active and main/remote alternates are
 * built as standalone named groups. BuildHelperFunctions subscribes to two settings, and on each
 * change the handler finds the root group by its id and swaps the matching alternate into its
 * named swap point.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.StatusStrip.Utils;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using System;
using System.Linq;

namespace PRIRORA.StatusStrip.AssignerConfig
{
    /// <summary>
    /// Builder for StatusStrip-specific control groups, function groups and helper functions.
    /// </summary>
    public class BroadcastStatusStripGroups : GroupBuilder
    {
        /// <summary>
        /// Identity of the root function group: BuildFunctionGroups creates the group from it, and
        /// both setting-change handlers look the group up in GroupManager with it, so the two uses
        /// must keep the same id.
        /// </summary>
        readonly FunctionGroupId m_FunctionGroupId = new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0);
        /// <summary>
        /// Stays null until BuildFunctionGroups runs BuildTimeDisplayFunctionGroups, and is the
        /// only reference this class keeps to the time-of-day group.
        /// </summary>
        StatusBarTimeDisplayFunctionSwapper m_StatusBarTimeDisplayFunctionSwapper = null;

        /// <summary>
        /// Builds the control groups for the StatusStrip.
        /// </summary>
        protected override void BuildControlGroups()
        {
            // Root control group; its 19 direct controls and four nested subgroups mirror the 19
            // direct functions and four nested groups built in BuildFunctionGroups.
            ControlGroup groupTimeDisplayOrHidingControls =
                new ControlGroup(
                    "StatusBarControls",
                    AssignerRegularity.Continuous);

            // These controls will always be in the same location
            groupTimeDisplayOrHidingControls.AddControl("SelectedCueText")
                .AddControl("CurrentMixPass")
                .AddControl("RollbackCount")
                .AddControl("AutomationEnabled")
                .AddControl("DynAutomationPendingData")
                .AddControl("CurrentStatusMessageDisplay")
                .AddControl("SelectedChannelType")
                .AddControl("SelectedChannelDisplay")
                .AddControl("StatusBarGlobalRehearseModeDisplay")
                .AddControl("StatusBarGroup1RehearseModeDisplay")
                .AddControl("StatusBarGroup2RehearseModeDisplay")
                .AddControl("StatusBarGroup3RehearseModeDisplay")
                .AddControl("StatusBarGroup4RehearseModeDisplay")
                .AddControl("SoloInPlaceModeDisplay")
                .AddControl("SampleRate")
                .AddControl("DdmConnectionStatusVM.DanteDomains.DomainHandlerState")
                .AddControl("DdmConnectionStatusVM.DanteDomains.HaveAllDetails")
                .AddControl("ExpiredLicencesStatus")
                .AddControl("PreviewModeEnabled")
                ;

            // Subgroups are added in the order redundancy, time display, connection active,
            // main/remote, which is the same order as the nested function groups in
            // BuildFunctionGroups.
            groupTimeDisplayOrHidingControls.AddControlGroup(GetRedundancyControlGroupForStatusBar())
                .AddControlGroup(GetControlGroupForTimeDisplayControls())
                .AddControlGroup(GetControlGroupForConnectionActive())
                .AddControlGroup(GetControlGroupForMainRemote());
        }

        /// <summary>
        /// Builds the function groups for the StatusStrip.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            // Built from m_FunctionGroupId so that the handlers can later find this exact group
            // and swap its nested groups.
            FunctionGroup staticFunctionGroup = new FunctionGroup(m_FunctionGroupId);
            // The 19 functions in this chain sit in the same positions as the 19 controls in
            // BuildControlGroups; for example LedOffId is ninth, the same place as
            // StatusBarGlobalRehearseModeDisplay. Adding or removing an entry on one side only
            // shifts every later entry against the other side. The argument to
            // BuildTimeDisplayFunctionGroups is evaluated while this chain runs, but
            // staticFunctionGroup was assigned above, so the swapper receives the root group.
            staticFunctionGroup.AddFunction("Selected Cue Text",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("CurrentPassInfo",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("MixPassCounter",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("AutomationEnable",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("PendingData",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("Combined Status",
                                AssignerRegularity.Continuous,
                                0,
                                0,
                                AssignerFunctionLocation.UpperLeft)
                .AddFunction("MasterSelectedPathShortFormatRegularity",
                                AssignerRegularity.Continuous,
                                0,
                                0,
                                AssignerFunctionLocation.UpperLeft)
                .AddFunction("MasterSelectedPathLongFormatRegular",
                                AssignerRegularity.Continuous,
                                0,
                                0,
                                AssignerFunctionLocation.UpperLeft)
                .AddFunction(LedOffId)
                .AddFunction("Group1RehearseMode",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("Group2RehearseMode",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("Group3RehearseMode",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("Group4RehearseMode",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("SoloInPlaceEnable",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("SampleRate",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("DanteDomains.DomainHandlerState",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("DanteDomains.HaveAllDetails",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("ExpiredLicencesStatus",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("Automation Preview Mode",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunctionGroup(GetFunctionGroupForRedundancyWiggleSolutions())
                .AddFunctionGroup(BuildTimeDisplayFunctionGroups(staticFunctionGroup), "StatusTimeSwapPoint")
                .AddFunctionGroup(GetFunctionGroupForConnectivitySolution(),
                                    null,
                                    null,
                                    null,
                                    "ConnActiveSwapPoint")
                .AddFunctionGroup(GetFunctionGroupForMainRemote(),
                                    null,
                                    null,
                                    null,
                                    "MainRemoteSwapPoint");

            // The connection-active and main/remote alternates are built here as standalone
            // groups. The swap points above refer to them only by the names returned from
            // GetFunctionGroupForConnectivitySolution and GetFunctionGroupForMainRemote.
            BuildConnectionActiveFunctionGroups();
            BuildMainRemoteFunctionGroups();
        }

        private void BuildConnectionActiveFunctionGroups()
        {
            // The Off alternate holds two NoFunctionId entries so that it has the same size as the
            // On group and the two controls in StatusBarConnectionActiveGroup.
            FunctionGroup disabledFunctionGroup = new FunctionGroup("StatusStripConnectionActiveGroup.Off",
                                                                        AssignerRegularity.Monitoring);

            // One placeholder for each of the two connection-active controls,
            // ShowfileSaveStatusCtrl and ShowfileNameCtrl.
            disabledFunctionGroup.AddFunction(NoFunctionId);
            disabledFunctionGroup.AddFunction(NoFunctionId);

            FunctionGroup enabledFunctionGroup = new FunctionGroup("StatusStripConnectionActiveGroup.On",
                                                                    AssignerRegularity.Monitoring);

            // Same two positions as the Off group; here the slots are filled with real functions.
            enabledFunctionGroup.AddFunction("ShowfileCommandStatus", AssignerRegularity.Monitoring, 0, 0, AssignerFunctionLocation.UpperRight);
            // This one entry uses AssignerRegularity.Regular, not Monitoring.
            enabledFunctionGroup.AddFunction("CurrentShowfilePath", AssignerRegularity.Regular, 0, 0, AssignerFunctionLocation.UpperRight);
        }

        private void BuildMainRemoteFunctionGroups()
        {
            // Selected by GetFunctionGroupForMainRemote when the connectivity mode is anything
            // other than Local, which leaves the single ConnectivityStatus control with no
            // function.
            FunctionGroup clientFunctionGroup = new FunctionGroup("StatusStripMainRemoteGroup.Remote",
                                                                        AssignerRegularity.Monitoring);
            clientFunctionGroup.AddFunction(NoFunctionId);

            FunctionGroup mainFunctionGroup = new FunctionGroup("StatusStripMainRemoteGroup.Main",
                                                                AssignerRegularity.Monitoring);
            // Selected only when the connectivity mode is Local. It has one entry, matching the
            // single control in StatusBarMainRemoteGroup.
            mainFunctionGroup.AddFunction("AudioServerClientsStatus", null, null, null, AssignerFunctionLocation.UpperRight);
        }

        /// <summary>
        /// Builds both time display alternates and returns the timecode group, which the caller
        /// nests under StatusTimeSwapPoint as the initial choice. The time-of-day group is handed
        /// only to the swapper.
        /// </summary>
        private FunctionGroup BuildTimeDisplayFunctionGroups(FunctionGroup parentGroup)
        {
            // Four functions, lining up with the four controls in TimeDisplayControls, from
            // TimecodeDisplay to ValidTimecodeReceived.
            FunctionGroup timeCode = new FunctionGroup("StatusBarTimecodeFunctions",
                                                            AssignerRegularity.Continuous)
                .AddFunction("CurrentTimecode",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("ActualAndRequestedFrameRatesDiffer",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("MmcLocateReceived",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight)
                .AddFunction("ValidTimecodeReceived",
                                AssignerRegularity.Monitoring,
                                0,
                                0,
                                AssignerFunctionLocation.UpperRight);

            // A single TimeOfDay function padded with three NoFunctionId entries, so the group has
            // four entries like the timecode group it swaps with.
            FunctionGroup timeOfDay = new FunctionGroup("StatusBarTimeOfDayFunctions",
                                                                    AssignerRegularity.Continuous)
                .AddFunction("TimeOfDay",
                                AssignerRegularity.Continuous,
                                0,
                                0,
                                AssignerFunctionLocation.UpperLeft)
                .AddFunction(NoFunctionId)
                .AddFunction(NoFunctionId)
                .AddFunction(NoFunctionId);

            // The swapper receives the parent and both alternates, so time display swapping is
            // handled there and not by the setting handlers in this class.
            m_StatusBarTimeDisplayFunctionSwapper = new StatusBarTimeDisplayFunctionSwapper(parentGroup, timeCode, timeOfDay);
         
            // The timecode group is the initial content; the time-of-day group is reachable only
            // through the swapper.
            return timeCode;
        }

        /// <summary>
        /// Adds four functions per RedundancyRank value, named after the rank's enum name, followed
        /// by two rank-independent functions. With a rank named X the names are XDspConnected,
        /// XDspConfigured, XDspHasErrors and XDspActive.
        /// </summary>
        private FunctionGroup GetFunctionGroupForRedundancyWiggleSolutions()
        {
            FunctionGroup redundancyFunctionGroup = new FunctionGroup("StatusStripDspRedundancyFunctions",
                                                                    AssignerRegularity.Monitoring);

            // Enum.GetValues returns every declared rank, so a new rank automatically gets four
            // more functions, and the control side grows by four as well.
            var ranks = Enum.GetValues(typeof(RedundancyRank)).Cast<RedundancyRank>();

            ranks.ForEach(rank =>
            {
                redundancyFunctionGroup.AddFunction($"{rank}DspConnected", null, null, null, AssignerFunctionLocation.UpperRight)
                                        .AddFunction($"{rank}DspConfigured", null, null, null, AssignerFunctionLocation.UpperRight)
                                        .AddFunction($"{rank}DspHasErrors", null, null, null, AssignerFunctionLocation.UpperRight)
                                        .AddFunction($"{rank}DspActive", null, null, null, AssignerFunctionLocation.UpperRight);
            });

            // These two trailing functions line up with RedundancyRankStatus and
            // OcpConnectionPermittedStatus at the end of the redundancy control group.
            redundancyFunctionGroup.AddFunction("AudioServerRedundancyRank", null, null, null, AssignerFunctionLocation.UpperRight)
                                    .AddFunction("DspConnectionPermitted", null, null, null, AssignerFunctionLocation.UpperRight);

            return redundancyFunctionGroup;
        }

        /// <summary>
        /// Nested as the second control subgroup, opposite the function group that sits at
        /// StatusTimeSwapPoint.
        /// </summary>
        private ControlGroup GetControlGroupForTimeDisplayControls()
        {
            ControlGroup timeDisplayControlGroup =
                new ControlGroup(
                    "TimeDisplayControls",
                    AssignerRegularity.Continuous);

            timeDisplayControlGroup.AddControl("TimecodeDisplay")
                .AddControl("ActualAndRequestedFrameRatesDiffer")
                .AddControl("MmcLocateReceived")
                .AddControl("ValidTimecodeReceived");

            return timeDisplayControlGroup;
        }

        /// <summary>
        /// Two controls that take either the two functions from StatusStripConnectionActiveGroup.On
        /// or the two placeholders from the Off group.
        /// </summary>
        private ControlGroup GetControlGroupForConnectionActive()
        {
            ControlGroup connectivityControlGroup =
                new ControlGroup(
                    "StatusBarConnectionActiveGroup",
                    AssignerRegularity.Continuous);

            connectivityControlGroup.AddControl("ShowfileSaveStatusCtrl")
                .AddControl("ShowfileNameCtrl");

            return connectivityControlGroup;
        }

        /// <summary>
        /// One control, filled by AudioServerClientsStatus in the Main group or left empty by the
        /// Remote group.
        /// </summary>
        private ControlGroup GetControlGroupForMainRemote()
        {
            ControlGroup mainRemoteControlGroup = new ControlGroup(
                    "StatusBarMainRemoteGroup",
                    AssignerRegularity.Continuous);

            mainRemoteControlGroup.AddControl("ConnectivityStatus");

            return mainRemoteControlGroup;
        }

        /// <summary>
        /// Mirror of GetFunctionGroupForRedundancyWiggleSolutions: four controls per rank in enum
        /// order, then two fixed controls.
        /// </summary>
        private ControlGroup GetRedundancyControlGroupForStatusBar()
        {
            ControlGroup redundancyWiggley = new ControlGroup(
                "StatusStripDspRedundancyControls",
                AssignerRegularity.Continuous);

            //Add status indicators for running DSP's
            var ranks = Enum.GetValues(typeof(RedundancyRank)).Cast<RedundancyRank>();

            // Control names use the engine number from GetDspEngineNumberFromRank, while the
            // function names use the rank's enum name. Both loops follow the same enum order, so
            // the positions still line up; for example a rank mapped to engine 2 yields
            // Engine2ConnectedStatusCtrl through Engine2ActiveStatusCtrl.
            ranks.Select(rank => rank.GetDspEngineNumberFromRank()).ForEach(engineNumber => 
            {
                redundancyWiggley.AddControl($"Engine{engineNumber}ConnectedStatusCtrl")
                                .AddControl($"Engine{engineNumber}ConfiguredStatusCtrl")
                                .AddControl($"Engine{engineNumber}HasErrorsStatusCtrl")
                                .AddControl($"Engine{engineNumber}ActiveStatusCtrl");
            });

            redundancyWiggley.AddControl("RedundancyRankStatus")
                             .AddControl("OcpConnectionPermittedStatus");

            return redundancyWiggley;
        }

        /// <summary>
        /// Builds any helper functions for the StatusStrip.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            // Each handler rereads its setting and swaps a nested group of the root function
            // group, so the root must already be registered under m_FunctionGroupId when a change
            // fires.
            ConnectivityModeSettingViewer.TheSettingsViewer.CurrentMode.ValueChanged += OnConnectivityModeChanged;
            // Drives ConnActiveSwapPoint through OnConnectionActiveChanged.
            ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.ValueChanged += OnConnectionActiveChanged;
        }

        private void OnConnectionActiveChanged(object sender, EventArgs e)
        {
            // The group name is chosen from the setting's current value and not from the event
            // arguments, so the swap always reflects the setting as it stands when the handler
            // runs.
            FunctionGroupId mainRemoteFunctionGroupId = new FunctionGroupId(GetFunctionGroupForConnectivitySolution(),
                                                                        AssignerRegularity.Monitoring);

            // Finds the root by the same id used in BuildFunctionGroups; the swap points are
            // defined on that group.
            FunctionGroup associatedGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(m_FunctionGroupId);
            associatedGroup.Swap("ConnActiveSwapPoint",
                                    mainRemoteFunctionGroupId);
        }

        /// <summary>
        /// Swaps MainRemoteSwapPoint to the Remote or Main group according to the current
        /// connectivity mode.
        /// </summary>
        private void OnConnectivityModeChanged(object sender, EventArgs e)
        {
            FunctionGroupId associatedGroupId = new FunctionGroupId(GetFunctionGroupForMainRemote(),
                                                                        AssignerRegularity.Monitoring);

            // Same lookup as in OnConnectionActiveChanged; both handlers act on the single root
            // group.
            FunctionGroup associatedGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(m_FunctionGroupId);
            associatedGroup.Swap("MainRemoteSwapPoint", associatedGroupId);
        }

        /// <summary>
        /// Maps the connection-active setting to a group name: true gives
        /// StatusStripConnectionActiveGroup.On with the showfile functions, and false gives the Off
        /// group of placeholders. Used both for the initial group at build time and on every
        /// setting change.
        /// </summary>
        private string GetFunctionGroupForConnectivitySolution()
        {
            const string turnOnSolution = "StatusStripConnectionActiveGroup.On";
            const string turnOffSolution = "StatusStripConnectionActiveGroup.Off";

            return ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting.GetBoolValue() ?
                                                                                            turnOnSolution :
                                                                                            turnOffSolution;
        }

        /// <summary>
        /// Maps the connectivity mode to a group name. Any mode other than Local gives
        /// StatusStripMainRemoteGroup.Remote, whose only entry is NoFunctionId, and Local gives
        /// StatusStripMainRemoteGroup.Main with AudioServerClientsStatus.
        /// </summary>
        private string GetFunctionGroupForMainRemote()
        {
            const string turnOnMainRemote = "StatusStripMainRemoteGroup.Remote";
            const string turnOffMainRemote = "StatusStripMainRemoteGroup.Main";

            return ConnectivityModeSettingViewer.TheSettingsViewer.CurrentMode.GetValue() !=  ConnectivityMode.Local ?
                                                                                            turnOnMainRemote :
                                                                                            turnOffMainRemote;
        }
    }
}
