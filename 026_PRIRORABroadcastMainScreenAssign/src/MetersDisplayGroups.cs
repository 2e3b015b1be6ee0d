/*
 * Sets up the meter-strip display on the main screen as control groups and function groups.
 * Control groups list the display elements: sixteen mono strips and one master fader summary
 * strip, each given the same 22 controls in a fixed display order. Function groups list what
 * drives those elements: one group per specifier of every layerable path regularity, one summary
 * group that forwards to the master fader path, and one blank group. Each function group gets
 * exactly 22 entries in the control order, with NoFunctionId or LedOffId filling the slots a
 * regularity lacks, so entry N stays in line with control N.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Every builder here is static, and the two overrides only call them.
    /// </summary>
    public class MetersDisplayGroups : GroupBuilder
    {
        /// <summary>
        /// PerStripMetersControlGroupName names all sixteen strip groups, which differ only in
        /// their channel index of 1 to 16.
        /// </summary>
        public const string PerStripMetersControlGroupName = "MetersDisplayControls";
        public const string GlobalPerStripMetersControlGroupName = "MetersDisplayControls.Global";
        public const string SummaryMetersControlGroupName = "SummaryMeterDisplayControls";

        /// <summary>
        /// MetersFunctionGroupName is the name each regularity's specifier is turned into a
        /// FunctionGroupId with, and SummaryMetersFunctionGroupName names the one master fader
        /// function group.
        /// </summary>
        public const string MetersFunctionGroupName = "MetersDisplayFunctions";
        public const string GlobalMetersFunctionGroupName = "GlobalMeterDisplayFunctions";
        public const string SummaryMetersFunctionGroupName = "SummaryMeterDisplayFunctions";

        /// <summary>
        /// The control groups and function groups are built separately and hold no references to
        /// each other here. They line up only through matching entry counts and order.
        /// </summary>
        protected override void BuildControlGroups()
        {
            BuildMeterControlGroups();
        }

        protected override void BuildFunctionGroups()
        {
            BuildMeterFunctionGroups();
        }

        /// <summary>
        /// Adds the 22 controls in display order, each named as the group's Id.Name plus a dotted
        /// suffix. The function builders below fill their slots in this same order. Adding,
        /// removing or reordering a control here therefore needs the same change in
        /// BuildMeterFunctionGroup and BuildSummaryMeterFunctionGroup to keep counts and positions
        /// matched.
        /// </summary>
        static void AddMeterControls(ControlGroup controlGroup)
        {
            string name = controlGroup.Id.Name;

            // show only meter - attention: order of these lines is order on display
            controlGroup.AddControl(name + ".SignalMeter")
            .AddControl(name + ".AutoMixIn")
            .AddControl(name + ".AutoMixAutoGainMeter")
            .AddControl(name + ".AutoMixGateGainMeter")
            .AddControl(name + ".FaderGain")
            .AddControl(name + ".FaderMute")
            .AddControl(name + ".Dynamics1.CompressorMeter")
            .AddControl(name + ".Dynamics2.CompressorMeter")
            .AddControl(name + ".Dynamics1.DeEsserMode")
            .AddControl(name + ".Dynamics2.DeEsserMode")
            .AddControl(name + ".Dynamics1.GateMeter.Status")
            .AddControl(name + ".Dynamics1.GateMeter.Enabled")
            .AddControl(name + ".Dynamics2.GateMeter.Status")
            .AddControl(name + ".Dynamics2.GateMeter.Enabled")
            .AddControl(name + ".RoutedOfflineStatus.SourceABSelect")
            .AddControl(name + ".RoutedOfflineStatus.RecordReturnActive")
            .AddControl(name + ".RoutedOfflineStatus.InputA")
            .AddControl(name + ".RoutedOfflineStatus.InputB")
            .AddControl(name + ".RoutedOfflineStatus.RecordReturn")
            .AddControl(name + ".PathIsLive")
            .AddControl(name + ".PathIsPathLiveSource")
            .AddControl(name + ".PathSelected");
        }

        static void BuildMeterControlGroups()
        {
            // The channel runs from 1 to 16 inclusive, giving sixteen Mono groups that share one
            // name and differ by the channel argument. The 0 after it is passed unchanged each
            // time.
            for (int channel = 1; channel <= 16; channel++)
            {
                AddMeterControls(new ControlGroup(PerStripMetersControlGroupName, AssignerRegularity.Mono, channel, 0, AssignerControlLocation.LcdDisplay));
            }

            // The summary strip uses MasterFaderPath regularity with index 0, and gets the same
            // 22-control list as a regular strip.
            AddMeterControls((new ControlGroup(SummaryMetersControlGroupName, AssignerRegularity.MasterFaderPath, 0, 0, AssignerControlLocation.LcdDisplay)));
        }

        static void BuildMeterFunctionGroups()
        {
            // SelectMany flattens the specifiers of every layerable regularity into one lazy
            // sequence, which the foreach reads once. Each specifier becomes an id under
            // MetersFunctionGroupName, so each specifier gets one regular meter function group.
            IEnumerable<FunctionGroupSpecifier> specifiers = PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity));

            foreach (FunctionGroupSpecifier specifier in specifiers)
            {
                var functionGroupId = specifier.ToFunctionGroupId(MetersFunctionGroupName);

                BuildMeterFunctionGroup(functionGroupId);
            }
            BuildSummaryMeterFunctionGroup();

            // The blank group uses AssignerRegularity.None and zero indices and goes through the
            // same builder. Its 22 slots are whatever each PathRegularityConfig check gives for
            // None.
            BuildMeterFunctionGroup(new FunctionGroupId("BlankMetersDisplayFunction", AssignerRegularity.None, 0, 0));
        }

        /// <summary>
        /// Builds one function group by asking PathRegularityConfig, section by section, what the
        /// group's regularity supports. Each section adds the same number of entries on both
        /// branches (1, 3, 2, 8, 5, 2, then 1, for 22 in all). A missing feature therefore leaves
        /// NoFunctionId in its slots instead of shifting the later entries. For example, a
        /// regularity without dynamics still gets eight NoFunctionId entries at slots 7 to 14,
        /// which keeps SourceABSelect at slot 15, opposite the RoutedOfflineStatus.SourceABSelect
        /// control.
        /// </summary>
        static void BuildMeterFunctionGroup(FunctionGroupId functionGroupId)
        {
            FunctionGroup group = new FunctionGroup(functionGroupId);
            AssignerRegularity regularity = functionGroupId.Regularity;

            // Slot 1 sits opposite SignalMeter. It is forwarded to the monitor when the regularity
            // has a meter and left empty when it does not.
            if (PathRegularityConfig.HasMeter(regularity, true))
                group.AddFunction("Meter", displayAs: AssignerFunctionLocation.ForwardToMonitor);
            else
                group.AddFunction(NoFunctionId);


            // Slots 2 to 4 sit opposite AutoMixIn, AutoMixAutoGainMeter and AutoMixGateGainMeter,
            // in that order.
            if (PathRegularityConfig.HasAutoMix(regularity))
            {
                group.AddFunction("AutoMixMemberIn", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("AutoMixMemberAutoGainMeter", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("AutoMixMemberGateGainMeter", displayAs: AssignerFunctionLocation.ForwardToMonitor);
            }
            else
            {
                group.AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId);
            }


            if (PathRegularityConfig.HasFader(regularity))
            {
                group.AddFunction("FaderGain", displayAs: AssignerFunctionLocation.ForwardToMonitor);
                // On a fader path, a DAW control path gets LedOffId in the mute slot (slot 6)
                // instead of FaderMute. The gain slot is the same in both cases.
                if (PathRegularityConfig.IsDawControlPath(regularity))
                    group.AddFunction(LedOffId);
                else
                    group.AddFunction("FaderMute", displayAs: AssignerFunctionLocation.ForwardToMonitor);
            }
            else
            {
                group.AddFunction(NoFunctionId).AddFunction(NoFunctionId);
            }


            // The eight dynamics entries run: compressor/de-esser meter 1 and 2, de-esser mode 1
            // and 2, then gate status and gate in for section 1, then for section 2. This matches
            // the control order, where the gate Status control comes before Enabled.
            if (PathRegularityConfig.HasDynamics(regularity))
            {
                group.AddFunction("Dynamics1CompDeEsserGainMeter", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("Dynamics2CompDeEsserGainMeter", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("Dynamics1DeEsserMode", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("Dynamics2DeEsserMode", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("Dynamics1GateStatusMeter", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("Dynamics1GateIn", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("Dynamics2GateStatusMeter", displayAs: AssignerFunctionLocation.ForwardToMonitor)
                .AddFunction("Dynamics2GateIn", displayAs: AssignerFunctionLocation.ForwardToMonitor);
            }
            else
            {
                group.AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId);
                group.AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId);
            }

            // Slots 15 to 19 pair in order with the five RoutedOfflineStatus controls.
            if (PathRegularityConfig.HasOfflineIoIndicationOption(regularity))
            {
                group.AddFunction("SourceABSelect", displayAs: AssignerFunctionLocation.ForwardToMonitor)
               .AddFunction("RecordReturnActive", displayAs: AssignerFunctionLocation.ForwardToMonitor)
               .AddFunction("Input A Routed Offline Status", displayAs: AssignerFunctionLocation.ForwardToMonitor)
               .AddFunction("Input B Routed Offline Status", displayAs: AssignerFunctionLocation.ForwardToMonitor)
               .AddFunction("Record Return Routed Offline Status", displayAs: AssignerFunctionLocation.ForwardToMonitor);
            }
            else
            {
                group.AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId).AddFunction(NoFunctionId);
            }


            if (PathRegularityConfig.HasPathLiveIndicator(regularity))
            {
                group.AddFunction("PathIsLive", displayAs: AssignerFunctionLocation.ForwardToMonitor);
                group.AddFunction("PathIsPathLiveSource", displayAs: AssignerFunctionLocation.ForwardToMonitor);
            }
            else
            {
                group.AddFunction(NoFunctionId);
                group.AddFunction(NoFunctionId);
            }

            // The last slot is filled for every regularity. It is the only entry here sent with
            // ForwardToSelection instead of ForwardToMonitor, and it sits opposite PathSelected.
            group.AddFunction("IsMasterSelectedPath", displayAs: AssignerFunctionLocation.ForwardToSelection);
        }

        /// <summary>
        /// Builds the master fader strip's group. Each entry is the Id of a new forwarding display
        /// function that names "MasterFaderPath" and the per-strip function it forwards to; for
        /// example, MasterMeter.FaderGain forwards to FaderGain. It keeps the same 22-slot layout
        /// as the per-strip groups.
        /// </summary>
        static void BuildSummaryMeterFunctionGroup()
        {
            FunctionGroup group = new FunctionGroup(SummaryMetersFunctionGroupName, AssignerRegularity.MasterFaderPath, 0, 0);

            // Slot 1 uses MasterMeterDisplayFunction, which takes the path name but, unlike the
            // forwarding types that follow, no target function name.
            group.AddFunction((new MasterMeterDisplayFunction("MasterMeter.Meter", AssignerRegularity.None, 0, 0, "MasterFaderPath")).Id);
            // Only the AutoMixIn and FaderMute entries pass displayAs here. The other forwarding
            // entries use whatever their constructors default to.
            group.AddFunction((new AutomixPathForwardingDisplayFunction("MasterMeter.AutoMixIn", AssignerRegularity.None, 0, 0, "MasterFaderPath", "AutoMixMemberIn", displayAs: DisplayAs.ForwardToMonitor)).Id)
                .AddFunction((new AutomixPathForwardingDisplayFunction("MasterMeter.AutoGain", AssignerRegularity.None, 0, 0, "MasterFaderPath", "AutoMixMemberAutoGainMeter")).Id)
                .AddFunction((new AutomixPathForwardingDisplayFunction("MasterMeter.GateGain", AssignerRegularity.None, 0, 0, "MasterFaderPath", "AutoMixMemberGateGainMeter")).Id);
            group.AddFunction((new FaderPathForwardingDisplayFunction("MasterMeter.FaderGain", AssignerRegularity.None, 0, 0, "MasterFaderPath", "FaderGain")).Id)
                .AddFunction((new FaderPathForwardingDisplayFunction("MasterMeter.FaderMute", AssignerRegularity.None, 0, 0, "MasterFaderPath", "FaderMute", displayAs: DisplayAs.ForwardToMonitor)).Id);
            group.AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics1CompDeEsserGainMeter", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics1CompDeEsserGainMeter")).Id)
                .AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics2CompDeEsserGainMeter", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics2CompDeEsserGainMeter")).Id)
                .AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics1DeEsserMode", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics1DeEsserMode")).Id)
                .AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics2DeEsserMode", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics2DeEsserMode")).Id)
                .AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics1GateStatusMeter", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics1GateStatusMeter")).Id)
                .AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics1GateIn", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics1GateIn")).Id)
                .AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics2GateStatusMeter", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics2GateStatusMeter")).Id)
                .AddFunction((new DynamicsForwardingDisplayFunction("MasterMeter.Dynamics2GateIn", AssignerRegularity.None, 0, 0, "MasterFaderPath", "Dynamics2GateIn")).Id);
            // The five offline IO slots (15 to 19) stay empty on the summary strip, which keeps
            // the path-live entries at slots 20 and 21.
            group.AddFunction(NoFunctionId);
            group.AddFunction(NoFunctionId);
            group.AddFunction(NoFunctionId);
            group.AddFunction(NoFunctionId);
            group.AddFunction(NoFunctionId);
            group.AddFunction((new PathLiveForwardingDisplayFunction("MasterMeter.PathIsLive", AssignerRegularity.None, 0, 0, "MasterFaderPath", "PathIsLive")).Id)
                .AddFunction((new PathLiveForwardingDisplayFunction("MasterMeter.PathIsPathLiveSource", AssignerRegularity.None, 0, 0, "MasterFaderPath", "PathIsPathLiveSource")).Id);
            // Slot 22, opposite PathSelected, is empty here, whereas the per-strip groups fill it
            // with IsMasterSelectedPath.
            group.AddFunction(NoFunctionId);
        }
    }
}
