/*
 * Builds the assigner's selection switch functions, each an AND switch that ties a "select" state
 * (bus, input, fader, EQ, panner or dynamics) to a function-panel page or subsection and carries
 * the control legends that may label it. Only BuildSelectionFunctions creates anything; the
 * control-group and function-group overrides are left empty. Switches are made with new and not
 * stored here. For each wet bus-routing regularity with per-bus pan, it also builds AND switches
 * for the pan pages. When per-bus level is also a routing destination, it makes an OR switch per
 * pan sub-function and chains TwoToOneSwitch objects to merge the six pan gain pages into one gain
 * function. That merged function is then ANDed with the bus select.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Adaptors;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using System.Linq;
using static PRIRORA.AssignerLib.Adaptors.TwoToOneSwitchBase;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Group builder whose whole output comes from BuildSelectionFunctions; all switches are built
    /// from fixed ids, legends and the regularity lists in PathRegularityConfig.
    /// </summary>
    public class SelectionFunctionCombining : GroupBuilder
    {
        /// <summary>
        /// Holds no state; the base GroupBuilder decides when the Build methods below run.
        /// </summary>
        public SelectionFunctionCombining() { }

        /// <summary>
        /// Adds no control groups; this builder contributes selection functions only.
        /// </summary>
        protected override void BuildControlGroups()
        {
        }

        /// <summary>
        /// Adds no function groups; the switches below refer to panel functions by id string rather
        /// than building them here.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
        }

        /// <summary>
        /// Creates every combining switch in one pass: bus selects first, then input, fader and
        /// per-bus pan/gain, then EQ, panner and dynamics. Each switch names its inputs by
        /// NetworkFunctionId, and the later TwoToOneSwitch steps read ids made earlier in the same
        /// loop.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // select bus - controls bus destination NOT select bus panel page
            foreach (var regularity in PathRegularityConfig.AllBusRoutingDestRegularities)
            {
                // Fetched once per regularity and shared by the switch of every regular in that
                // regularity, so all of them pair with the same select-bus function.
                var selectBusFunction = GroupSharedFunctions.GetSelectBusFunctionId(regularity);
                // Makes one "BusSelectAndSelectBus" switch per regular, each ANDing the BusSelect
                // state for that regularity and regular with the shared select-bus function, under
                // the single legend "Sel".
                var regulars = regularity.AllRegulars();
                foreach (var regular in regulars)
                {
                    var selectBusAndSelectBusFunction = new AndSwitchFunction(
                        "BusSelectAndSelectBus",
                        regularity,
                        regular,
                        acsFunctions: new[] { "Sel" },
                        functions: new[]
                        {
                            new NetworkFunctionId(StateFunctions.BusSelect, regularity, regular),
                            selectBusFunction
                        }
                    );
                }
            }

            // Input switches pair the SelectInput state with one panel page; the two legends are
            // alternatives for the same control, e.g. "Trim" or "Digital Trim". Trim and Mic use
            // ids under "SelectFunctionPanelAndLowerPanelInput", while Balance, Surround Trim and
            // Routes use "SelectFunctionPanelInput".
            new AndSwitchFunction(
                "SelectInputAndTrim",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Trim", "Digital Trim" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectInput),
                    new NetworkFunctionId("SelectFunctionPanelAndLowerPanelInput.Trim")
                }
            );

            // Same pattern as Trim, pointing at the Mic page of the panel-and-lower-panel input
            // section, labelled "Mic" or "Mic Gain".
            new AndSwitchFunction(
                "SelectInputAndMicGain",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Mic", "Mic Gain" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectInput),
                    new NetworkFunctionId("SelectFunctionPanelAndLowerPanelInput.Mic")
                }
            );

            // From here the input pages are under the "SelectFunctionPanelInput" prefix only; this
            // one has the single legend "Balance".
            new AndSwitchFunction(
                "SelectInputAndBalance",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Balance" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectInput),
                    new NetworkFunctionId("SelectFunctionPanelInput.Balance")
                }
            );

            // Surround trim page, labelled by either the short "Surr Trim" or the full "Surround
            // Trim" legend.
            new AndSwitchFunction(
                "SelectInputAndSurroundTrim",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Surr Trim", "Surround Trim" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectInput),
                    new NetworkFunctionId("SelectFunctionPanelInput.SurroundTrim")
                }
            );

            // Routes page of the input section, with the single legend "Routes".
            new AndSwitchFunction(
                "SelectInputAndRoutes",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Routes" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectInput),
                    new NetworkFunctionId("SelectFunctionPanelInput.Routes")
                }
            );

            // Fader switches pair the SelectFader state with a fader page: "Fader"/"Fader Gain"
            // map to Fader1, "2nd Gain" to Fader2 and "Automix" to the Automix page.
            new AndSwitchFunction(
                "SelectFaderAndFaderGain",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Fader", "Fader Gain" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectFader),
                    new NetworkFunctionId("SelectFunctionPanelFader.Fader1")
                }
            );

            // Second fader gain page; it shares the SelectFader input with the Fader1 switch and
            // differs only in page and legend.
            new AndSwitchFunction(
                "SelectFaderAndFader2Gain",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "2nd Gain" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectFader),
                    new NetworkFunctionId("SelectFunctionPanelFader.Fader2")
                }
            );

            // Automix page of the fader section, using the same SelectFader input as the two gain
            // switches.
            new AndSwitchFunction(
                "SelectFaderAndAutomix",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Automix" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectFader),
                    new NetworkFunctionId("SelectFunctionPanelFader.Automix")
                }
            );

            // Skips dry regularities and any without per-bus pan as a routing destination; each
            // one left gets its own pan switches and, if it also has per-bus level, its own gain
            // chain.
            foreach (var busRoutingDestRegularity in PathRegularityConfig.AllBusRoutingDestRegularities.Where(regularity => !regularity.IsDry()).Where(regularity => regularity.HasPerBusPanAsBusRoutingDest()))
            {
                // we have addressed the gain separately

                var busCumulativeRoute = busRoutingDestRegularity.ToString().Replace("Per", "");
                // The order of these six entries fixes the gain chain order: the first entry seeds
                // the chain and the last one, PanLFEGain, produces the final gain id. Reordering
                // changes every intermediate "Cumulative…Upto…" id.
                var panFunctionsAndLegends = new[]
                {
                    new { SubFunctionToAndSwitch = "PanLeftRight", ControlLegends = StandardLegends.PanLeftRightLegends },
                    new { SubFunctionToAndSwitch = "PanWidth", ControlLegends = StandardLegends.PanWidthLegends },
                    new { SubFunctionToAndSwitch = "PanDivergence", ControlLegends = StandardLegends.PanDivergenceLegends },
                    new { SubFunctionToAndSwitch = "PanFrontRear", ControlLegends = StandardLegends.PanFrontRearLegends },
                    new { SubFunctionToAndSwitch = "PanDepth", ControlLegends = StandardLegends.PanDepthLegends },
                    new { SubFunctionToAndSwitch = "PanLFEGain", ControlLegends = StandardLegends.PanLfeLegends }
                };

                // Stays null if the regularity has no per-bus level, because only that branch
                // assigns it; the null case makes the final gain switch below be skipped.
                FunctionId lastPannerGainFunctionId = null;

                for (int i = 0; i < panFunctionsAndLegends.Length; i++)
                {
                    // True only at i == 5, the PanLFEGain entry, which decides how the last
                    // combined switch is named.
                    var lastPan = (i == (panFunctionsAndLegends.Length - 1));
                    var panSubFunction = panFunctionsAndLegends[i].SubFunctionToAndSwitch;
                    var panSubFunctionControlLegends = panFunctionsAndLegends[i].ControlLegends;

                    // One pan page switch per sub-function whether or not gain exists, e.g.
                    // "SelectAuxAndAuxPanWidth" for a regularity shortened to Aux, ANDing the bus
                    // select with that pan page.
                    new AndSwitchFunction(
                        "Select" + busCumulativeRoute + "And" + busCumulativeRoute + panSubFunction,
                        AssignerRegularity.Discrete,
                        acsFunctions: panSubFunctionControlLegends,
                        functions: new[]
                        {
                            new NetworkFunctionId("Select" + busCumulativeRoute),
                            new NetworkFunctionId("SelectFunctionPanel" + busRoutingDestRegularity + panSubFunction + "Page"),
                        }
                    );

                    // Gain switches, the OR switch and the chain step are built only when per-bus
                    // level is also a routing destination for this regularity.
                    if (busRoutingDestRegularity.HasPerBusLevelAsBusRoutingDest())
                    {
                        // This gain page id is used three times: in the gain AND switch, as the
                        // second input of the OR switch, and as the new input of the chain step.
                        var panPageFunction = new NetworkFunctionId("SelectFunctionPanel" + busRoutingDestRegularity + panSubFunction + "GainPage");
                        new AndSwitchFunction(
                            "Select" + busCumulativeRoute + "And" + busCumulativeRoute + panSubFunction + "Gain",
                            AssignerRegularity.Discrete,
                            acsFunctions: new[] { "Gain" },
                            functions: new[]
                            {
                                new NetworkFunctionId("Select" + busCumulativeRoute),
                                panPageFunction,
                            }
                        );

                        // The pan page comes first and the gain page second in the OR switch's
                        // input list.
                        var activatedPanPageFunctions = new[]
                        {
                            new NetworkFunctionId("SelectFunctionPanel" + busRoutingDestRegularity + panSubFunction + "Page"),
                            panPageFunction,
                        };
                        // ORs the pan page and the gain page for this sub-function with
                        // OnlyLastInputActiveAtOneTime. Its id is passed as the fourth argument of
                        // the TwoToOneSwitch below, and only the ones with i > 0 reach it.
                        var orPanAndGainFunction = new OrSwitchFunction
                        (
                            "SelectFunctionPanel" + busRoutingDestRegularity + panSubFunction + "GainOrPanPage",
                            AssignerRegularity.Discrete,
                            0,
                            0,
                            new[] { "Gain OR Pan" },
                            activatedPanPageFunctions,
                            OrSwitchFunction.SwitchInputBehaviour.OnlyLastInputActiveAtOneTime
                        );
                        // first case is simple, no combinations, need to set this to many to use as an input
                        if (i == 0)
                        {
                            // The first gain page (PanLeftRight) starts the chain uncombined; the
                            // OR switch built just above for i == 0 is not passed to any
                            // TwoToOneSwitch.
                            lastPannerGainFunctionId = panPageFunction;
                        }
                        else
                        {
                            // Intermediate links get names like
                            // "Cumulative…GainSelectorUptoPanWidth"; the last link gets
                            // "SelectFunctionPanel" + short route + "Gain". Trace: i=1 merges the
                            // LeftRight and Width gain pages, i=2 merges that with Divergence, and
                            // so on until i=5 adds LFE and yields the final name.
                            var selectLastPanGainAnswerId =
                                    lastPan
                                        ? ("SelectFunctionPanel" + busCumulativeRoute + "Gain")
                                        : ("Cumulative" + busRoutingDestRegularity + "GainSelectorUpto" + panSubFunction);

                            // Feeds the previous cumulative id and this gain page into a
                            // two-to-one switch named by the id above, with this sub-function's OR
                            // switch as its fourth argument. Only the combined switch's id is
                            // kept, as the input of the next step.
                            lastPannerGainFunctionId =
                                new TwoToOneSwitch(
                                    new NetworkFunctionId(lastPannerGainFunctionId),
                                    panPageFunction,
                                    new FunctionId(
                                        selectLastPanGainAnswerId
                                    ),
                                    new NetworkFunctionId(orPanAndGainFunction.Id),
                                    new[] { "Gain" }
                                ).CombinedSwitchFunction.Id;
                        }
                    }
                }

                // Non-null exactly when the per-bus level branch ran, and then it holds the id
                // from i == 5, i.e. "SelectFunctionPanel" + short route + "Gain".
                if (lastPannerGainFunctionId != null)
                {
                    // The overall "Gain" switch for the bus ANDs the short-route bus select with
                    // the end of the gain chain, not with any single gain page.
                    new AndSwitchFunction(
                        "Select" + busCumulativeRoute + "And" + busCumulativeRoute + "Gain",
                        AssignerRegularity.Discrete,
                        acsFunctions: new[] { "Gain" },
                        functions: new[]
                        {
                            new NetworkFunctionId("Select" + busCumulativeRoute),
                            new NetworkFunctionId(lastPannerGainFunctionId)
                        }
                    );
                }
            }

            // these must be mixed with High/Low frequency trim to determine which EQ is on (no Filters only layout variants)
            new AndSwitchFunction(
                "SelectEQAndFilters",
                AssignerRegularity.Discrete,
                acsFunctions: new[] { "Filt", "Filters" },
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectEQ),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelEQFiltersSubSection)
                }
            );

            // crazy named union of EQ1 and EQ2. individual EQ select is handled separately, as we don't want all EQ's combined here (not controllable)

            for (int i = 1; i <= 4; i++)
            {
                // Counter runs 1 to 4, giving SelectEQAndEQ1 to SelectEQAndEQ4; e.g. 3 pairs
                // SelectEQ with "SelectFunctionPanelEQBand3SubSection" under the legend "EQ3".
                string counter = i.ToString();
                new AndSwitchFunction(
                    "SelectEQAndEQ" + counter,
                    AssignerRegularity.Discrete,
                    acsFunctions: new[] { "EQ" + counter },
                    functions: new[]
                    {
                        new NetworkFunctionId(StateFunctions.SelectEQ),
                        new NetworkFunctionId("SelectFunctionPanelEQBand" + counter + "SubSection")
                    }
                );
            }
            // keep Left/Right div separate because we only need those 2 separated out for the 75 page switching from ALL the other DIV panning fields
            new AndSwitchFunction(
                "SelectPannerAndLRDivAndPanLR",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanLeftRightLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelLeftRightDivSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerLeftRightPage)
                }
            );

            // The left/right div group ANDs three inputs: the panner select, the LeftRightDiv
            // subsection and one panner page, here Width with the width legends.
            new AndSwitchFunction(
                "SelectPannerAndLRDivAndWidth",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanWidthLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelLeftRightDivSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerWidthPage)
                }
            );

            // Divergence page within the left/right div subsection, using the pan divergence
            // legends.
            new AndSwitchFunction(
                "SelectPannerAndLRDivAndDivergence",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanDivergenceLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelLeftRightDivSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerDivergencePage)
                }
            );

            // The front/rear div group repeats the three-input pattern with the FrontRearDiv
            // subsection, covering the FrontRear, Depth and FrontRearDivergence pages.
            new AndSwitchFunction(
                "SelectPannerAndFRDivAndPanFR",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanFrontRearLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelFrontRearDivSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerFrontRearPage)
                }
            );

            // Depth page within the front/rear div subsection, using the pan depth legends.
            new AndSwitchFunction(
                "SelectPannerAndFRDivAndDepth",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanDepthLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelFrontRearDivSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerDepthPage)
                }
            );

            // Front/rear divergence page, which has its own PanFrontRearDivergenceLegends set.
            new AndSwitchFunction(
                "SelectPannerAndFRDivAndFrontRearDivergence",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanFrontRearDivergenceLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelFrontRearDivSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerFrontRearDivergencePage)
                }
            );

            // Bottom/top and LFE group: the BottomTop, Height and Lfe pages all need the
            // BottomTopLfe subsection; BottomTop and Height both take PanBottomTopLegends.
            new AndSwitchFunction(
                "SelectPannerAndPanBTLfeAndPanBT",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanBottomTopLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelBottomTopLfeSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerBottomTopPage)
                }
            );

            // Height page in the BottomTopLfe subsection, with the same legend set as the
            // BottomTop page switch.
            new AndSwitchFunction(
                "SelectPannerAndPanBTLfeAndHeight",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanBottomTopLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelBottomTopLfeSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerHeightPage)
                }
            );

            // LFE page in the BottomTopLfe subsection, the only one in this group that uses
            // PanLfeLegends.
            new AndSwitchFunction(
                "SelectPannerAndPanBTLfeAndLfe",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanLfeLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelBottomTopLfeSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerLfePage)
                }
            );

            // Theta group: angle, spread and width pages all need the Theta subsection, and all
            // three take their legends from PanBottomTopLegends.
            new AndSwitchFunction(
                "SelectPannerAndThetaPanAndThetaAngle",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanBottomTopLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelThetaSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerThetaAnglePage)
                }
            );

            // Theta spread page, sharing the SelectPanner and Theta subsection inputs with the
            // angle and width switches.
            new AndSwitchFunction(
                "SelectPannerAndThetaPanAndThetaSpread",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanBottomTopLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelThetaSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerThetaSpreadPage)
                }
            );

            // Theta width page, the last of the three-input panner switches.
            new AndSwitchFunction(
                "SelectPannerAndThetaPanAndThetaWidth",
                AssignerRegularity.Discrete,
                acsFunctions: StandardLegends.PanBottomTopLegends,
                functions: new[]
                {
                    new NetworkFunctionId(StateFunctions.SelectPanner),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelThetaSubSection),
                    new NetworkFunctionId(StateFunctions.SelectFunctionPanelPannerThetaWidthPage)
                }
            );

            // Builds the same three dynamics switches for sections "1" and "2"; the counter is
            // appended to the StateFunctions strings, so ids such as SelectDynamics + "2" must
            // exist elsewhere under those exact names.
            foreach (var counter in new[] { "1", "2" })
            {

                // Each dynamics switch accepts both the plain legend and the numbered one, e.g.
                // "Comp" or "Comp 2" for section 2.
                new AndSwitchFunction(
                    "SelectDynamics" + counter + "AndComp",
                    AssignerRegularity.Discrete,
                    acsFunctions: new[] { "Comp", $"Comp {counter}" },
                    functions: new[]
                    {
                        new NetworkFunctionId(StateFunctions.SelectDynamics + counter),
                        new NetworkFunctionId(StateFunctions.SelectFunctionPanelDynamics + counter + "CompSubSection"),
                    }
                );

                // Gate subsection of the same dynamics section, with legends "Gate" and "Gate 1"
                // or "Gate 2".
                new AndSwitchFunction(
                    "SelectDynamics" + counter + "AndGate",
                    AssignerRegularity.Discrete,
                    acsFunctions: new[] { "Gate", $"Gate {counter}" },
                    functions: new[]
                    {
                        new NetworkFunctionId(StateFunctions.SelectDynamics + counter),
                        new NetworkFunctionId(StateFunctions.SelectFunctionPanelDynamics + counter + "GateSubSection"),
                    }
                );

                // De-esser subsection; the legends use the short "DeEss" form, while the
                // subsection id spells out "DeEsser".
                new AndSwitchFunction(
                    "SelectDynamics" + counter + "AndDeEsser",
                    AssignerRegularity.Discrete,
                    acsFunctions: new[] { "DeEss", $"DeEss {counter}" },
                    functions: new[]
                    {
                        new NetworkFunctionId(StateFunctions.SelectDynamics + counter),
                        new NetworkFunctionId(StateFunctions.SelectFunctionPanelDynamics + counter + "DeEsserSubSection"),
                    }
                );
            }
        }
    }
}
