/*
 * Builds the assigner configuration for the monitor popout. For each control location passed to
 * the constructor, it creates a control group holding a fixed, ordered list of monitor controls.
 * For each MonitorSectionId, it creates one function group whose function list mirrors that
 * control list entry for entry. A generic function group, MonitoringFunctionGroupId, holds a swap
 * point named by addressToken. BuildFunctionGroups fills that point with the MainSection group,
 * and SwapInMonitorSection later replaces it, through the GroupManager singleton, with the group
 * mapped to another section. The static nextMessage table links both paths, so every
 * MonitorSectionId either path meets needs an entry there, or the dictionary lookup throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class MainMonitorGroups : GroupBuilder
    {

        /// <summary>
        /// Identifies the generic function group that holds the swap point; BuildFunctionGroups
        /// creates a group under this id and SwapInMonitorSection looks it up by the same id.
        /// </summary>
        public static readonly FunctionGroupId MonitoringFunctionGroupId =
            new FunctionGroupId("MonitorPopout",
                AssignerRegularity.Regularity20);

        /// <summary>
        /// Maps each monitor section to the id of its section-specific function group; filled once
        /// by the static constructor and only read afterwards in this class.
        /// </summary>
        private static readonly Dictionary<MonitorSectionId, FunctionGroupId> nextMessage;
        static MainMonitorGroups()
        {
            nextMessage = new Dictionary<MonitorSectionId, FunctionGroupId>();

            // Both ids share generatorHeader and Regularity60 and differ only in the third
            // argument, which for PflSection is one more than for MainSection, keeping the two ids
            // distinct.
            nextMessage.Add(MonitorSectionId.MainSection,
                new FunctionGroupId(generatorHeader, AssignerRegularity.Regularity60,
                    AssignerRegularityHelper.Min(AssignerRegularity.Regularity60)));

            nextMessage.Add(MonitorSectionId.PflSection,
                new FunctionGroupId(generatorHeader, AssignerRegularity.Regularity60,
                    AssignerRegularityHelper.Min(AssignerRegularity.Regularity60) + 1));
        }

        /// <summary>
        /// Builds the id from the location's enum name, so AssignerControlLocation.IRouter yields
        /// "MonitorPopout.IRouter"; ChangeGroup uses it, so each configured location gets its own
        /// group id.
        /// </summary>
        public static ControlGroupId GetMonitoringControlGroupId(AssignerControlLocation ctrlLocation)
        {
            return new ControlGroupId("MonitorPopout." + ctrlLocation.ToString(), AssignerRegularity.Regularity20);
        }

        public static void SwapInMonitorSection(MonitorSectionId monitorSection)
        {
            // Throws KeyNotFoundException for a section that has no entry in nextMessage.
            FunctionGroupId nextFunction = nextMessage[monitorSection];

            // Exchanges whatever sits under addressToken in the generic group, the same token
            // under which BuildFunctionGroups attached the MainSection group, so this expects the
            // function groups to have been built already.
            Singleton<GroupManager>.Instance
                               .FindFunctionGroup(MonitoringFunctionGroupId)
                               .Swap(addressToken, nextFunction);
        }

        /// <summary>
        /// Locations for which BuildControlGroups builds a control group, in array order; the array
        /// reference is stored, not copied, so later changes the caller makes to its elements are
        /// seen here.
        /// </summary>
        private readonly AssignerControlLocation[] optionsEnabled;
        public MainMonitorGroups(AssignerControlLocation[] controlsLocations)
        {
            optionsEnabled = controlsLocations;
        }

        /// <summary>
        /// Swap point name shared by the AddFunctionGroup call in BuildFunctionGroups and the Swap
        /// call in SwapInMonitorSection.
        /// </summary>
        private const string addressToken = "monitorSectionSwapPoint_popout";
        private const string generatorHeader = "monitorSectionFunctions_popout";
        /// <summary>
        /// Length of each per-index run: the Mute, Solo and PhaseInvert switches and XyzPos options
        /// among the controls, and the matching Mute, Solo, Phase and XyzPos functions, each
        /// indexed 0 to 11.
        /// </summary>
        private const int nameCount = 12;

        /// <summary>
        /// An empty optionsEnabled array produces no control groups.
        /// </summary>
        protected override void BuildControlGroups()
        {
            foreach (AssignerControlLocation captionSet in optionsEnabled)
            {
                ChangeGroup(captionSet);
            }
        }
        /// <summary>
        /// Builds the control tree for one location and fills it with the full monitor control
        /// list.
        /// </summary>
        private void ChangeGroup(AssignerControlLocation captionSet)
        {
            var monitorGroupId = GetMonitoringControlGroupId(captionSet);

            // Outer group is keyed by the location-specific id but built with IRouter as its
            // location; the controls go into the nested group below, which carries the real
            // location as its source.
            var mainGroup =
                new ControlGroup(monitorGroupId, AssignerControlLocation.IRouter);


            var monitorGroup =
                new ControlGroup("TheMainMonitorControls" + captionSet.ToString(), AssignerRegularity.Regularity0, source: captionSet);
            mainGroup.AddControlGroup(monitorGroup);


            // The sequence here is matched entry for entry by the function runs in
            // BuildFunctionGroups; for example, the six SelectMainMonitorControls entries face six
            // NoFunctionId placeholders, and the six numerical-entry controls face the second run
            // of level functions.
            monitorGroup
               .AddControl("MainMonitorControls.DualMode")
               .AddControl("MainMonitorControls.SelectedMonitorSection")

               .AddControl("MainMonitorControls.MainMon1")
               .AddControl("MainMonitorControls.MainMon2")
               .AddControl("MainMonitorControls.AltMon1")
               .AddControl("MainMonitorControls.AltMon2")
               .AddControl("MainMonitorControls.OutputMainCtrl")
               .AddControl("MainMonitorControls.OutputAltCtrl")
               .AddControl("MainMonitorControls.OutputPflCtrl")
               .AddControl("MainMonitorControls.DimCtrl")
               .AddControl("MainMonitorControls.InputPflCtrl")
               .AddControl("MainMonitorControls.InputAflCtrl")

               .AddControl("SelectMainMonitorControls.OutputMainCtrl")
               .AddControl("SelectMainMonitorControls.OutputAltCtrl")
               .AddControl("SelectMainMonitorControls.OutputPflCtrl")
               .AddControl("SelectMainMonitorControls.DimCtrl")
               .AddControl("SelectMainMonitorControls.InputPflCtrl")
               .AddControl("SelectMainMonitorControls.InputAflCtrl")

               .AddControl("MainMonitorControls.CutStateCtrl")
               .AddControl("MainMonitorControls.DimStateCtrl")
               .AddControl("MainMonitorControls.LRReverseStateCtrl")
               .AddControl("MainMonitorControls.LeftInvertStateCtrl")
               .AddControl("MainMonitorControls.PFLToMainStateCtrl")
               .AddControl("MainMonitorControls.AltMonitorStateCtrl")
               .AddControl("MainMonitorControls.MonoStateCtrl")
               .AddControl("MainMonitorControls.StereoStateCtrl")

               .AddControl("MainMonitorControls.Ext1SumEnableCtrl")

               .AddControl("MainMonitorControls.SelectSourceExt1Ctrl")
               .AddControl("MainMonitorControls.SelectSourceExt2Ctrl")

               .AddControl("MainMonitorControls.OutputMainNumericalEntryCtrl")
               .AddControl("MainMonitorControls.OutputAltNumericalEntryCtrl")
               .AddControl("MainMonitorControls.OutputPflNumericalEntryCtrl")
               .AddControl("MainMonitorControls.DimNumericalEntryCtrl")
               .AddControl("MainMonitorControls.InputPflNumericalEntryCtrl")
               .AddControl("MainMonitorControls.InputAflNumericalEntryCtrl");

            // Preset controls, paired with the six preset functions that close the first long
            // function chain.
            monitorGroup
               .AddControl("MainMonitorControls.MainPresetLevelCtrl")
               .AddControl("MainMonitorControls.MainStorePresetLevelCtrl")
               .AddControl("MainMonitorControls.MainRecallPresetLevelCtrl")
               .AddControl("MainMonitorControls.AltTrimPresetLevelCtrl")
               .AddControl("MainMonitorControls.AltTrimStorePresetLevelCtrl")
               .AddControl("MainMonitorControls.AltTrimRecallPresetLevelCtrl");

            // Adds five controls per index, 120 in all; for i = 1 the first name is
            // "MainMonitorControls.SelectSourceExt11Ctrl", because the index is appended straight
            // after Ext1 with no separator.
            for (int i = 1; i <= 24; i++)
            {
                monitorGroup.AddControl("MainMonitorControls.SelectSourceExt1" + i.ToString() + "Ctrl");
                monitorGroup.AddControl("MainMonitorControls.SelectSourceExt2" + i.ToString() + "Ctrl");
                monitorGroup.AddControl("MainMonitorControls.SelectSumSourceExt1" + i.ToString() + "Ctrl");

                monitorGroup.AddControl("MainMonitorControls.External1SourceNameLabel" + i.ToString() + "Ctrl");
                monitorGroup.AddControl("MainMonitorControls.External2SourceNameLabel" + i.ToString() + "Ctrl");
            }
            // These two follow the 24-index run and pair with the unnumbered External1Select and
            // External2Select functions.
            monitorGroup.AddControl("MainMonitorControls.SelectSourceExt1NumberCtrl");
            monitorGroup.AddControl("MainMonitorControls.SelectSourceExt2NumberCtrl");



            // Second block, under the MiscMonitorControls prefix, mirrored by the function chain
            // in BuildFunctionGroups that starts again with MonitorSectionDualMode and the display
            // function.
            monitorGroup
               .AddControl("MiscMonitorControls.DualMode")
               .AddControl("MiscMonitorControls.SelectedMonitorSection")

               .AddControl("MiscMonitorControls.IsolateMainLevelCtrl")
               .AddControl("MiscMonitorControls.IsolateMainMuteCtrl")
               .AddControl("MiscMonitorControls.AltMonoCtrl")
               .AddControl("MiscMonitorControls.AltMonitorCtrl")
               .AddControl("MiscMonitorControls.PFLMonoCtrl")
               .AddControl("MiscMonitorControls.AltStereoReturnCtrl")
               .AddControl("MiscMonitorControls.AltDMixCtrl")
               .AddControl("MiscMonitorControls.PFLAutoDimCtrl")
               .AddControl("MiscMonitorControls.MainInsACtrl")

               .AddControl("MiscMonitorControls.MonoFromCtrl")
               .AddControl("MiscMonitorControls.MonoToCtrl")

               .AddControl("MiscMonitorControls.AltMuteLCtrl")
               .AddControl("MiscMonitorControls.AltMuteRCtrl")

               .AddControl("MiscMonitorControls.MainAFLSourceCtrl")
               .AddControl("MiscMonitorControls.MainPFLSourceCtrl")
               .AddControl("MiscMonitorControls.AltAFLSourceCtrl")
               .AddControl("MiscMonitorControls.AltPFLSourceCtrl")
               .AddControl("MiscMonitorControls.PFLPFLSourceCtrl")
               .AddControl("MiscMonitorControls.SoloSwitchesActive")
               .AddControl("MiscMonitorControls.PhaseInvertSwitchesActive")
               .AddControl("MiscMonitorControls.AltMon2")
               .AddControl("MiscMonitorControls.MainMon2")
               .AddControl("MiscMonitorControls.Ext1SumEnable");

            // Adds 36 switch controls: Mute switches 0 to 11 first, then Solo, then PhaseInvert,
            // with names such as "MiscMonitorControls.Mute.Switch0".
            foreach (string suffix in new[] { "Mute", "Solo", "PhaseInvert" })
            {
                for (int i = 0; i < nameCount; i++)
                {
                    monitorGroup.AddControl("MiscMonitorControls." + suffix + ".Switch" + i);
                }
            }

            // One control name added 12 times, the entries told apart only by optionIndex 0 to 11.
            for (int i = 0; i < nameCount; i++)
            {
                monitorGroup.AddControl("MiscMonitorControls.MainFormatXyzPos", optionIndex: i);
            }
        }

        protected override void BuildFunctionGroups()
        {
            // Every value of MonitorSectionId is visited, and each needs an entry in nextMessage
            // or the lookup below throws.
            var monitorSectionList = Enum.GetValues(typeof(MonitorSectionId)).Cast<MonitorSectionId>();

            FunctionGroup genericFunctionGroup = new FunctionGroup(MonitoringFunctionGroupId);

            foreach (MonitorSectionId monitorSection in monitorSectionList)
            {
                // Each section gets a function group under its own id from nextMessage; the
                // contents are built identically for every section, except that the display
                // function id is derived from the section's description.
                FunctionGroup specificMonitorSectionGroup = new FunctionGroup(nextMessage[monitorSection]);

                // Runs in the same order as the controls in ChangeGroup: DualMode and the display
                // function face DualMode and SelectedMonitorSection, the four
                // Main2Active/Alt2Active entries face MainMon1 to AltMon2, and the six
                // NoFunctionId entries hold the places of the six SelectMainMonitorControls.
                specificMonitorSectionGroup.AddFunction("MonitorSectionDualMode", AssignerRegularity.Regularity2, 0, 0)
                                           .AddFunction(new NetworkFunctionId(CommonFunctionStore.GetDisplayFunctionId(monitorSection.ToDescription()), assignerFunctionLocation: AssignerFunctionLocation.MasterController))
                                           .AddFunction("MonitorSectionMain2Active.Invert")
                                           .AddFunction("MonitorSectionMain2Active")
                                           .AddFunction("MonitorSectionAlt2Active.Invert")
                                           .AddFunction("MonitorSectionAlt2Active")

                                           .AddFunction("MonitorSectionMainLevel")
                                           .AddFunction("MonitorSectionAltTrim")
                                           .AddFunction("MonitorSectionPFLLevel")
                                           .AddFunction("MonitorSectionMainDimLevel")
                                           .AddFunction("MonitorSectionPFLInputGain")
                                           .AddFunction("MonitorSectionAFLInputGain")
                                           .AddFunction(NoFunctionId)
                                           .AddFunction(NoFunctionId)
                                           .AddFunction(NoFunctionId)
                                           .AddFunction(NoFunctionId)
                                           .AddFunction(NoFunctionId)
                                           .AddFunction(NoFunctionId)

                                           .AddFunction("MonitorSectionMainCutState")
                                           .AddFunction("MonitorSectionMainDimState")
                                           .AddFunction("MonitorSectionMainLRReverse")
                                           .AddFunction("MonitorSectionMainLeftInvert")
                                           .AddFunction("MonitorSectionPFLToMain")
                                           .AddFunction("MonitorSectionAltFlip")
                                           .AddFunction("MonitorSectionMainMonitorMode.Mono")
                                           .AddFunction("MonitorSectionMainMonitorMode.Stereo")
                                           .AddFunction("MonitorSectionExternalSumEnable", optionIndex: 1)
                                           .AddFunction("MonitorSectionMainMonitorSource.Ext1")
                                           .AddFunction("MonitorSectionMainMonitorSource.Ext2")
                                           .AddFunction("MonitorSectionMainLevel")
                                           .AddFunction("MonitorSectionAltTrim")
                                           .AddFunction("MonitorSectionPFLLevel")
                                           .AddFunction("MonitorSectionMainDimLevel")
                                           .AddFunction("MonitorSectionPFLInputGain")
                                           .AddFunction("MonitorSectionAFLInputGain")
                                           .AddFunction("MonitorSectionMainLevel.PresetLevel")
                                           .AddFunction("MonitorSectionMainLevel.StorePresetLevel")
                                           .AddFunction("MonitorSectionMainLevel.RecallPresetLevel")
                                           .AddFunction("MonitorSectionAltTrim.PresetLevel")
                                           .AddFunction("MonitorSectionAltTrim.StorePresetLevel")
                                           .AddFunction("MonitorSectionAltTrim.RecallPresetLevel");

                // Five functions per index match the five controls per index in ChangeGroup; the
                // Select functions carry the index in their name, while the sum-select and label
                // functions share one name each and use optionIndex i - 1, so i = 1 gives option 0
                // and i = 24 gives option 23.
                for (int i = 1; i <= 24; i++)
                {
                    specificMonitorSectionGroup.AddFunction("MonitorSectionExternal1Select." + i)
                        .AddFunction("MonitorSectionExternal2Select." + i)
                        .AddFunction("MonitorSectionExt1SumSelect", optionIndex: i - 1)
                        .AddFunction("MonitorSectionExternal1SourceNameLabel", optionIndex: i - 1)
                        .AddFunction("MonitorSectionExternal2SourceNameLabel", optionIndex: i - 1);
                }
                specificMonitorSectionGroup.AddFunction("MonitorSectionExternal1Select")
                                           .AddFunction("MonitorSectionExternal2Select");

                // Starts the chain paired with the MiscMonitorControls block, again opening with
                // DualMode and the display function.
                specificMonitorSectionGroup.AddFunction("MonitorSectionDualMode", AssignerRegularity.Regularity2, 0, 0)
                                           .AddFunction(new NetworkFunctionId(CommonFunctionStore.GetDisplayFunctionId(monitorSection.ToDescription()), assignerFunctionLocation: AssignerFunctionLocation.MasterController))
                                           .AddFunction("MonitorSectionAltIsolateMainLevel")
                                           .AddFunction("MonitorSectionAltIsolateMainMute")
                                           .AddFunction("MonitorSectionAltMono")
                                           .AddFunction("MonitorSectionAltMonitor")
                                           .AddFunction("MonitorSectionPFLMono")
                                           .AddFunction("MonitorSectionAltStereoReturn")
                                           .AddFunction("MonitorSectionAltDMix")
                                           .AddFunction("MonitorSectionPFLAutoDim")
                                           .AddFunction("MonitorSectionMainInsertA")
                                           .AddFunction("MonitorSectionMonoFrom")
                                           .AddFunction("MonitorSectionMonoTo");
                // Options 0 and 1 line up with the AltMuteLCtrl and AltMuteRCtrl controls.
                for (int i = 0; i < 2; i++)
                {
                    specificMonitorSectionGroup.AddFunction("MonitorSectionAltMute", optionIndex: i);
                }
                specificMonitorSectionGroup.AddFunction("MonitorSectionMainAFLSource")
                                           .AddFunction("MonitorSectionMainPFLSource")
                                           .AddFunction("MonitorSectionAltAFLSource")
                                           .AddFunction("MonitorSectionAltPFLSource")
                                           .AddFunction("MonitorSectionPFLPFLSource")
                                           .AddFunction("MonitorSectionMainFormatComponentSwitchMode.Solo")
                                           .AddFunction("MonitorSectionMainFormatComponentSwitchMode.PhaseInvert")
                                           .AddFunction("MonitorSectionAlt2Active")
                                           .AddFunction("MonitorSectionMain2Active")
                                           .AddFunction("MonitorSectionExternalSumEnable", optionIndex: 1);

                // The suffix Phase lines up with the PhaseInvert switch controls; each suffix adds
                // 12 functions with optionIndex 0 to 11, in the same order as the controls.
                foreach (string suffix in new[] { "Mute", "Solo", "Phase" })
                {
                    for (int i = 0; i < nameCount; i++)
                    {
                        specificMonitorSectionGroup.AddFunction("MonitorSectionMain" + suffix, optionIndex: i);
                    }
                }

                // Matches the 12 MainFormatXyzPos controls, option for option.
                for (int i = 0; i < nameCount; i++)
                {
                    specificMonitorSectionGroup.AddFunction("MonitorSectionMainFormatXyzPos", optionIndex: i);
                }


            }

            // Only the MainSection group is attached to the generic group here, so it sits at the
            // swap point until SwapInMonitorSection exchanges it for another section's group.
            genericFunctionGroup.AddFunctionGroup(nextMessage[MonitorSectionId.MainSection], addressToken);
        }
    }
}
