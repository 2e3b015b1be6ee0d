/*
 * Builds the strip-level selection functions for the function panel and the bay. These step the
 * panel from a section to a subsection and from a subsection to a page, and switch the bay between
 * its EQ and dynamics pages. It also builds two combined Input switches and the query-encoder
 * colour switches. The BuildSelectionFunctions override runs three static builders in a fixed
 * order. Each builder constructs RadioGroupSelectionFunctions, AndSwitchFunction and
 * BaseColourChangeSwitch objects without keeping them, so everything they do happens in their
 * constructors. Each radio group is given the function it extends, a new section name, and
 * page-group specifiers. Those specifiers come from StripFunctionPanelFunctionsGroups or from
 * layerable path regularities filtered by a capability check and flattened with
 * GetFunctionGroupSpecifiers. No instance state is shared; the builders share only the
 * dynamicsCount constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class FunctionPanelGroupSharedFunctions : GroupBuilder
    {
        /// <summary>
        /// Number of dynamics processors per strip. All three dynamics loops read it: the
        /// subsection loop, the page loop and the bay loop. Raising it to 3 would add a third set
        /// of groups named Dynamics3 in each of them.
        /// </summary>
        private const int dynamicsCount = 2;

        public FunctionPanelGroupSharedFunctions() { }
        /// <summary>
        /// Left empty: this builder adds no control groups and no function groups, only selection
        /// functions.
        /// </summary>
        protected override void BuildControlGroups() { }
        protected override void BuildFunctionGroups() { }

        /// <summary>
        /// Runs the subsection builder, then the page builder, then the bay builder. Page groups
        /// name subsection functions such as "StripFPSubSection.EQ.Filters", which the first
        /// builder lists as targets.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            BuildSubSectionSelectionFunctions();
            BuildPageSelectionFunctions();
            BuildBaySelectionFunctions();
        }

        /// <summary>
        /// Builds one radio group per strip function-panel section: Fader, EQ, each dynamics
        /// processor, Panner and Input. Each group adds a "SubSection" level whose entries select a
        /// "StripFPSubSection.*" function.
        /// </summary>
        private static void BuildSubSectionSelectionFunctions()
        {
            // Fader, EQ, dynamics and Input use this one fixed specifier set for their new pages.
            // Panner instead builds its set from the regularities that can pan.
            FunctionGroupSpecifier[] swappable =
                StripFunctionPanelFunctionsGroups.SwappableStripFpFunctionGroupSpecifiers;

            // The first FunctionDetails argument is the selector's function name, the second its
            // legend strings, the third the subsection it selects. Fader1 is the only entry here
            // without its own ledColour.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSection.Fader", newSectionName: "SubSection", newPageGroups: swappable,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelFader.Fader1", new[] { "Fader" },
                        "StripFPSubSection.Fader.Fader1"),
                    new("SelectFunctionPanelFader.Fader2", new[] { "2nd Gain" },
                        "StripFPSubSection.Fader.Fader2", ledColour: LedColourType.Yellow),
                    new("SelectFunctionPanelFader.Automix", new[] { "Automix" },
                        "StripFPSubSection.Fader.Automix", ledColour: LedColourType.Yellow)
                });

            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSection.EQ", newSectionName: "SubSection",
                newPageGroups: swappable, functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelEQFiltersSubSection", new[] { "Filt", "Filters" },
                        "StripFPSubSection.EQ.Filters", ledColour: LedColourType.OrangeSoft),
                    new("SelectFunctionPanelEQBand1SubSection", new[] { "EQ 1" }, "StripFPSubSection.EQ.Band1",
                        ledColour: LedColourType.GreenBright),
                    new("SelectFunctionPanelEQBand2SubSection", new[] { "EQ 2" }, "StripFPSubSection.EQ.Band2",
                        ledColour: LedColourType.GreenBright),
                    new("SelectFunctionPanelEQBand3SubSection", new[] { "EQ 3" }, "StripFPSubSection.EQ.Band3",
                        ledColour: LedColourType.GreenBright),
                    new("SelectFunctionPanelEQBand4SubSection", new[] { "EQ 4" }, "StripFPSubSection.EQ.Band4",
                        ledColour: LedColourType.GreenBright)
                });

            // With dynamicsCount = 2 this makes two groups. At i = 0 the group extends
            // "StripFPSection.Dynamics1" and its Comp entry is
            // "SelectFunctionPanelDynamics1CompSubSection", selecting
            // "StripFPSubSection.Dynamics1.Comp".
            for (var i = 0; i < dynamicsCount; i++)
            {
                // The prefix for the three subsection targets of this processor. The page builder
                // below rebuilds the same "StripFPSubSection.DynamicsN" prefix for the groups that
                // extend them.
                var groupName = "StripFPSubSection.Dynamics" + (i + 1);

                new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                    functionName: "StripFPSection.Dynamics" + (i + 1), newSectionName: "SubSection",
                    newPageGroups: swappable, functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                    {
                        new("SelectFunctionPanelDynamics" + (i + 1) + "CompSubSection", new[] { "Comp" },
                            groupName + ".Comp", ledColour: LedColourType.RedLight),
                        new("SelectFunctionPanelDynamics" + (i + 1) + "GateSubSection", new[] { "Gate" },
                            groupName + ".Gate", ledColour: LedColourType.GreenMedium),
                        new("SelectFunctionPanelDynamics" + (i + 1) + "DeEsserSubSection", new[] { "DeEss" },
                            groupName + ".DeEsser", ledColour: LedColourType.BlueBright)
                    });
            }

            // The page groups are made only from layerable regularities for which HasPan is true,
            // so pan subsections appear only on paths that can pan. None of the four entries sets
            // ledColour, so defaultColour yellow is passed for the whole group.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSection.Panner", newSectionName: "SubSection",
                newPageGroups: PathRegularityConfig.AllLayerablePathRegularities.Where(regularity =>
                        PathRegularityConfig.HasPan(regularity))
                    .SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)).ToArray(),
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelLeftRightDivSubSection", new[] { "LRDv", "L/R/Div" },
                        "StripFPSubSection.Panner.LeftRightDiv"),
                    new("SelectFunctionPanelFrontRearDivSubSection", new[] { "FRDv", "F/R/Div" },
                        "StripFPSubSection.Panner.FrontRearDiv"),
                    new("SelectFunctionPanelBottomTopLfeSubSection", new[] { "LfBT", "LFE/B/T" },
                        "StripFPSubSection.Panner.BottomTopLfe"),
                    new("SelectFunctionPanelThetaSubSection", new[] { "θ°SW", "θ °/Sp/Wd" },
                        "StripFPSubSection.Panner.Theta")
                }, defaultColour: LedColourType.Yellow);

            // Input subsection group. Its Trim and Mic selectors are named again later by the
            // AndSwitchFunction objects in the page builder.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSection.Input", newSectionName: "SubSection",
                newPageGroups: swappable, functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelInput.Trim", new[] { "Trim" }, "StripFPSubSection.Input.Trim",
                        ledColour: LedColourType.Yellow),
                    new("SelectFunctionPanelInput.Mic", new[] { "Mic" }, "StripFPSubSection.Input.Mic",
                        ledColour: LedColourType.Yellow),
                    new("SelectFunctionPanelInput.Balance", new[] { "Balance" }, "StripFPSubSection.Input.Balance",
                        ledColour: LedColourType.Yellow),
                    new("SelectFunctionPanelInput.SurroundTrim", new[] { "Surr Trim", "Surround Trim" },
                        "StripFPSubSection.Input.SurroundTrim", ledColour: LedColourType.Yellow),
                    new("SelectFunctionPanelInput.Routes", new[] { "Routes" }, "StripFPSubSection.Input.Routes",
                        ledColour: LedColourType.Purple)
                });
        }

        /// <summary>
        /// Adds the "Page" level under each subsection built above. It also builds the lower-panel
        /// Input group, the two AND switches, one per-bus pan group for each qualifying bus
        /// destination, and the query-encoder page group with its colour switches.
        /// </summary>
        private static void BuildPageSelectionFunctions()
        {
            var swappable = StripFunctionPanelFunctionsGroups.SwappableStripFpFunctionGroupSpecifiers;

            // Automix is the only Fader subsection that gets its own page group here.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.Fader.Automix", newSectionName: "Page", newPageGroups: swappable,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelFader.Automix.Weight", new[] { "Weight" },
                        "StripFPPage.Fader.Automix.Weight"),
                    new("SelectFunctionPanelFader.Automix.Depth", new[] { "Depth" }, "StripFPPage.Fader.Automix.Depth")
                }, defaultColour: LedColourType.Yellow);

            // Shared by the Filters group and the combined EQ band group, so both cover only
            // regularities for which HasEQ is true.
            var layerablePageGroups = PathRegularityConfig.AllLayerablePathRegularities.Where(regularity =>
                    PathRegularityConfig.HasEQ(regularity))
                .SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)).ToArray();

            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.EQ.Filters", newSectionName: "Page",
                newPageGroups: layerablePageGroups, functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelEQFiltersHPFPage", new[] { "HPF" }, "StripFPPage.EQ.Filters.HPF"),
                    new("SelectFunctionPanelEQFiltersLPFPage", new[] { "LPF" }, "StripFPPage.EQ.Filters.LPF")
                }, defaultColour: LedColourType.OrangeSoft);

            // One radio group serves all four EQ band subsections. Each entry lists four page
            // targets in the same band order as multiPageFunctionNames, so under Band3 the Gain
            // entry targets "StripFPPage.EQ.Band3.Gain". The section names array repeats "Page"
            // once per band.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                multiPageFunctionNames: new[]
                {
                    "StripFPSubSection.EQ.Band1", "StripFPSubSection.EQ.Band2", "StripFPSubSection.EQ.Band3",
                    "StripFPSubSection.EQ.Band4"
                }, multipageFunctionSectionNames: new[] { "Page", "Page", "Page", "Page" }, newPageGroups: layerablePageGroups,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelEQBandGainPage", new[] { "Gain" },
                        new[]
                        {
                            "StripFPPage.EQ.Band1.Gain", "StripFPPage.EQ.Band2.Gain", "StripFPPage.EQ.Band3.Gain",
                            "StripFPPage.EQ.Band4.Gain"
                        }),
                    new("SelectFunctionPanelEQBandQPage", new[] { "Q" },
                        new[] { "StripFPPage.EQ.Band1.Q", "StripFPPage.EQ.Band2.Q", "StripFPPage.EQ.Band3.Q", "StripFPPage.EQ.Band4.Q" },
                        preventGrail: true),
                    new("SelectFunctionPanelEQBandFreqPage", new[] { "Freq" },
                        new[]
                        {
                            "StripFPPage.EQ.Band1.Freq", "StripFPPage.EQ.Band2.Freq", "StripFPPage.EQ.Band3.Freq",
                            "StripFPPage.EQ.Band4.Freq"
                        })
                }, defaultColour: LedColourType.GreenBright);

            // Shared by all the dynamics page groups in the loop below: Comp, Gate and DeEsser for
            // every processor.
            var layerableAllPageGroups =
                PathRegularityConfig.AllLayerablePathRegularities.Where(regularity =>
                        PathRegularityConfig.HasDynamics(regularity))
                    .SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)).ToArray();


            // d is 1-based to match the subsection names, so i = 1 gives
            // "StripFPSubSection.Dynamics2.Comp" and targets like
            // "StripFPPage.Dynamics2.Comp.Threshold".
            for (var i = 0; i < dynamicsCount; ++i)
            {
                int d = i + 1;
                var groupNamePrefix = "StripFPSubSection.Dynamics" + d;
                var pageNamePrefix = "StripFPPage.Dynamics" + d;
                var functionNamePrefix = "SelectFunctionPanelDynamics" + d;

                // Comp page group: Threshold, Make-Up and Ratio. Only Make-Up sets preventGrail.
                new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                    functionName: groupNamePrefix + ".Comp", newSectionName: "Page",
                    newPageGroups: layerableAllPageGroups,
                    functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                    {
                        new(functionNamePrefix + "CompThresholdPage", new[] { "Thresh", "Threshold" },
                            pageNamePrefix + ".Comp.Threshold"),
                        new(functionNamePrefix + "CompMakeUpPage", new[] { "Make-Up" },
                            pageNamePrefix + ".Comp.MakeUp", preventGrail: true),
                        new(functionNamePrefix + "CompRatioPage", new[] { "Ratio" }, pageNamePrefix + ".Comp.Ratio")
                    }, defaultColour: LedColourType.RedLight);

                // Gate page group: Threshold and Range, with no preventGrail entry.
                new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                    functionName: groupNamePrefix + ".Gate", newSectionName: "Page",
                    newPageGroups: layerableAllPageGroups,
                    functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                    {
                        new(functionNamePrefix + "GateThresholdPage", new[] { "Thresh", "Threshold" },
                            pageNamePrefix + ".Gate.Threshold"),
                        new(functionNamePrefix + "GateRangePage", new[] { "Range" }, pageNamePrefix + ".Gate.Range")
                    }, defaultColour: LedColourType.GreenMedium);

                // DeEsser page group: Threshold and Ratio.
                new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                    functionName: groupNamePrefix + ".DeEsser", newSectionName: "Page",
                    newPageGroups: layerableAllPageGroups,
                    functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                    {
                        new(functionNamePrefix + "DeEsserThresholdPage", new[] { "Thresh", "Threshold" },
                            pageNamePrefix + ".DeEsser.Threshold"),
                        new(functionNamePrefix + "DeEsserRatioPage", new[] { "Ratio" },
                            pageNamePrefix + ".DeEsser.Ratio")
                    }, defaultColour: LedColourType.BlueBright);
            }

            // Recomputes the HasPan filter used for the Panner subsection group. Each of the four
            // panner subsections gets its page group from this same set.
            var layerableAllPageGroups2 = PathRegularityConfig.AllLayerablePathRegularities.Where(regularity =>
                    PathRegularityConfig.HasPan(regularity))
                .SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)).ToArray();

            // Each panner page group takes its legends from StandardLegends rather than inline
            // arrays. Each group lists three "StripFPPage.Panner.Panner.*" targets.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.Panner.LeftRightDiv", newSectionName: "Page",
                newPageGroups: layerableAllPageGroups2,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelPannerLeftRightPage", StandardLegends.PanLeftRightLegends,
                        "StripFPPage.Panner.Panner.PanLeftRight"),
                    new("SelectFunctionPanelPannerWidthPage", StandardLegends.PanWidthLegends,
                        "StripFPPage.Panner.Panner.PanWidth"),
                    new("SelectFunctionPanelPannerDivergencePage", StandardLegends.PanDivergenceLegends,
                        "StripFPPage.Panner.Panner.PanDivergence")
                }, defaultColour: LedColourType.Yellow);

            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.Panner.FrontRearDiv", newSectionName: "Page",
                newPageGroups: layerableAllPageGroups2,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelPannerFrontRearPage", StandardLegends.PanFrontRearLegends,
                        "StripFPPage.Panner.Panner.PanFrontRear"),
                    new("SelectFunctionPanelPannerDepthPage", StandardLegends.PanDepthLegends,
                        "StripFPPage.Panner.Panner.PanDepth"),
                    new("SelectFunctionPanelPannerFrontRearDivergencePage", StandardLegends.PanFrontRearDivergenceLegends,
                        "StripFPPage.Panner.Panner.PanFrontRearDivergence")
                }, defaultColour: LedColourType.Yellow);

            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.Panner.BottomTopLfe", newSectionName: "Page",
                newPageGroups: layerableAllPageGroups2,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelPannerLfePage", StandardLegends.PanLfeLegends,
                        "StripFPPage.Panner.Panner.PanLFEGain"),
                    new("SelectFunctionPanelPannerBottomTopPage", StandardLegends.PanBottomTopLegends,
                        "StripFPPage.Panner.Panner.PanBottomTop"),
                    new("SelectFunctionPanelPannerHeightPage", StandardLegends.PanHeightLegends,
                        "StripFPPage.Panner.Panner.PanHeight")
                }, defaultColour: LedColourType.Yellow);

            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.Panner.Theta", newSectionName: "Page",
                newPageGroups: layerableAllPageGroups2,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelPannerThetaAnglePage", StandardLegends.ThetaPanAngleLegends,
                        "StripFPPage.Panner.Panner.PanThetaAngle"),
                    new("SelectFunctionPanelPannerThetaSpreadPage", StandardLegends.ThetaPanSpreadLegends,
                        "StripFPPage.Panner.Panner.PanThetaSpread"),
                    new("SelectFunctionPanelPannerThetaWidthPage", StandardLegends.ThetaPanWidthLegends,
                        "StripFPPage.Panner.Panner.PanThetaWidth")
                }, defaultColour: LedColourType.Yellow);

            // Reads the swappable specifier set again for the Input pages and the lower-panel
            // Input group that follow.
            swappable = StripFunctionPanelFunctionsGroups.SwappableStripFpFunctionGroupSpecifiers;

            // Surround-trim page group. Only the front left/right entry sets preventGrail.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.Input.SurroundTrim", newSectionName: "Page",
                newPageGroups: swappable, functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectFunctionPanelInput.SurroundTrim.LeftRight", new[] { "LR", "LR Front" },
                        "StripFPPage.Input.SurroundTrim.LRFront", preventGrail: true),
                    new("SelectFunctionPanelInput.SurroundTrim.Centre", new[] { "C", "Centre" },
                        "StripFPPage.Input.SurroundTrim.Centre"),
                    new("SelectFunctionPanelInput.SurroundTrim.LRRear", new[] { "Rear" },
                        "StripFPPage.Input.SurroundTrim.LRRear"),
                    new("SelectFunctionPanelInput.SurroundTrim.LFE", new[] { "LFE" },
                        "StripFPPage.Input.SurroundTrim.LFE")
                }, defaultColour: LedColourType.Yellow);


            // Adds the lower-panel selectors "SelectLowerPanelInput.Trim" and ".Mic" as a new
            // "Input" section under "StripFunctions". The AND switches below reference both by
            // name.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFunctions", newSectionName: "Input", newPageGroups: swappable,
                functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectLowerPanelInput.Trim", new[] { "Trim" }, "StripFunctions.Input.Trim"),
                    new("SelectLowerPanelInput.Mic", new[] { "Mic" }, "StripFunctions.Input.Mic")
                });

            // Combines the function-panel and lower-panel Trim selectors into one switch. Both are
            // referenced as NetworkFunctionId values located DisplayFunctionOnly, and "Trim" is
            // given as the off feedback.
            new AndSwitchFunction("SelectFunctionPanelAndLowerPanelInput.Trim", AssignerRegularity.Strip,
                xPos: 0, yPos: 0, offFeedbackNames: new[] { "Trim" }, new[]
                {
                    new NetworkFunctionId("SelectFunctionPanelInput.Trim", AssignerRegularity.Strip, xPos: 0, yPos: 0,
                        AssignerFunctionLocation.DisplayFunctionOnly),
                    new NetworkFunctionId("SelectLowerPanelInput.Trim", AssignerRegularity.Strip, xPos: 0, yPos: 0,
                        AssignerFunctionLocation.DisplayFunctionOnly)
                }, defaultColour: LedColourType.Yellow);

            // Same pairing for Mic, but with a green default colour instead of yellow.
            new AndSwitchFunction("SelectFunctionPanelAndLowerPanelInput.Mic", AssignerRegularity.Strip,
                xPos: 0, yPos: 0, offFeedbackNames: new[] { "Mic" }, new[]
                {
                    new NetworkFunctionId("SelectFunctionPanelInput.Mic", AssignerRegularity.Strip, xPos: 0, yPos: 0,
                        AssignerFunctionLocation.DisplayFunctionOnly),
                    new NetworkFunctionId("SelectLowerPanelInput.Mic", AssignerRegularity.Strip, xPos: 0, yPos: 0,
                        AssignerFunctionLocation.DisplayFunctionOnly)
                }, defaultColour: LedColourType.Green);


            // Visits each bus routing destination that is not dry and that takes per-bus pan. Each
            // one gets its own pan page group, named "StripFPSubSection.<dest>.<dest>".
            foreach (var destination in PathRegularityConfig.AllBusRoutingDestRegularities.Where(regularity =>
                         !AssignerRegularityHelper.IsDry(regularity)).Where(regularity =>
                         PathRegularityConfig.HasPerBusPanAsBusRoutingDest(regularity)))
            {
                // A local function that captures the loop's destination. Each iteration therefore
                // filters regularities against its own destination: aux destinations keep
                // regularities that route to auxes, and stem destinations keep those that route to
                // stems.
                bool RoutesToDestination(AssignerRegularity regularity)
                {
                    // && binds tighter than ||, so this reads as (aux destination and routes to
                    // auxes) or (stem destination and routes to stems). A destination that is
                    // neither aux nor stem keeps no regularities, which leaves the page-group
                    // array empty.
                    return PathRegularityConfig.IsAux(destination) &&
                           PathRegularityConfig.RoutesToAuxes(regularity, false) ||
                           PathRegularityConfig.IsStem(destination) &&
                           PathRegularityConfig.RoutesToStems(regularity, false);
                }

                var layerableAllPageGroups3 = PathRegularityConfig.AllLayerablePathRegularities.Where(RoutesToDestination)
                    .SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)).ToArray();
                var panningFunctionDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>();

                // Pan names and legends are parallel arrays: index c of one pairs with index c of
                // the other. Both must keep the same length and order, since the loop indexes them
                // with the same c.
                var panningFunctionNames = new[]
                {
                    "PanLeftRight", "PanWidth", "PanDivergence", "PanFrontRear", "PanDepth", "PanLFEGain"
                };

                var panningFunctionLegends = new[]
                {
                    StandardLegends.PanLeftRightLegends, StandardLegends.PanWidthLegends,
                    StandardLegends.PanDivergenceLegends, StandardLegends.PanFrontRearLegends,
                    StandardLegends.PanDepthLegends, StandardLegends.PanLfeLegends
                };

                // Adds six or twelve entries, depending on whether the destination also takes
                // per-bus level. When it does, each gain entry goes directly before its pan entry.
                // For PanWidth that gives targets "StripFPPage.<dest>.<dest>.PanWidthGain", then
                // "StripFPPage.<dest>.<dest>.PanWidth".
                for (var c = 0; c < panningFunctionNames.Length; ++c)
                {
                    var panningFunctionName = panningFunctionNames[c];
                    var panningFunctionLegend = panningFunctionLegends[c];

                    // The check depends only on destination, so for a given destination it gives
                    // the same answer for all six pan names.
                    if (PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(destination))
                    {
                        panningFunctionDetails.Add(new RadioGroupSelectionFunctions.FunctionDetails(
                            "SelectFunctionPanel" + destination + panningFunctionName + "GainPage",
                            StandardLegends.GainLegends,
                            "StripFPPage." + destination + "." + destination + "." + panningFunctionName + "Gain"));
                    }

                    panningFunctionDetails.Add(new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectFunctionPanel" + destination + panningFunctionName + "Page",
                        panningFunctionLegend,
                        "StripFPPage." + destination + "." + destination + "." + panningFunctionName));
                }

                // The destination's regularity colour is used as the default colour, so each bus's
                // pan pages follow that bus's colour rather than a fixed LED colour.
                new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                    functionName: "StripFPSubSection." + destination + "." + destination, newSectionName: "Page",
                    newPageGroups: layerableAllPageGroups3, panningFunctionDetails.ToArray(),
                    defaultColour: ColourConstants.GetRegularityColour(destination));
            }

            // No capability filter here: every layerable regularity contributes specifiers to the
            // query-encoder group and gets its own colour switches below.
            var regularities = PathRegularityConfig.AllLayerablePathRegularities.ToArray();
            var regularityEnumerable = regularities.SelectMany(layerable => GetFunctionGroupSpecifiers(layerable)).ToArray();
            var afdResultList = new List<RadioGroupSelectionFunctions.FunctionDetails>();

            // These strings, including the trailing "()", are used verbatim as name fragments.
            // "QueryPanLeftRightFunction()" yields "PanPage.QueryPanLeftRightFunction()" and the
            // target "StripFPPage.Query.QueryPanLeftRightFunction()".
            var encoderPageNames = new[] { "QueryPanLeftRightFunction()", "QueryPanWidthFunction()" };
            var encoderPageLegends = new[] { StandardLegends.PanLeftRightLegends, StandardLegends.PanWidthLegends };

            // Adds two entries per encoder page, a pan page and then its gain page. The final
            // order is LeftRight pan, LeftRight gain, Width pan, Width gain.
            for (var j = 0; j < encoderPageNames.Length; ++j)
            {
                var encoderPage = encoderPageNames[j];
                var encoderPageLegend = encoderPageLegends[j];

                // string.Format receives an already concatenated string with no placeholders, so
                // the result equals the plain concatenation.
                var encoderPageName = string.Format("PanPage." + encoderPage);
                var encoderGainPageName = string.Format("GainPage." + encoderPage);

                afdResultList.Add(new RadioGroupSelectionFunctions.FunctionDetails(encoderPageName,
                    encoderPageLegend, "StripFPPage.Query." + encoderPage));
                afdResultList.Add(new RadioGroupSelectionFunctions.FunctionDetails(encoderGainPageName,
                    StandardLegends.GainLegends, "StripFPPage.Query." + encoderPage + "Gain"));
            }

            // The query encoder gets its own "QueryPage" section, and LedColourType.None is passed
            // as its default colour.
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0,
                functionName: "StripFPSubSection.QueryEncoder", newSectionName: "QueryPage",
                newPageGroups: regularityEnumerable,
                functionDetailsArray: afdResultList.ToArray(), defaultColour: LedColourType.None);


            // Builds two switches for each pair of encoder page and regularity. With two encoder
            // pages and R regularities that is 4R switches. Every regularity reuses the same
            // function name and differs only in its colour name and colour.
            foreach (var encoderPageName in encoderPageNames)
            {
                var encoderPageConfigurer = string.Format("PanPage." + encoderPageName);
                var encoderGainPageConfigurer = string.Format("GainPage." + encoderPageName);

                foreach (var regularity in regularities)
                {
                    // The colour name is prefixed by the regularity, for example
                    // "<regularity>Colour.PanPage.QueryPanWidthFunction()", so each regularity has
                    // a distinct background-colour name.
                    var bgEncoderPageColourName = string.Format("{0}Colour.{1}", regularity, encoderPageConfigurer);
                    var bgEncoderGainPageColourName =
                        string.Format("{0}Colour.{1}", regularity, encoderGainPageConfigurer);

                    new BaseColourChangeSwitch(encoderPageConfigurer, AssignerRegularity.Strip,
                        xPos: 0, yPos: 0, bgEncoderPageColourName,
                        ColourConstants.GetRegularityColour(regularity),
                        location: AssignerFunctionLocation.DisplayFunctionOnly);

                    new BaseColourChangeSwitch(encoderGainPageConfigurer, AssignerRegularity.Strip,
                        xPos: 0, yPos: 0,
                        bgEncoderGainPageColourName,
                        ColourConstants.GetRegularityColour(regularity),
                        location: AssignerFunctionLocation.DisplayFunctionOnly);
                }
            }
        }

        /// <summary>
        /// Builds the bay's selection groups. One group covers the EQ pages, the filter label
        /// functions and the filter-type picker together, and one group per dynamics processor
        /// covers its section and sub-pages.
        /// </summary>
        private static void BuildBaySelectionFunctions()
        {
            // The arguments 6 and 4 match the "NoFunctionsGroup6" and "NoFunctionsGroup4" targets
            // used by the FFT entry below.
            GetNoFunctionGroup(6);
            GetNoFunctionGroup(4);

            var layerableAllPageGroups = PathRegularityConfig.AllLayerablePathRegularities.Where(regularity =>
                    PathRegularityConfig.HasEQ(regularity))
                .SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)).ToArray();

            // Each entry drives three targets at once, in the same order as the three function
            // names and section names: a "BayParamPage.EQ.*" page, a "BayFullEQLabelFunctions.*"
            // entry and a "FilterTypePickerFunctions.*" entry. HPF and LPF both show "Filters".
            new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0, multiPageFunctionNames: new[]
                {
                    BayParamFunctionGroups.EqContainerGroupName, "BayFullEQFunctions", "PathBayFunctions"
                },
                multipageFunctionSectionNames: new[] { "Page", "EQLabelFunctions", "FilterTypePicker" },
                newPageGroups: layerableAllPageGroups, functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                {
                    new("SelectBayFunctionPanelEQFiltersPage.HPF", new[] { "Filters" },
                        new[]
                        {
                            "BayParamPage.EQ.HPF", "BayFullEQLabelFunctions.HPF", "FilterTypePickerFunctions.HPF"
                        }, ledColour: LedColourType.OrangeSoft),
                    new("SelectBayFunctionPanelEQFiltersPage.LPF", new[] { "Filters" },
                        new[]
                        {
                            "BayParamPage.EQ.LPF", "BayFullEQLabelFunctions.LPF", "FilterTypePickerFunctions.LPF"
                        }, ledColour: LedColourType.OrangeSoft),
                    new("SelectBayFunctionPanelEQBand1Page", new[] { "EQ 1" },
                        new[]
                        {
                            "BayParamPage.EQ.Band1", "BayFullEQLabelFunctions.1", "FilterTypePickerFunctions.1"
                        }),
                    new("SelectBayFunctionPanelEQBand2Page", new[] { "EQ 2" },
                        new[]
                        {
                            "BayParamPage.EQ.Band2", "BayFullEQLabelFunctions.2", "FilterTypePickerFunctions.2"
                        }),
                    new("SelectBayFunctionPanelEQBand3Page", new[] { "EQ 3" },
                        new[]
                        {
                            "BayParamPage.EQ.Band3", "BayFullEQLabelFunctions.3", "FilterTypePickerFunctions.3"
                        }),
                    new("SelectBayFunctionPanelEQBand4Page", new[] { "EQ 4" },
                        new[]
                        {
                            "BayParamPage.EQ.Band4", "BayFullEQLabelFunctions.4", "FilterTypePickerFunctions.4"
                        }),
                    new("SelectBayFunctionPanelEQFFTOverlayPage", new[] { "FFT" },
                        new[]
                        {
                            "BayParamPage.EQ.FFTOvrl", "NoFunctionsGroup6", "NoFunctionsGroup4"
                        }, new[]
                        {
                            null, new FunctionGroupSpecifier(assigner: AssignerRegularity.All),
                            new FunctionGroupSpecifier(assigner: AssignerRegularity.All)
                        })
                }, defaultColour: LedColourType.GreenBright);

            // Only regularities for which HasDynamics is true contribute page groups to the bay
            // dynamics groups.
            var layerableAllPageGroups2 =
                PathRegularityConfig.AllLayerablePathRegularities.Where(regularity =>
                        PathRegularityConfig.HasDynamics(regularity))
                    .SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)).ToArray();

            // Counts from 1 through dynamicsCount inclusive, so it produces the same Dynamics1 and
            // Dynamics2 names that the 0-based loops above build with i + 1.
            for (var dynamics = 1; dynamics <= dynamicsCount; ++dynamics)
            {
                // Each group drives a "BayFPSection.DynamicsN" page and a "BayParamPage.DynamicsN"
                // sub-page. Entries come in pairs that share a BayFPPage target and differ in
                // their sub-page. Comp and CompressorFilter both select
                // "BayFPPage.Dynamics1.Comp", but different BayParamSubPage entries.
                new RadioGroupSelectionFunctions(AssignerRegularity.Strip, xPos: 0, yPos: 0, multiPageFunctionNames: new[]
                    {
                        "BayFPSection.Dynamics" + dynamics, "BayParamPage.Dynamics" + dynamics
                    }, multipageFunctionSectionNames: new[] { "Page", "SubPage" }, newPageGroups: layerableAllPageGroups2,
                    functionDetailsArray: new RadioGroupSelectionFunctions.FunctionDetails[]
                    {
                        new("SelectBayFunctionPanelDyn" + dynamics + "CompressorSubPage", new[] { "Comp" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".Comp",
                                "BayParamSubPage.Dynamics" + dynamics + ".Compressor"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "CompressorFilterSubPage", new[] { "Comp" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".Comp",
                                "BayParamSubPage.Dynamics" + dynamics + ".CompressorFilter"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "LimiterSubPage", new[] { "Limiter" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".Limiter",
                                "BayParamSubPage.Dynamics" + dynamics + ".Limiter"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "LimiterFilterSubPage", new[] { "Limiter" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".Limiter",
                                "BayParamSubPage.Dynamics" + dynamics + ".LimiterFilter"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "GateCompressorSubPage", new[] { "Gate" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".Gate",
                                "BayParamSubPage.Dynamics" + dynamics + ".GateCompressor"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "GateCompressorFilterSubPage", new[] { "Gate" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".Gate",
                                "BayParamSubPage.Dynamics" + dynamics + ".GateCompressorFilter"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "GateLimiterSubPage", new[] { "Gate" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".GateLimiter",
                                "BayParamSubPage.Dynamics" + dynamics + ".GateLimiter"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "GateLimiterFilterSubPage", new[] { "Gate" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".GateLimiter",
                                "BayParamSubPage.Dynamics" + dynamics + ".GateLimiterFilter"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "DeEsserSubPage", new[] { "DeEsser" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".DeEsser",
                                "BayParamSubPage.Dynamics" + dynamics + ".DeEsser"
                            }),
                        new("SelectBayFunctionPanelDyn" + dynamics + "DeEsserFilterSubPage", new[] { "DeEsser" },
                            new[]
                            {
                                "BayFPPage.Dynamics" + dynamics + ".DeEsser",
                                "BayParamSubPage.Dynamics" + dynamics + ".DeEsserFilter"
                            })
                    }, defaultColour: LedColourType.None);
            }
        }
    }
}
