/*
 * Builds the monitor setup assignments. For each control location passed to the constructor, it
 * builds a control group named by GetMonitorSetupControlGroupId, holding three top-level controls
 * and a nested group of per-leg controls. It also builds one function group,
 * MonitorSetupFunctionGroupId, with three matching functions and a swap point. Every
 * MonitorSectionId gets a section function group with the same 152 entries, in the same order, as
 * the nested control group: 12 shared entries, then 2 outputs times 14 legs times 5. The swap
 * point starts on the MainSection group, and SwapInMonitorSection later finds the group through
 * GroupManager and swaps another section's group in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BroadcastMainScreen.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class MonitorSetupGroups : GroupBuilder
    {
        /// <summary>
        /// BuildFunctionGroups creates the top-level function group under this id, and
        /// SwapInMonitorSection finds it again by the same id.
        /// </summary>
        public static readonly FunctionGroupId MonitorSetupFunctionGroupId =
            new FunctionGroupId("MonitorSetup", AssignerRegularity.AFL, 0, 0);

        /// <summary>
        /// The same string names the swap point where BuildFunctionGroups attaches the section
        /// group and where SwapInMonitorSection replaces it.
        /// </summary>
        private const string swapPointName = "monitorSectionSwapPoint_setup";
        private const string sectionFunctionsName = "monitorSectionFunctions_setup";

        /// <summary>
        /// Only two sections have entries, at MonitorSectionId.MainSection and MainSection + 1. Both share one name
        /// and differ only by their Bit6 index. Any other section value makes the dictionary
        /// lookups throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<MonitorSectionId, FunctionGroupId> monitorSectionFunctionGroupIds =
            new Dictionary<MonitorSectionId, FunctionGroupId>
            {
                { MonitorSectionId.MainSection, new FunctionGroupId(sectionFunctionsName, AssignerRegularity.Bit6, AssignerRegularityHelper.Min(AssignerRegularity.Bit6), 0) },
                { MonitorSectionId.MainSection + 1, new FunctionGroupId(sectionFunctionsName, AssignerRegularity.Bit6, AssignerRegularityHelper.Min(AssignerRegularity.Bit6)+1, 0) },
            };

        /// <summary>
        /// The name comes from the location's enum name, so AssignerControlLocation.MainScreen
        /// gives "MonitorSetup.MainScreen". BuildMonitorSetupControlGroup uses this id for each
        /// outer control group, so each location gets a distinct id.
        /// </summary>
        public static ControlGroupId GetMonitorSetupControlGroupId(AssignerControlLocation ctrlLocation)
        {
            return new ControlGroupId("MonitorSetup." + ctrlLocation, AssignerRegularity.AFL);
        }

        public static void SwapInMonitorSection(MonitorSectionId monitorSection)
        {
            // An unknown section throws KeyNotFoundException here, before any swap happens.
            var fId = monitorSectionFunctionGroupIds[monitorSection];
           
            // Replaces whatever section group sits at the swap point of the MonitorSetup function
            // group with the chosen section's group.
            Singleton<GroupManager>.Instance.FindFunctionGroup(MonitorSetupFunctionGroupId).Swap(swapPointName, fId);
        }

        /// <summary>
        /// The array is kept as given, and BuildControlGroups builds one control group set per
        /// element, or none if the array is empty.
        /// </summary>
        public MonitorSetupGroups(AssignerControlLocation[] controlsLocations)
        {
            controlLocations = controlsLocations;
        }

        protected override void BuildControlGroups()
        {
            foreach (var controlLocation in controlLocations)
            {
                BuildMonitorSetupControlGroup(controlLocation);
            }
        }

        private readonly AssignerControlLocation[] controlLocations;

        private const int numOutputs = 2;
        /// <summary>
        /// Used by both the control loop and the function loop, so both have the same number of
        /// Main legs.
        /// </summary>
        private const int numMainLegs = 12;
        private const int numAltLegs = 2;

        /// <summary>
        /// Builds the nested per-leg group first and then wraps it in the outer group.
        /// BuildFunctionGroups adds its functions in the same order as the controls here, entry for
        /// entry.
        /// </summary>
        private void BuildMonitorSetupControlGroup(AssignerControlLocation controlLocation)
        {
            var theMonitorSetupControlGroup = new ControlGroup("MonitorOutputPerLegCtrls" + controlLocation,
                                                               AssignerRegularity.AFL, channel:0, screenIndex:0,
                                                               controlLocation: controlLocation)
                                                               .AddControl("Monitor.MainFormatComponentLabels")
                                                               .AddControl("Monitor.AltFormatComponentLabels")
                                                               .AddControl("Monitor.InsertBEnable")
                                                               .AddControl("Monitor.CalibrateEnable")
                                                               .AddControl("Monitor.CalibrateSumModeEnable")
                                                               .AddControl("Monitor.SoloCancelInsert.A")
                                                               .AddControl("Monitor.SoloCancelInsert.B")
                                                               .AddControl("Monitor.SoloCancelInsert.Alt")
                                                               .AddControl("Monitor.Output1.MainOutputEnable")
                                                               .AddControl("Monitor.Output1.AltOutputEnable")
                                                               .AddControl("Monitor.Output2.MainOutputEnable")
                                                               .AddControl("Monitor.Output2.AltOutputEnable");

            // The two passes put output numbers 0 and 1 into the control names, and in each pass
            // the Main legs come before the Alt legs.
            for (int pair = 0; pair < 2; ++pair)
            {
                foreach (var registrySite in new[]{ 
                    new OutputNumLegsPair<string, int>("Main", numMainLegs), 
                    new OutputNumLegsPair<string, int>("Alt", 2)})
                {
                    // Each leg adds five controls. For example, pair 1, Alt, i 0 gives
                    // "Monitor.Alt1.Leg0.Trim.Val" through "Monitor.Alt1.Leg0.CalibrateEnable".
                    for (int i = 0; i < registrySite.NumLegs; ++i)
                    {
                        theMonitorSetupControlGroup
                            .AddControl("Monitor." + registrySite.Output + pair + ".Leg" + i + ".Trim.Val")
                            .AddControl("Monitor." + registrySite.Output + pair + ".Leg" + i + ".Trim.Str")
                            .AddControl("Monitor." + registrySite.Output + pair + ".Leg" + i + ".Delay.Val")
                            .AddControl("Monitor." + registrySite.Output + pair + ".Leg" + i + ".Delay.Str")
                            .AddControl("Monitor." + registrySite.Output + pair + ".Leg" + i + ".CalibrateEnable");
                    }
                }
            }

            // The outer group puts DualMode and the two section selectors ahead of the nested
            // group, which is the same order as the three functions and the swap point in
            // MonitorSetupFunctionGroupId.
            new ControlGroup(GetMonitorSetupControlGroupId(controlLocation), controlLocation)
            .AddControl("Monitor.DualMode")
            .AddControl("Monitor.SelectSection1")
            .AddControl("Monitor.SelectSection2")
            .AddControlGroup(theMonitorSetupControlGroup);
        }

        protected override void BuildFunctionGroups()
        {
            // Each MonitorSectionId value is looked up in monitorSectionFunctionGroupIds, so every
            // value of the enum needs an entry there.
            foreach (var monitorSection in Enum.GetValues(typeof (MonitorSectionId)).Cast<MonitorSectionId>())
            {
                // The first twelve functions line up with the twelve shared controls, and LedOnId
                // fills both Output1 enable slots.
                var theMonitorSectionFunctionGroup =
                    new FunctionGroup(monitorSectionFunctionGroupIds[monitorSection])
                        .AddFunction("MonitorSectionFormatComponentLabels.Main")
                        .AddFunction("MonitorSectionFormatComponentLabels.Alt")
                        .AddFunction("MonitorSectionMainInsertB")
                        .AddFunction("MonitorSectionCalibrateEnable")
                        .AddFunction("MonitorSectionCalibrateSum")
                        .AddFunction("MonitorSectionSoloCancelInsert.A")
                        .AddFunction("MonitorSectionSoloCancelInsert.B")
                        .AddFunction("MonitorSectionSoloCancelInsert.Alt")
                        .AddFunction(LedOnId)
                        .AddFunction(LedOnId)
                        .AddFunction("MonitorSectionMain2Enable")
                        .AddFunction("MonitorSectionAlt2Enable");

                // i runs from 1 to 2, one pass per output, giving names such as
                // "MonitorSectionMain2LevelTrim". Each leg adds five functions at destinationIndex
                // j, with the trim and delay functions each added twice to fill the Val and Str
                // slots.
                for (int i = 1; i <= 2; ++i)
                {
                    for (int j = 0; j < numMainLegs; j++)
                    {
                        theMonitorSectionFunctionGroup
                            .AddFunction("MonitorSectionMain" + i + "LevelTrim", destinationIndex: j)
                            .AddFunction("MonitorSectionMain" + i + "LevelTrim", destinationIndex: j)
                            .AddFunction("MonitorSectionMain" + i + "Delay", destinationIndex: j)
                            .AddFunction("MonitorSectionMain" + i + "Delay", destinationIndex: j)
                            .AddFunction("MonitorSectionMain" + i + "CalibrateEnable", destinationIndex: j);
                    }

                    // Alt legs have no delay function, so NoFunctionId fills the two delay slots
                    // and keeps five entries per leg, matching the five controls per Alt leg.
                    for (int j = 0; j < 2; j++)
                    {
                        theMonitorSectionFunctionGroup
                            .AddFunction("MonitorSectionAlt" + i + "LevelTrim", destinationIndex: j)
                            .AddFunction("MonitorSectionAlt" + i + "LevelTrim", destinationIndex: j)
                            .AddFunction(NoFunctionId)
                            .AddFunction(NoFunctionId)
                            .AddFunction("MonitorSectionAlt" + i + "CalibrateEnable", destinationIndex: j);
                    }
                    
                }
            }

            // In the top-level group, DualMode uses FrontPanel regularity, while the two section
            // selectors use AFL with a FrontPanel function location. The MainSection group is
            // attached at swapPointName as the starting section.
            new FunctionGroup(MonitorSetupFunctionGroupId)
                .AddFunction("MonitorSectionDualMode", 
                                AssignerRegularity.FrontPanel,
                                destinationIndex: 0, 
                                channel: 0)
                .AddFunction("SelectedMonitorSection1", 
                                AssignerRegularity.AFL,
                                destinationIndex: 0, 
                                channel: 0,
                                functionLocation: AssignerFunctionLocation.FrontPanel)
                .AddFunction("SelectedMonitorSection2", 
                                AssignerRegularity.AFL,
                                destinationIndex: 0, 
                                channel: 0,
                                functionLocation: AssignerFunctionLocation.FrontPanel)
                .AddFunctionGroup(monitorSectionFunctionGroupIds[MonitorSectionId.MainSection], swapPointName);
        }
    }
}
